using System;
using System.Collections.Generic;
using IxlaRia.API;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Types.Categories {
    /// <summary>
    /// A mapped propertyType interacts with a category to store and serialize information held
    /// within Rhino3dm file to show in the UI.
    /// </summary>
    [Serializable]
    public class AFPropertyType {
        /// <summary>
        /// Boolean for locking an propertyType so that a user cannot edit, rename or delete it.
        /// </summary>
        [NonSerialized]
        internal bool IsLocked;

        /// <summary>
        /// Not serialized, so like IsLocked it resets to false after deserialization; the API
        /// constructor is the only path here that sets it.
        /// </summary>
        [NonSerialized]
        internal bool IsVirtual;

        /// <summary>
        /// The propertyType ID.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Public with a public setter, unlike Id; it is not touched by any constructor here.
        /// </summary>
        public Guid MergeId { get; set; }

        /// <summary>
        /// The propertyType's name.
        /// </summary>
        public string Name { get; private set; }
        public AFPropertyBaseType BaseType { get; private set; }

        /// <summary>
        /// Never assigned in this class, so it stays null unless set elsewhere.
        /// </summary>
        internal Dictionary<Guid, int> CategoryMapper { get; private set; }

        internal Guid CreatedByCategoryId { get; set; }

        internal AFColour DisplayBackgroundColour { get; set; }

        /// <summary>
        /// Default contructor
        /// </summary>
        internal AFPropertyType() {

        }

        /// <summary>
        /// Constructor for a new Propertytype.
        /// </summary>
        internal AFPropertyType( string name ) {
            Id = Guid.NewGuid();
            Name = name;
            // A type created with only a name defaults to String.
            BaseType = AFPropertyBaseType.String;
        }

        /// <summary>
        /// Constructor for a new Propertytype.
        /// </summary>
        internal AFPropertyType( string name, AFPropertyBaseType type ) {
            Id = Guid.NewGuid();
            Name = name;
            BaseType = type;
        }

        /// <summary>
        /// Constructor for a new Propertytype with a given Id.
        /// </summary>
        internal AFPropertyType( string name, Guid id, AFPropertyBaseType type ) {
            Id = id;
            Name = name;
            BaseType = type;
        }

        internal AFPropertyType( APIPropertyType propertyType ) {
            Id = propertyType.Id;
            Name = propertyType.Name;
            BaseType = propertyType.BaseType.ToAFPropertyBaseType();
            IsLocked = propertyType.IsLocked;
            IsVirtual = propertyType.IsVirtual;

            // The display background colour is copied only for locked types; unlocked ones keep
            // the default.
            if ( IsLocked ) {
                DisplayBackgroundColour = propertyType.DisplayBackgroundColour.ToAFColour();
            }
        }

        /// <summary>
        /// Changes the name of the propertyType.
        /// </summary>
        /// <param name="name"> The new name for the propertyType.</param>
        internal void Rename( string name ) {
            Name = name;
        }

        /// <summary>
        /// Changes the type of the property type.
        /// </summary>
        internal void ChangeType( AFPropertyBaseType baseType ) {
            // The base type can change only while no element uses this type, so stored values
            // never end up holding a different kind of data than their type claims.
            if ( !CheckIfUsed() ) {
                BaseType = baseType;
            }
            else {
                throw new AFException( AFExceptionCode.Information, IxlaRia.GetTranslationString( AF_Lang_Information.PropertyTypeIsInUseCantChangeType, new string[] { Name } ) );
            }
        }

        /// <summary>
        /// Iterates through the categories and checks if any elements are using the propertytype. Returns true
        /// if it is in use, or false if it is not.
        /// </summary>
        internal bool CheckIfUsed() {
            try {
                // Queries the open document, so this throws if no document is loaded.
                return IxlaRia.IxlaRiaDoc.IsPropertyTypeInUse( Id );
            }
            catch ( AFException ) {
                throw;
            }
        }

        /// <summary>
        /// Locks an property type to stop them from being edited.
        /// </summary>
        internal void Lock() {
            IsLocked = true;
        }

        /// <summary>
        /// Unlocks an property type so it can be edited.
        /// </summary>
        internal void UnLock() {
            IsLocked = false;
        }

        internal AFPropertyType ShallowCopy() {
            // MemberwiseClone shares CategoryMapper and any other reference fields with the
            // original; changes to that dictionary show in both.
            return (AFPropertyType)this.MemberwiseClone();
        }
    }

    internal static class AFPropertyTypeExtensions {
        /// <summary>
        /// All three checks always run, but any one mismatch makes the result false; the Id must
        /// match too, so two types with the same name but different Ids do not compare equal.
        /// </summary>
        internal static bool Compare( this AFPropertyType propertyType1, APIPropertyType propertyType2 ) {
            bool isEqual = true;

            if ( propertyType1.Id != propertyType2.Id ) {
                isEqual = false;
            }

            if ( propertyType1.Name != propertyType2.Name ) {
                isEqual = false;
            }

            if ( propertyType1.BaseType != propertyType2.BaseType.ToAFPropertyBaseType() ) {
                isEqual = false;
            }

            return isEqual;
        }
    }
}
