using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using System;
using System.IO;
using System.Xml;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Writes the property types and categories to an .afc XML file. Exporting changes nothing in
    /// the document, so both directions report no data event.
    /// </summary>
    internal class CategoriesExport : IxlaRiaAbstractCommand
    {
        internal CategoriesExport(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                WriteXml();
                return new AFTransactionEventArgs() { EventType = AFDataEventType.None };
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Undo has nothing to revert because the export only wrote a file.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                return new AFTransactionEventArgs() { EventType = AFDataEventType.None };
            }
            catch (AFException) { throw; }
        }

        private void WriteXml()
        {
            try
            {
                // The file name becomes the root element name, encoded where it is not a legal
                // XML element name.
                string file = Path.GetFileName(CmdArgs.String1);
                // Only the drive root of the path is tested for existence, not the folder that
                // will hold the file.
                string dir = Path.GetPathRoot(CmdArgs.String1);
                string ext = Path.GetExtension(CmdArgs.String1);
                if (!Directory.Exists(dir)
                    || string.IsNullOrEmpty(file)
                    || ext != ".afc")
                { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.FileNotValid, CmdArgs.String1)); }

                // create XmlDocument
                XmlDocument xd = new XmlDocument() { XmlResolver = null };
                // create first Xml declaration and appen to document
                XmlNode xdc = xd.CreateXmlDeclaration("1.0", "UTF-8", null);
                xd.AppendChild(xdc);
                // create first and root node
                // appen to document
                XmlNode xnr = xd.CreateElement(XmlConvert.EncodeLocalName(file));
                // The property types are written before the categories, and the import reads the
                // sections in document order.
                xd.AppendChild(xnr);
                // stream in metadata property types and categories
                xnr.AppendChild(IxlaRiaXML.WritePropertyTypes(xd));
                xnr.AppendChild(IxlaRiaXML.WriteCategories(xd));
                // close the Xml document by saving it
                FileStream fs = new FileStream(CmdArgs.String1, FileMode.Create);
                xd.Save(fs);
                fs.Close();
            }
            catch (AFException) { throw; }
            catch (Exception ex) { throw new AFException(ex); }
        }
    }
}
