/*
 * Exports the schema to an XML file at the path in String1. The file holds a declaration, then a
 * root element containing the property types, the categories and the chosen data sets, written by
 * IxlaRiaXML in that order. Export changes no data, so both directions return a None event, and
 * undo leaves the file in place.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ExportSchema : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ExportSchema(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// WriteXml runs before the event is built, so a failed export throws instead of returning
        /// an event.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                this.WriteXml();

                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.None
                };

                return transArgs;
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
                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.None
                };
                return transArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        private void WriteXml()
        {
            try
            {
                string filename = Path.GetFileName(this.CmdArgs.String1);
                string root = Path.GetPathRoot(this.CmdArgs.String1);
                string extension = Path.GetExtension(this.CmdArgs.String1);
                // With XmlResolver set to null, no external resources are resolved for this
                // document.
                XmlDocument xmlFile = new XmlDocument() { XmlResolver = null };
                XmlNode docNode = xmlFile.CreateXmlDeclaration("1.0", "UTF-8", null);
                xmlFile.AppendChild(docNode);
                // The root element takes the file name, extension included, encoded where it is not
                // a legal XML element name.
                XmlNode rootNode = xmlFile.CreateElement(XmlConvert.EncodeLocalName(filename));
                xmlFile.AppendChild(rootNode);
                rootNode.AppendChild(IxlaRiaXML.WritePropertyTypes(xmlFile));
                rootNode.AppendChild(IxlaRiaXML.WriteCategories(xmlFile));

                List<AFDataSet> dataSets = new List<AFDataSet>();

                // When DefaultForBoolean is true, every data set in the map is exported. When
                // false, only the one named DataSetName is exported. Reading .Value on a null flag
                // throws, and that exception is wrapped as AFException below.
                if (this.CmdArgs.DefaultForBoolean.Value)
                {
                    dataSets = DataSetMap.GetList();
                }
                else
                {
                    dataSets.Add(DataSetMap.GetDataSet(this.CmdArgs.DataSetName));
                }

                rootNode.AppendChild(IxlaRiaXML.WriteDataSets(xmlFile, dataSets));
                // FileMode.Create overwrites any existing file at that path.
                FileStream fs = new FileStream(this.CmdArgs.String1, FileMode.Create);
                xmlFile.Save(fs);
                fs.Close();
            }
            catch (AFException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                // Any other failure, such as a path or XML error, is rethrown as AFException.
                throw new AFException(e);
            }
        }

        #endregion
    }
}
