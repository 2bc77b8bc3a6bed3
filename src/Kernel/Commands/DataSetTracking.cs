using System;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;
using Rhino; 

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to enable or disable DataSet tracking.
    /// </summary>
    internal class DataSetTracking : IxlaRiaAbstractCommand
    {
        internal DataSetTracking(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // Validate arguments
                // - DataSet with this name exists
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                    throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName));

                // Set tracking suspension
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // The previous settings object is kept by reference so undo can put it back.
                CmdArgs.OldData = dataSet.Settings;
                dataSet.Settings = CmdArgs.Settings;

                // Tracking is set after the settings are assigned, so the new settings are in
                // place when it runs.
                dataSet.SetTracking(CmdArgs.OptionToggle);

                // New: Also change DataSetLayer value
                CmdArgs.OldIndex = dataSet.LayerIndex;

                // The translated word for "none", compared ignoring case, unlinks the layer with
                // -1. Any other text must be the name of an existing layer, or looking it up
                // fails.
                if (CmdArgs.String1.Equals(IxlaRia.GetTranslationString(AF_Lang_Constant.none), StringComparison.CurrentCultureIgnoreCase))
                    dataSet.SetLayer(-1);
                else
                    dataSet.SetLayer(IxlaRia.IxlaRiaDoc.RhinoDocument.Layers.FindName(CmdArgs.String1).Index);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetSetTracking,
                    DataSet = dataSet
                };

                return e;
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Revert command
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // Check parameters
                // - DataSet with NewName MUST exist
                // - DataSetMap with NewName MUST NOT be assigned to any DataSet records
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName));

                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // The settings object saved in Execute is restored; the cast gives null if OldData
                // is not AFDataSetSettings.
                dataSet.Settings = CmdArgs.OldData as AFDataSetSettings;

                // Tracking is set to the inverse of the requested value, which assumes the earlier
                // state was that inverse.
                dataSet.SetTracking(!CmdArgs.OptionToggle);
                // New: Also change DataSetLayer value
                dataSet.SetLayer(CmdArgs.OldIndex);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetSetTracking,
                    DataSet = dataSet
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
