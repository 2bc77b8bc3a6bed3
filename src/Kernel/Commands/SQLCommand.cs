/*
 * Attaches an SQL query to a data set and runs it through the shared AFDataConnection. Execute
 * looks up the data set by CmdArgs.Id; if there is none, it may create one whose name is built
 * from String2. It then stores String1 as the query, marks the set as a query and executes the
 * statement. UnExecute reverts none of this and only returns an event of type None.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Commands
{
    internal class SQLCommand : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal SQLCommand(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) :
            base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                var dataSet = DataSetMap.GetDataSet(CmdArgs.Id);
                if (dataSet == null)
                {
                    // For example, String2 "4" gives the name "Query4". The new data set is built
                    // only when DataSetMap.Contains reports that name; otherwise AFException is
                    // thrown.
                    var name = "Query" + CmdArgs.String2;
                    if (DataSetMap.Contains(name))
                    {
                        // The colour is derived from the number of data sets the document lists at
                        // that moment.
                        dataSet = new AFDataSet(name, CmdArgs.Id, false, false)
                        {
                            Settings =
                            {
                                Colour = new AFColour(AFColourExtensions.GetNewColor(IxlaRia.IxlaRiaDoc.ListDataSets().Count))
                            }
                        };
                        DataSetMap.AddDataSet(dataSet);
                        // IsUpdate is false for a data set added by this call and true when an
                        // existing set has its query replaced.
                        dataSet.IsUpdate = false;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                                      AF_Lang_Information.DataSetWithNameNotFound, new string[1] { CmdArgs.DataSetName }));
                    }
                }
                else
                {
                    dataSet.IsUpdate = true;
                }
                dataSet.Query = CmdArgs.String1;
                dataSet.IsQuery = true;
                // The query is stored on the data set before it runs, so the data set keeps it
                // even if ExecuteSQLStatement throws.
                AFDataConnection.Instance.ExecuteSQLStatement(dataSet.Query);
                var eventArgs = new AFTransactionEventArgs
                {
                    DataSet = dataSet,
                    EventType = AFDataEventType.SQLCommand
                };
                return eventArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                var eventArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.None
                };
                return eventArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        #endregion //Methods
    }
}
