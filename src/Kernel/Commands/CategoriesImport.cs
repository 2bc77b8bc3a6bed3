/*
 * Loads property types and categories from an XML file into the document and can undo that load.
 * Execute hands a fresh list of (entry, flag) tuples to ReadXml, which passes it to the IxlaRiaXML
 * reader for each recognised section. The list is then reversed and kept on CmdArgs, which is the
 * state shared with UnExecute. UnExecute walks that stored list and hands each entry whose flag is
 * false to Remove, which deletes it from IxlaRiaDoc according to its runtime type.
 */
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
                ReadXml(ref e);
                // Reversed in place, so UnExecute, which walks this same list from front to back,
                // meets the entries in the opposite order to the one ReadXml left them in.
                e.ImportElements.Reverse();
                // Kept on CmdArgs because UnExecute has no other access to what this load
                // produced; without it undo would remove nothing.
                CmdArgs.ImportElements = e.ImportElements;
                return e;
            }
            catch (AFException) { throw; }
            catch (Exception ex) { throw new AFException(ex); }
        }

        /// <summary>
        /// Removes only the entries flagged as new (Item2 false).
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                foreach (Tuple<object, bool> i in CmdArgs.ImportElements)
                {
                    if (!i.Item2)
                    {
                        Remove(i.Item1);
                    }
                }
                // The unload event carries the whole list, including the entries with a true flag
                // that were left in place.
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
        /// Removes one entry an import made: a whole category, an element of a category (category
        /// and element id), a property of an element (element and property id) or a property type.
        /// Shared with ImportSchema's undo.
        /// </summary>
        internal static void Remove(object item)
        {
            // The four type tests are independent of each other; an item that matches none of them
            // is ignored without error.
            if (item is AFCategory category)
            {
                IxlaRia.IxlaRiaDoc.DeleteCategory(category.Id);
            }
            if (item is Tuple<AFCategory, Guid> element)
            {
                element.Item1.ElementRemove(element.Item2);
            }
            if (item is Tuple<AFElement, Guid> property)
            {
                property.Item1.ProperyRemove(property.Item2);
            }
            if (item is AFPropertyType propertyType)
            {
                IxlaRia.IxlaRiaDoc.DeletePropertyType(propertyType.Id);
            }
        }

        private void ReadXml(ref AFTransactionEventArgs transArgs)   /* May throw AFException */
        {
            XmlReader xr = null;
            // Any failure other than an AFException, such as a missing file or malformed XML, is
            // rethrown wrapped in an AFException, and the reader is disposed in the finally block
            // either way.
            try
            {
                // get naming stuff from the file
                string file = Path.GetFileName(CmdArgs.String1);
                string dir = Path.GetPathRoot(CmdArgs.String1);
                string ext = Path.GetExtension(CmdArgs.String1);
                // set Xml and file stream objects
                XmlDocument xreader = new XmlDocument() { XmlResolver = null };
                // Opened read-only, so the file must already exist; otherwise the exception is
                // wrapped into an AFException below.
                FileStream fs = new FileStream(CmdArgs.String1, FileMode.Open, FileAccess.Read);
                XmlReaderSettings xsetting = new XmlReaderSettings();
                xr = XmlReader.Create(fs, xsetting);
                // load the file stream into the Xml document
                xreader.Load(xr);
                fs.Close();
                // run through tha document
                foreach (XmlNode childNode in xreader.DocumentElement)
                {
                    // Comments, whitespace and text nodes under the root are skipped.
                    if (!(childNode is XmlElement xe))
                    {
                        continue;
                    }

                    // Names are matched exactly and case-sensitively; any other element is
                    // ignored.
                    switch (xe.Name)
                    {
                        // first read the property types
                        case "PROPERTY_TYPES":
                            IxlaRiaXML.ReadPropertyTypes(xe, ref transArgs);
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
