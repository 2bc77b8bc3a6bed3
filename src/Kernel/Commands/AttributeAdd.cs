/*
 * Adds a named attribute to a data set as an undoable command and removes it again on undo.
 * Execute resolves the data set and the category, creates the attribute, refills its values from a
 * table left by an earlier undo, and writes a placeholder user string on each component where the
 * set keeps user strings. UnExecute removes the attribute and writes its id, type, category,
 * property type and data back into CmdArgs, so the next Execute recreates the same attribute. Both
 * report a DataSetUpdate for the changed set.
 */
using System;
using System.Linq;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino.DocObjects;
using Rhino;
using IxlaRia.Kernel.Events;
using System.Data;

namespace IxlaRia.Kernel.Commands
{
    class AttributeAdd : IxlaRiaAbstractCommand
    {
        internal AttributeAdd(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }

        /// <summary>
        /// Fails with an AFException when no data set has DataSetName, or with an Information one
        /// when the attribute name is already taken. Nothing is changed before these checks pass.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                if (DataSetMap.Contains(CmdArgs.DataSetName))
                {
                    AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                    if (!dataSet.ContainsAttribute(CmdArgs.AttributeName))
                    {
                        // Stays Guid.Empty for every attribute type other than Category.
                        Guid catId = Guid.Empty;
                        // Check if AFType is Category and has a category id
                        if (CmdArgs.AttributeType == AFAttributeType.Category)
                        {
                            // if it has and this category id exists return the category
                            if (CmdArgs.CategoryId != Guid.Empty)
                            {
                                catId = CmdArgs.CategoryId;
                            }
                            // or if it has a name, return the found category
                            else if (!string.IsNullOrEmpty(CmdArgs.String2))
                            {
                                // The lookup by name runs only when CategoryId is empty, so an
                                // explicit id always takes precedence over String2.
                                catId = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.String2).Id;
                            }
                            else
                            {
                                throw new AFException(AFExceptionCode.Failed,
                                    IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, CmdArgs.CategoryId.ToString()));
                            }
                        }

                        // On a first run CmdArgs.Id is Guid.Empty unless the caller set it. On
                        // redo it holds the removed attribute's id, because UnExecute wrote it
                        // back.
                        AFAttribute attr = dataSet.AttributeAdd(CmdArgs.AttributeName, CmdArgs.Id, CmdArgs.AttributeType, CmdArgs.ObjectPropertyType, catId, CmdArgs.DefaultForBoolean, CmdArgs.IsSequential);

                        //restore data - new data is alread converted into data table columns
                        DataTable dt = (CmdArgs.OldData) as DataTable;
                        // OldData is null unless it was set, so the as-cast yields null and
                        // nothing is restored. After an undo it holds the table that
                        // AttributeRemove returned.
                        if (dt != null)
                        {
                            // A table that has no column with this attribute's name is ignored
                            // rather than restored.
                            if (dt.Columns.Contains(CmdArgs.AttributeName))
                            {
                                dataSet.RestoreData(dt, attr);
                            }
                        }

                        //IF HAS USER STRING WE HAVE TO PUSH UPDATES TO ALL UNDERLYING COMPONENTS
                        if (dataSet.Settings.HasUserStrings)
                        {
                            // Each component gets the same literal placeholder text, stored under
                            // a key built from the data-set and attribute names.
                            string newValue = "<null>";
                            foreach (RhinoObject rhinoObject in dataSet.GetModelComponents())
                            {
                                string key = StringExtensions.GetUserStringKey(dataSet.Name, attr.Name);
                                rhinoObject.Attributes.SetUserString(key, newValue);
                            }
                        }

                        return new AFTransactionEventArgs() { EventType = AFDataEventType.DataSetUpdate, DataSet = dataSet };
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.AttributeAlreadyInDataSet, CmdArgs.DataSetName, CmdArgs.AttributeName));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Reverses Execute. It fails the same way when the data set is missing, and with an
        /// Information AFException when the attribute is no longer present.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                if (DataSetMap.Contains(CmdArgs.DataSetName))
                {
                    AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                    if (dataSet.ContainsAttribute(CmdArgs.AttributeName))
                    {
                        AFAttribute attr = dataSet.GetAttribute(CmdArgs.AttributeName);

                        //PREPARE FOR REUSE
                        CmdArgs.Id = attr.Id;
                        // These values, together with Id above, are read back by Execute on redo;
                        // without them a redo would rebuild the attribute from the original
                        // arguments.
                        CmdArgs.AttributeType = attr.AttributeType;
                        CmdArgs.CategoryId = attr.CategoryId;
                        CmdArgs.ObjectPropertyType = attr.ObjectProperty.ObjectPropertyType;

                        // The removed data is kept in OldData, and Execute casts it to DataTable
                        // to restore the values.
                        CmdArgs.OldData = dataSet.AttributeRemove(attr.Name);

                        return new AFTransactionEventArgs() { EventType = AFDataEventType.DataSetUpdate, DataSet = dataSet };
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.AttributeAlreadyInDataSet, CmdArgs.DataSetName, CmdArgs.AttributeName));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }
    }
}
