using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Loads property types and categories from an .afc file. It records every imported element so
    /// that undo can remove the ones the import added.
    /// </summary>
    internal class CategoriesImport : IxlaRiaAbstractCommand
    {
        internal CategoriesImport(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFTransactionEventArgs e = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.CategoriesLoad,
                    ImportElements = new List<Tuple<object, bool>>()
                };
                // ReadCategories fills ImportElements. Item2 set to false marks an element that
                // was newly added and must be removed on undo.
                ReadXml(ref e);
                // The list is reversed so that undo removes entries in the opposite order to how
                // they were added.
                e.ImportElements.Reverse();
                // The list is stored on the arguments so that UnExecute and a later redo use the
                // same entries.
                CmdArgs.ImportElements = e.ImportElements;
                return e;
            }
            catch (AFException) { throw; }
            catch (Exception ex) { throw new AFException(ex); }
        }

        /// <summary>
        /// Removes only the entries flagged as new (Item2 false), either whole categories or single
        /// elements of a category that already existed.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                foreach (Tuple<object, bool> i in CmdArgs.ImportElements)
                {
                    if (!i.Item2)
                    {
                        if (i.Item1 is AFCategory)
                        {
                            AFCategory c = i.Item1 as AFCategory;
                            IxlaRia.IxlaRiaDoc.DeleteCategory(c.Id);
                        }
                        // The type test checks for a tuple of category and key-value pair, but the
                        // cast below is to a tuple of category and Guid.
                        if (i.Item1 is Tuple<AFCategory, KeyValuePair<Guid, string>>)
                        {
                            Tuple<AFCategory, Guid> t = i.Item1 as Tuple<AFCategory, Guid>;
                            AFCategory c = t.Item1;
                            c.ElementRemove(t.Item2);
                        }
                    }
                }
                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.CategoriesUnload,
                    ImportElements = CmdArgs.ImportElements
                };
                return transArgs;
            }
            catch (AFException) { throw; }
            catch (Exception ex) { throw new AFException(ex); }
        }

        /// <summary>
        /// Element names other than PROPERTY_TYPES and CATEGORIES are ignored. Property types come
        /// first in exported files, so categories can refer to them.
        /// </summary>
        private void ReadXml(ref AFTransactionEventArgs transArgs)   /* May throw AFException */
        {
            XmlReader xr = null;
            try
            {
                // get naming stuff from the file
                string file = Path.GetFileName(CmdArgs.String1);
                string dir = Path.GetPathRoot(CmdArgs.String1);
                string ext = Path.GetExtension(CmdArgs.String1);
                // set Xml and file stream objects
                XmlDocument xreader = new XmlDocument() { XmlResolver = null };
                // The stream is closed after loading; the reader is disposed in finally, even when
                // loading fails.
                FileStream fs = new FileStream(CmdArgs.String1, FileMode.Open, FileAccess.Read);
                XmlReaderSettings xsetting = new XmlReaderSettings();
                xr = XmlReader.Create(fs, xsetting);
                // load the file stream into the Xml document
                xreader.Load(xr);
                fs.Close();
                // run through tha document
                foreach (XmlElement xe in xreader.DocumentElement)
                {
                    switch (xe.Name)
                    {
                        // first read the property types
                        case "PROPERTY_TYPES":
                            IxlaRiaXML.ReadPropertyTypes(xe);
                            break;
                        case "CATEGORIES":
                            IxlaRiaXML.ReadCategories(xe, ref transArgs);
                            break;
                    }
                }
            }
            catch (AFException) { throw; }
            catch (Exception ex) { throw new AFException(ex); }
            finally { if (xr != null) xr.Dispose(); }
        }
    }
}
