/*
 * Holds a bindable view of one property type. The panel's view-model updates return these items so
 * the property-type list can be reselected. An item can be built from a kernel AFPropertyType or
 * an API APIPropertyType, but Update refreshes it from a kernel type only. Every setter raises
 * PropertyChanged with its property name, even when the value is unchanged.
 */
using IxlaRia.API;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.Categories;
using Eto.Drawing;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxlaRia.UI.Types
{
    public class AFUIPTItem : INotifyPropertyChanged

    {
        #region Notify Property Changed Event ==================================
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties =====================================================

        private Guid id;
        public Guid Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private AFPropertyBaseType baseType;
        public AFPropertyBaseType BaseType
        {
            get
            {
                return baseType;
            }
            set
            {
                baseType = value;
                NotifyPropertyChanged("BaseType");
            }
        }

        /// <summary>
        /// Holds the property type's display background colour as an Eto colour, taken from the
        /// source type by explicit cast.
        /// </summary>
        private Color displayBackgroundColour;
        public Color DisplayBackgroundColour
        {
            get
            {
                return displayBackgroundColour;
            }
            set
            {
                displayBackgroundColour = value;
                NotifyPropertyChanged("DisplayBackgroundColour");
            }
        }

        private bool isLocked;
        public bool IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                isLocked = value;
                NotifyPropertyChanged("IsLocked");
            }
        }
        #endregion

        #region Constructor ====================================================
        /// <summary>
        /// Leaves every field at its default: an empty Guid, a null name, the default base type and
        /// colour, and unlocked.
        /// </summary>
        public AFUIPTItem()
        {
        }

        /// <summary>
        /// Copies all five values from a kernel property type, and each assignment raises its own
        /// change notification.
        /// </summary>
        public AFUIPTItem(AFPropertyType propertyType)
        {
            Id = propertyType.Id;
            Name = propertyType.Name;
            BaseType = propertyType.BaseType;    
            DisplayBackgroundColour = (Color)propertyType.DisplayBackgroundColour;
            IsLocked = propertyType.IsLocked;
        }

        public AFUIPTItem(APIPropertyType propertyType)
        {
            Id = propertyType.Id;
            Name = propertyType.Name;
            // The API base type is mapped to the kernel enum with ToAFPropertyBaseType before it
            // is stored.
            BaseType = propertyType.BaseType.ToAFPropertyBaseType();
            DisplayBackgroundColour = (Color)propertyType.DisplayBackgroundColour;
            IsLocked = propertyType.IsLocked;
        }

        #endregion

        #region Update Methods  ================================================
        /// <summary>
        /// Reassigns all five properties, Id included, so an existing item can be refreshed in
        /// place and bound views update through the notifications. There is no overload for the API
        /// type.
        /// </summary>
        internal void Update(AFPropertyType propertyType)
        {
            Name = propertyType.Name;
            Id = propertyType.Id;
            DisplayBackgroundColour = (Color)propertyType.DisplayBackgroundColour;
            IsLocked = propertyType.IsLocked;
            BaseType = propertyType.BaseType;
        }
        #endregion
    }
}
