/*
 * Backs a grid column header. Assigning Attribute rebuilds the header tooltip.
 * ColourByCategoryCommand hands the data set and attribute to RCAbstract's static members and then
 * calls RCCalling.CategoryColourBy. DataSet and Attribute must be set before the command runs.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.RhinoCommands;
using Eto.Forms;
using System;
using System.Data;

namespace IxlaRia.UI.ViewModels
{
    public class AFGridViewHeaderViewModel : ViewModelBase
    {
        private AFDataSet dataSet;
        private AFAttribute attribute;
        private string toolTip;

        //Commands
        public Command ColourByCategoryCommand { get; }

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
                // The tooltip is built from the new attribute. For an attribute named "Depth" it
                // reads "DataSetName: Depth", then a second line with its type. ObjectProperty
                // attributes add a third line naming the object property type. The ToolTip
                // notification is raised before the Attribute one, and a null attribute throws
                // here.
                ToolTip = "DataSetName: " + Attribute.Name + "\nType: " + Attribute.AttributeType.ToString();
                if (Attribute.AttributeType == AFAttributeType.ObjectProperty)
                {
                    ToolTip += "\nObjectProperty: " + Attribute.ObjectProperty.ObjectPropertyType.ToString();
                }
                NotifyPropertyChanged("Attribute");
            }
        }

        public string ToolTip
        {
            get
            {
                return toolTip;
            }

            set
            {
                toolTip = value;
                NotifyPropertyChanged("ToolTip");
            }
        }

        public AFGridViewHeaderViewModel()
        {
            //commands
            ColourByCategoryCommand = new Command();
            ColourByCategoryCommand.Executed += (s, e) =>
            {

                RCAbstract.SelectedDataSetName = DataSet.Name;
                RCAbstract.SelectedAttributeName = Attribute.Name;
                // Status receives the attribute's ColourObjects value and is set with the names
                // before the call, which takes no arguments.
                RCAbstract.Status = Attribute.ColourObjects;

                //Call command
                RCCalling.CategoryColourBy();
            };
        }

    }
}
