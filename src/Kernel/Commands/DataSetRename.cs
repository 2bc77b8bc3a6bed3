/*
 * Renames a DataSet from CmdArgs.DataSetName to CmdArgs.String1, and back on undo. Execute finds
 * the DataSet by its old name and UnExecute by its new one, so both names in the arguments must
 * stay unchanged between the calls. A target name the map already contains is accepted only when
 * it matches the other name ignoring case under the current culture, which allows a casing-only
 * change. Any other clash raises an AFException.
 */
using System;
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to rename an existing DataSet.
    /// </summary>
    internal class DataSetRename : IxlaRiaAbstractCommand
    {
        internal DataSetRename(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // Validate arguments
                // - DataSet with old name exists
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);

                if (!DataSetMap.Contains(CmdArgs.String1)) 
                {
                    dataSet.Rename(CmdArgs.String1);

                    return new AFTransactionEventArgs()
                    {
                        EventType = AFDataEventType.DataSetRename,
                        DataSet = dataSet
                    };
                }
                else if (string.Compare(CmdArgs.DataSetName, CmdArgs.String1, StringComparison.CurrentCultureIgnoreCase) == 0)
                { 
                    // Only convert Name into proper character casing...
                    dataSet.Rename(CmdArgs.String1);
                    // Example: when renaming "walls" to "Walls", if the map reports "Walls" as
                    // present, the case-insensitive match treats it as this DataSet's own name and
                    // lets the rename fix the casing.
                    return new AFTransactionEventArgs()
                    {
                        EventType = AFDataEventType.DataSetRename,
                        DataSet = dataSet
                    };
                }
                else
                    throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameAlreadyExists, CmdArgs.String1));
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Revert command
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            // ArgumentException and ArgumentNullException raised in this method are rethrown
            // wrapped in an AFException, so callers of undo only see AFException from those cases.
            try
            {
                // Validate arguments to undo this command!!
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.String1);

                // Undo mirrors Execute with the roles swapped: the old name must be free, or
                // differ from the new one only by case. In the casing-only case, the DataSet first
                // takes a temporary name made of its Name, an underscore and its Id, and only then
                // the old name. The final Rename therefore starts from a name that differs from
                // DataSetName by more than casing.
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                {
                    dataSet.Rename(CmdArgs.DataSetName);

                    return new AFTransactionEventArgs()
                    {
                        EventType = AFDataEventType.DataSetRename,
                        DataSet = dataSet
                    };
                }
                else if (string.Compare(CmdArgs.DataSetName, CmdArgs.String1, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // Create a temporary name for dataset, first rename it using Id (which will always be unique)
                    dataSet.Rename(dataSet.Name + "_" + dataSet.Id.ToString());
                    
                    // This renames back to the original name held in DataSetName.
                    dataSet.Rename(CmdArgs.DataSetName);
                    return new AFTransactionEventArgs()
                    {
                        EventType = AFDataEventType.DataSetRename,
                        DataSet = dataSet
                    };
                }
                else
                    throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameAlreadyExists, CmdArgs.String1));
            }
            catch (ArgumentNullException arge) { throw new AFException(arge); }
            catch (ArgumentException argen) { throw new AFException(argen); }
            catch (AFException) { throw; }
        }
    }
}
