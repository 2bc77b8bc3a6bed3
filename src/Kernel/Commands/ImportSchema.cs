/*
 * Imports a schema from an XML file and can undo the import. Execute creates empty lists in the
 * event args. ReadXml passes them by ref to the IxlaRiaXML readers, which fill ImportElements with
 * (object, flag) entries, and CmdArgs keeps the same list for undo. UnExecute walks that list:
 * flag-true data sets are only reported for update, while flag-false entries are removed through
 * CategoriesImport and, for data sets and data-set attributes, also deleted. It then returns a
 * SchemaUnload event with the deleted and updated data sets.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ImportSchema : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ImportSchema(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc) : base(dataSetMap, cmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // DataSets and DataSetsToUpdate start empty and are filled by the readers. The
                // event type is SchemaLoad even when the file adds nothing.
                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.SchemaLoad,
                    ImportElements = new List<Tuple<object, bool>>(),
                    DataSets = new List<AFDataSet>(),
                    DataSetsToUpdate = new List<AFDataSet>(),
                };

                this.ReadXml(transArgs);
                this.CmdArgs.ImportElements = transArgs.ImportElements;
                // Reversed after CmdArgs takes the reference, so the undo list is reversed too and
                // runs newest first.
                transArgs.ImportElements.Reverse();

                return transArgs;
            }
            catch (AFException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                throw new AFException(e);
            }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                List<AFDataSet> dataSetsToRemove = new List<AFDataSet>();
                List<AFDataSet> dataSetsToUpdate = new List<AFDataSet>();

                foreach (Tuple<object, bool> tuple in this.CmdArgs.ImportElements)
                {
                    if (tuple.Item2)
                    {
                        if (tuple.Item1 is AFDataSet dataSet)
                        {
                            dataSetsToUpdate.Add(dataSet);
                        }
                    }
                    else
                    {
                        // This runs for every flag-false entry, whatever its type. The type checks
                        // below add the extra steps for data sets and attributes.
                        CategoriesImport.Remove(tuple.Item1);

                        if (tuple.Item1 is AFDataSet dataSetToRemove)
                        {
                            // The data set is deleted, dropped from the map and listed in the
                            // event, so listeners can drop it as well.
                            dataSetToRemove.Delete();
                            this.DataSetMap.RemoveDataSet(dataSetToRemove);
                            dataSetsToRemove.Add(dataSetToRemove);
                        }

                        // An attribute of a data set that is deleted here goes with the set's table.
                        if (tuple.Item1 is Tuple<AFDataSet, AFAttribute> attTuple
                            && !this.CmdArgs.ImportElements.Contains(new Tuple<object, bool>(attTuple.Item1, false)))
                        {
                            // Tuple equality compares both components. The check above therefore
                            // looks for an entry with the same data set and a false flag, and
                            // skips the attribute when one is found.
                            attTuple.Item1.AttributeRemove(attTuple.Item2.Name);
                        }
                    }
                }

                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.SchemaUnload,
                    DataSets = dataSetsToRemove,
                    DataSetsToUpdate = dataSetsToUpdate
                };

                return transArgs;
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Loads the whole file into an XmlDocument. Each child element of the root is then
        /// dispatched by name to the matching IxlaRiaXML reader, in file order, and unknown names
        /// are ignored. The root element's own name is not checked.
        /// </summary>
        private void ReadXml(AFTransactionEventArgs transArgs)
        {
            try
            {
                string filename = Path.GetFileName(this.CmdArgs.String1);
                string root = Path.GetPathRoot(this.CmdArgs.String1);
                string extension = Path.GetExtension(this.CmdArgs.String1);
                XmlDocument xmlFile = new XmlDocument() { XmlResolver = null };
                // The file is opened read-only, and the stream is closed once Load has read it.
                FileStream fs = new FileStream(this.CmdArgs.String1, FileMode.Open, FileAccess.Read);
                XmlReaderSettings settings = new XmlReaderSettings();

                using (XmlReader xr = XmlReader.Create(fs, settings))
                {
                    xmlFile.Load(xr);
                    fs.Close();

                    foreach (XmlNode childNode in xmlFile.DocumentElement)
                    {
                        // Comments, whitespace and other non-element nodes under the root are
                        // skipped.
                        if (!(childNode is XmlElement rootNode))
                        {
                            continue;
                        }

                        switch (rootNode.Name)
                        {
                            case "PROPERTY_TYPES":
                                IxlaRiaXML.ReadPropertyTypes(rootNode, ref transArgs);
                                break;
                            case "CATEGORIES":
                                IxlaRiaXML.ReadCategories(rootNode, ref transArgs);
                                break;
                            case "DATASETS":
                                IxlaRiaXML.ReadDataSets(rootNode, this.DataSetMap, ref transArgs);
                                break;
                        }
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // Other errors, such as a missing file or malformed XML, are wrapped in
                // AFException.
                throw new AFException(e);
            }
        }

        #endregion
    }
}
