/*
 * Writes a DataSet's attribute values onto its Rhino objects as user strings, or removes those
 * strings, and does the opposite on undo. CmdArgs.OptionToggle picks the direction: true writes
 * and false deletes, and UnExecute runs the same two branches with the test inverted. Each key is
 * built from the DataSet name and an attribute name, giving one key per attribute in the
 * AttributeStore on every model component. Settings.HasUserStrings is set last to match the
 * direction just applied.
 */
using System;
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Lang.Enum;
using System.Data;
using Rhino;
using Rhino.DocObjects;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to assign dataset column to Rhino model setting.
    /// </summary>
    internal class DataSetPopulateUserStrings : IxlaRiaAbstractCommand
    {
        internal DataSetPopulateUserStrings(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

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

                // Identify DataSet and add dataset columns and assign to objects
                AFDataSet dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(CmdArgs.DataSetName);

                //The event arguments that are returned
                AFTransactionEventArgs e;

                // Values come from the DataSet's DataTable, and each object's row is looked up by
                // its Rhino Id. Rows.Find only works on a table with a primary key, and here that
                // key is searched with the object's Id.
                if (CmdArgs.OptionToggle)
                {
                    // Enable UserStrings

                    DataTable data = dataSet.GetDataTable();
                    foreach (RhinoObject rhinoObject in dataSet.GetModelComponents())
                    {
                        DataRow row = data.Rows.Find(rhinoObject.Id);
                        foreach (AFAttribute attribute in dataSet.AttributeData.AttributeStore.Values)
                        {
                            string key = StringExtensions.GetUserStringKey(dataSet.Name, attribute.Name);
                            string value;
                            // An object with no row still gets every key, holding the literal
                            // value "<null>". When a row exists, each cell is formatted by
                            // GetUserStringValue according to its attribute.
                            if (row != null)
                                value = StringExtensions.GetUserStringValue(attribute, row[attribute.Name]);
                            else
                                value = "<null>";
                            // Setting a key that the object already holds replaces its value, so
                            // running the enable branch twice still leaves one value per key.
                            rhinoObject.Attributes.SetUserString(key, value);
                        }
                    }
                }
                else
                {
                    // Disable UserStrings

                    foreach (RhinoObject rhinoObject in dataSet.GetModelComponents())
                    {
                        foreach (AFAttribute attribute in dataSet.AttributeData.AttributeStore.Values)
                        {
                            string key = StringExtensions.GetUserStringKey(dataSet.Name, attribute.Name);
                            // The delete branch needs no table lookup, only the keys. They are
                            // built the same way as in the enable branch, from the DataSet's
                            // current Name and each attribute name.
                            rhinoObject.Attributes.DeleteUserString(key);
                        }
                    }
                }
                // The flag simply follows OptionToggle, becoming true after an enable and false
                // after a disable, whatever it held before.
                dataSet.Settings.HasUserStrings = CmdArgs.OptionToggle;

                e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetPopulateUserStrings,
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
                // Identify DataSet and add/remove dataset columns from objects
                AFDataSet dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(CmdArgs.DataSetName);

                //The event arguments that are returned
                AFTransactionEventArgs e;

                // Undo inverts the test. A command that enabled user strings (toggle true) now
                // deletes them, and one that disabled them writes them back from the table's
                // current values.
                if (!CmdArgs.OptionToggle)
                {
                    // Enable UserStrings

                    DataTable data = dataSet.GetDataTable();
                    foreach (RhinoObject rhinoObject in dataSet.GetModelComponents())
                    {
                        DataRow row = data.Rows.Find(rhinoObject.Id);
                        foreach (AFAttribute attribute in dataSet.AttributeData.AttributeStore.Values)
                        {
                            string key = StringExtensions.GetUserStringKey(dataSet.Name, attribute.Name);
                            string value;
                            if (row != null)
                                value = StringExtensions.GetUserStringValue(attribute, row[attribute.Name]);
                            else
                                value = "<null>";
                            rhinoObject.Attributes.SetUserString(key, value);
                        }
                    }
                }
                else
                {
                    // Disable UserStrings

                    foreach (RhinoObject rhinoObject in dataSet.GetModelComponents())
                    {
                        foreach (AFAttribute attribute in dataSet.AttributeData.AttributeStore.Values)
                        {
                            string key = StringExtensions.GetUserStringKey(dataSet.Name, attribute.Name);
                            rhinoObject.Attributes.DeleteUserString(key);
                        }
                    }
                }
                // Undo stores !OptionToggle, for example false after undoing an enable, without
                // reading what the flag held before Execute.
                dataSet.Settings.HasUserStrings = !CmdArgs.OptionToggle;

                e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetPopulateUserStrings,
                    DataSet = dataSet
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
