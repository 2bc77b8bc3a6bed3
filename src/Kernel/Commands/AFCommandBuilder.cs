/*
 * Maps a command type to the command object that carries it out. Build switches on the EventType
 * of the argument bag and constructs one concrete command, passing it the same data-set map,
 * arguments and host document. The command is only created here; running it through Execute and
 * UnExecute is left to the caller. A type with no case yields null.
 */
using Rhino;
using IxlaRia.Kernel.Types.DataSets;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Declared abstract but holding only a static method, so it is never instantiated and serves
    /// purely as a holder for the factory.
    /// </summary>
    abstract class AFCommandBuilder
    {
        /// <summary>
        /// Callers must check the result for null, because an EventType without a case falls
        /// through the switch to the final return. For example, AttributeNew yields an
        /// AttributeAdd, whose Execute adds the attribute and whose UnExecute removes it again.
        /// </summary>
        internal static IxlaRiaAbstractCommand Build(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc)
        {
            // Only EventType decides which command is built, so it must be set before Build is
            // called; no other property of the bag is read here.
            switch(cmdArgs.EventType)
            {
                //ATTRIBUTES
                case AFCommandTypes.AttributeNew:
                    // The enum and class names differ for some pairs, such as AttributeNew to
                    // AttributeAdd and AttributeDelete to AttributeRemove.
                    return new AttributeAdd(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.AttributeRename:
                    return new AttributeRename(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.AttributeMove:
                    return new AttributeMove(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.AttributeDelete:
                    return new AttributeRemove(dataSetMap, cmdArgs, doc);

                case AFCommandTypes.AttributeUpdateValues:
                    return new AttributeUpdateValues(dataSetMap, cmdArgs, doc);


                // Despite its Category prefix, this type builds AttributeCategorize and is listed
                // with the attribute commands.
                case AFCommandTypes.CategoryCategorizeAttribute:
                    return new AttributeCategorize(dataSetMap, cmdArgs, doc);

                //COLOURS
                case AFCommandTypes.CategoryChangeColour:
                    // Category colour changes come in two kinds here. Data-set and element colour
                    // changes have their own cases further down.
                    return new CategoryChangeColour(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.CategoryColourBy:
                    return new CategoryColourBy(dataSetMap, cmdArgs, doc);

                //CATEGORIES
                case AFCommandTypes.CategoryDelete:
                    return new CategoryDelete(dataSetMap,cmdArgs, doc);
                case AFCommandTypes.CategoryNew:
                    return new CategoryNew(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.CategoryRename:
                    return new CategoryRename(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.CategoryUpdate:
                    return new CategoryUpdate(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.CategoriesExport:
                    return new CategoriesExport(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.CategoriesImport:
                    return new CategoriesImport(dataSetMap, cmdArgs, doc);

                //DATASETS
                case AFCommandTypes.DataSetNew:
                    return new DataSetNew(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetSchema:
                    return new DataSetSchema(dataSetMap, cmdArgs, doc);

                case AFCommandTypes.DataSetDelete:
                    return new DataSetDelete(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetRename:
                    return new DataSetRename(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetOpen:
                    return new DataSetOpen(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetClose:
                    return new DataSetClose(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetCloseAll:
                    return new DataSetCloseAll(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetCloseAllButThis:
                    return new DataSetCloseAllButThis(dataSetMap, cmdArgs, doc);
                // This type and its class use the spelling Color, unlike the Colour spelling of
                // the category and element colour cases.
                case AFCommandTypes.DataSetChangeColor:
                    return new DataSetChangeColor(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetCSVExport:
                    // The enum names put the format before the verb (CSVExport), while the classes
                    // put it after (ExportCSV), so match them by meaning when adding cases.
                    return new DataSetExportCSV(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetCSVImport:
                    return new DataSetImportCSV(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetSetTracking:
                    return new DataSetTracking(dataSetMap, cmdArgs, doc);

                case AFCommandTypes.DataSetLayerAdded:
                    return new DataSetLayerAdd(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetLayerDelete:
                    return new DataSetLayerDelete(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.DataSetLayerUpdate:
                    return new DataSetLayerUpdate(dataSetMap, cmdArgs, doc);

                case AFCommandTypes.DataSetPopulateUserStrings:
                    return new DataSetPopulateUserStrings(dataSetMap, cmdArgs, doc);

                //ELEMENTS
                case AFCommandTypes.ElementAdd:
                    return new ElementAdd(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.ElementChangeColour:
                    return new ElementChangeColour(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.ElementCopy:
                    return new ElementCopy(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.ElementRename:
                    return new ElementRename(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.ElementRemove:
                    return new ElementRemove(dataSetMap, cmdArgs, doc);

                //PROPERTIES
                case AFCommandTypes.PropertyAdd:
                    return new PropertyAdd(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.PropertyRemove:
                    return new PropertyRemove(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.PropertyRename:
                    return new PropertyRename(dataSetMap, cmdArgs, doc);

                //PROPERTY TYPES
                case AFCommandTypes.PropertyTypeNew:
                    return new PropertyTypeNew(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.PropertyTypeDelete:
                    return new PropertyTypeDelete(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.PropertyTypeRename:
                    return new PropertyTypeRename(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.PropertyTypeUpdate:
                    return new PropertyTypeUpdate(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.PropertyUpdateValue:
                    return new PropertyUpdateValue(dataSetMap, cmdArgs, doc);

                //SQL
                case AFCommandTypes.SQLCommand:
                    return new SQLCommand(dataSetMap, cmdArgs, doc);

                //SCHEMA
                case AFCommandTypes.ExportSchema:
                    return new ExportSchema(dataSetMap, cmdArgs, doc);
                case AFCommandTypes.ImportSchema:
                    return new ImportSchema(dataSetMap, cmdArgs, doc);

                //SQLITE
                case AFCommandTypes.ExportSQLite:
                    return new ExportSQLite(dataSetMap, cmdArgs, doc);

                case AFCommandTypes.Settings:
                    return new DocumentSettingsUpdate(dataSetMap, cmdArgs, doc);
            }
            // There is no default case, so a new enum member needs its own case above or Build
            // returns nothing for it.
            return null;
        }
    }
}
