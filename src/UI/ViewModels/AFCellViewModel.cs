/*
 * Holds the state behind editing one grid cell and turns it into a call to the attribute-update
 * command. Each property setter stores its value and raises a change notification under the
 * property's name, so bound controls refresh. Executing AttributeUpdateValueCommand copies the
 * data set name, the attribute name and NewValues into static members of RCAbstract and
 * RCAttributeUpdateValues. It marks the update as coming from the UI, and only then calls
 * RCCalling.AttributeUpdateValues, which takes no arguments. DataSet and Attribute must be
 * assigned before the command runs.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Utilities;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Controls;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxlaRia.UI.ViewModels
{
    public class AFCellViewModel : ViewModelBase
    {
        private AFDataSet dataSet;
        private AFAttribute attribute;

        private object selectedValue;
        /// <summary>
        /// The outer key is a Guid, and each entry maps string keys to string values. The
        /// constructor gives this and OldCellValue empty dictionaries, so both are non-null until a
        /// caller assigns null.
        /// </summary>
        private Dictionary<Guid, Dictionary<String, String>> currentCellValue;
        private Dictionary<Guid, Dictionary<String, String>> oldCellValue;
        /// <summary>
        /// Keyed by Guid. Unlike the two cell-value dictionaries, the constructor does not create
        /// this one, so it stays null until assigned, and the command then hands that null on.
        /// </summary>
        private Dictionary<Guid, Object> newValues;

        private Object oldValue;
        private bool isDropDownOpen;

        //Commands
        public Command AttributeUpdateValueCommand { get; }

        public AFDataSet DataSet
        {
            get
            {
                return dataSet;
            }

            set
            {
                dataSet = value;
                NotifyPropertyChanged("DataSet");
            }
        }

        public AFAttribute Attribute
        {
            get
            {
                return attribute;
            }

            set
            {
                attribute = value;
                NotifyPropertyChanged("Attribute");
            }
        }

        public object SelectedValue
        {
            get
            {
                return selectedValue;
            }

            set
            {
                //Just notify
                selectedValue = value;
                NotifyPropertyChanged("SelectedValue");
            }
        }

        public Dictionary<Guid, Dictionary<String, String>> CurrentCellValue
        {
            get
            {
                return currentCellValue;
            }

            set
            {
                currentCellValue = value;
                NotifyPropertyChanged("CurrentCellValue");
            }
        }

        public Dictionary<Guid, Dictionary<String, String>> OldCellValue
        {
            get
            {
                return oldCellValue;
            }

            set
            {
                oldCellValue = value;
                NotifyPropertyChanged("OldCellValue");
            }
        }

        public Dictionary<Guid, Object> NewValues
        {
            get
            {
                return newValues;
            }

            set
            {
                newValues = value;
                NotifyPropertyChanged("NewValues");
            }
        }

        public object OldValue
        {
            get
            {
                return oldValue;
            }

            set
            {
                oldValue = value;
                NotifyPropertyChanged("OldValue");
            }
        }

        public bool IsDropDownOpen
        {
            get
            {
                return isDropDownOpen;
            }

            set
            {
                isDropDownOpen = value;
                NotifyPropertyChanged("IsDropDownOpen");

            }
        }

        public AFCellViewModel()
        {
            CurrentCellValue = new Dictionary<Guid, Dictionary<string, string>>();
            OldCellValue = new Dictionary<Guid, Dictionary<string, string>>();

            //commands
            AttributeUpdateValueCommand = new Command();
            AttributeUpdateValueCommand.Executed += (s, e) =>
            {
              
                // Every static selection is written before the call, because
                // RCCalling.AttributeUpdateValues receives nothing directly. A null DataSet throws
                // here, before any static member changes.
                RCAbstract.SelectedDataSetName = DataSet.Name;

                //Set values
                RCAbstract.SelectedAttributeName = Attribute.Name;
                // The handler sets this flag to true on every execution and does not reset it
                // afterwards.
                RCAttributeUpdateValues.IsUIUpdate = true;
                RCAttributeUpdateValues.NewValues = NewValues;
          
                //Call command
                RCCalling.AttributeUpdateValues();
            };
        }
    }
}
