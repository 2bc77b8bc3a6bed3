/*
 * Computes one summary statistic for a data set column and exposes it as display text. Choosing
 * SelectedExpressionType triggers the calculation. The setter asks the data set for the average,
 * geometric mean, max, min, sum or variance of the attribute's column, and it stores the formatted
 * result in ExpressionTypeValueString. DataSet and Attribute must be set first, because the
 * calculation reads both.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using System;

namespace IxlaRia.UI.ViewModels
{
    internal class AFColumnEvalViewModel : ViewModelBase
    {
        private AFDataSet dataSet;
        private AFAttribute attribute;
        private AFExpressionType selectedExpressionType;
        private string expressionTypeValueString;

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

        public AFExpressionType SelectedExpressionType
        {
            get
            {
                return selectedExpressionType;
            }

            set
            {
                selectedExpressionType = value;
                // The text is recomputed before SelectedExpressionType raises its own
                // notification. ExpressionTypeValueString is therefore raised first, and listeners
                // of either property already see the new text.
                ExpressionTypeValueString = GetExpressionValueString();
                NotifyPropertyChanged("SelectedExpressionType");
            }
        }

        public string ExpressionTypeValueString
        {
            get
            {
                return expressionTypeValueString;
            }

            set
            {
                expressionTypeValueString = value;
                NotifyPropertyChanged("ExpressionTypeValueString");
            }
        }

        internal AFColumnEvalViewModel()
        {
        }

        private string GetExpressionValueString()
        {
            // Starts as null, so an expression type not matched below keeps it null and yields
            // empty text. An integer result such as 7 is converted to the double 7 before
            // formatting, so every statistic goes through the same double formatting.
            Object value = null;
            // Each case maps one enum member to the matching data set statistic and passes only
            // the attribute's name. There is no default case.
            switch (SelectedExpressionType)
            {
                case AFExpressionType.Average:
                
                   value = DataSet.GetAttributeAvgValue(attribute.Name);
                    break;

                case AFExpressionType.GeoMean:
                    value = DataSet.GetAttributeGeoMeanValue(attribute.Name);
                    break;

                case AFExpressionType.Max:
                    value = DataSet.GetAttributeMaxValue(attribute.Name);
                    break;

                case AFExpressionType.Min:
                    value = DataSet.GetAttributeMinValue(attribute.Name);
                    break;

                case AFExpressionType.Sum:
                    value = DataSet.GetAttributeSumValue(attribute.Name);
                    break;

                case AFExpressionType.Var:

                    value = DataSet.GetAttributeVarValue(attribute.Name);
                    break;
            }

            // A null or DBNull result, for example from a column with no numeric values, shows as
            // empty text; anything else is shown as a double formatted with IxlaRia.CI, so the
            // text does not change with the user's locale.
            return (value != null && value != Convert.DBNull) ? Convert.ToDouble(value).ToString(IxlaRia.CI) : "";
        }
    }
}
