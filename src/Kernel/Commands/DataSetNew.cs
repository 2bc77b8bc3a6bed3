/*
 * Creates a DataSet under a name not yet in the map, stores it there, and removes and deletes it
 * on undo. UnExecute records the removed DataSet's Id in CmdArgs.Guid1. Execute reuses a non-empty
 * Guid1 as the new DataSet's Id, so a redo after an undo rebuilds the DataSet with its earlier Id.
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
    /// Command to create a new DataSet with default DataSetSchema ('Standard').
    /// </summary>
    internal class DataSetNew : IxlaRiaAbstractCommand
    {
        internal DataSetNew(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // Check parameters
                // - Name must be unique
                if (DataSetMap.Contains(CmdArgs.DataSetName))
                    throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameAlreadyExists, CmdArgs.DataSetName));

                // Create DataSet
                AFDataSet dataSet;
                // When Guid1 is empty, the two-argument constructor is used. Once undo has stored
                // an Id in Guid1, the four-argument constructor is used with that Id.
                if (CmdArgs.Guid1 != Guid.Empty)
                    dataSet = new AFDataSet(CmdArgs.DataSetName, CmdArgs.Guid1, true, false);
                else
                    dataSet = new AFDataSet(CmdArgs.DataSetName, true);
                // Settings come straight from the arguments and replace whatever the constructor
                // assigned.
                dataSet.Settings = CmdArgs.Settings;

                // Memorize default DataSet
                DataSetMap.AddDataSet(dataSet);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetNew,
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
                // - DataSet must exist
                if (DataSetMap.Contains(CmdArgs.DataSetName))
                {
                    AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                    // The Id is saved before removal so that a later redo can recreate the DataSet
                    // with it.
                    CmdArgs.Guid1 = dataSet.Id;
                    DataSetMap.RemoveDataSet(dataSet);
                    // The DataSet is first removed from the map, then Delete is called on the
                    // object itself. The deleted object is still handed to listeners in the
                    // DataSetDelete event.
                    dataSet.Delete();

                    //The event arguments that are returned
                    AFTransactionEventArgs e = new AFTransactionEventArgs()
                    {
                        EventType = AFDataEventType.DataSetDelete,
                        DataSet = dataSet
                    };

                    return e;
                }
                else
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName));
            }
            catch (AFException) { throw; }
        }
    }
}
