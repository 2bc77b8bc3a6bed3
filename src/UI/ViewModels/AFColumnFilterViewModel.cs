/*
 * Backs a column filter header: it shows the attribute's current filter expression type as text
 * and lets a command step that type forward. Running ChangeFilterExpressionTypeCommand advances
 * the type and copies it onto the attribute with the same Id in the tree grid's data set. It then
 * refreshes the description and re-filters the grid. Attribute and TreeGridView must be assigned
 * before the command runs.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Utilities;
using IxlaRia.UI.Controls;
using Eto.Forms;
using System;
using System.Data;

namespace IxlaRia.UI.ViewModels
{
    internal class AFColumnFilterViewModel : ViewModelBase
    {

        private string currentFilterText;
        private string currentFilterExpressionTypeDescription;
        private AFAttribute attribute;
        
        //Commands
        internal Command ChangeFilterExpressionTypeCommand { get; private set; }

        public string CurrentFilterText
        {
            get
            {
                return currentFilterText;
            }

            set
            {
                currentFilterText = value;
                NotifyPropertyChanged("CurrentFilterText");
            }
        }

        public String CurrentFilterExpressionTypeDescription
        {
            get
            {
                return currentFilterExpressionTypeDescription;
            }

            set
            {
                currentFilterExpressionTypeDescription = value;
                NotifyPropertyChanged("CurrentFilterExpressionTypeDescription");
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
                // The description is rebuilt from the incoming attribute, so assigning null throws
                // here after the field has already been replaced.
                CurrentFilterExpressionTypeDescription = attribute.FilterExpressionType.GetEnumDescription();
                NotifyPropertyChanged("Attribute");
            }
        }

        internal AFTreeGridView TreeGridView { get; set; }

        internal  AFColumnFilterViewModel()
        {
            #region Commands
            //commands
            ChangeFilterExpressionTypeCommand = new Command();
            ChangeFilterExpressionTypeCommand.Executed += (s, e) =>
            {
                // The new type is whatever EnumExtensions.GetNext returns for this attribute.
                Attribute.FilterExpressionType = EnumExtensions.GetNext(Attribute);
                // Both the view model's attribute and the data set's attribute carry the new type
                // before Filter(true) runs last.
                TreeGridView.ViewModel.DataSet.GetAttribute(attribute.Id).FilterExpressionType = Attribute.FilterExpressionType;

                CurrentFilterExpressionTypeDescription = Attribute.FilterExpressionType.GetEnumDescription();
                TreeGridView.Filter(true);
            };
            #endregion
        }
    }
}
