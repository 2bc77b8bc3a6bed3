/*
 * Tests the plug-in's file commands: CSV export and import of a data set, category export and
 * import as .afc files, schema export and import, and SQLite export. These tests also cover undo
 * after imports and the handling of paths given through Browse or typed. Walls builds the shared
 * fixture, and TempFile puts each file in its own new folder, so fixed names such as 'cats' or
 * 'db' can be reused. Results are checked against the command output text, the files written and
 * the document state read through IxlaRia.IxlaRiaDoc.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using Xunit;

namespace IxlaRia.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Each call creates a new directory named by a dashless Guid ("N" format), so the file
        /// name stays exactly as given and the extension checks see only that name.
        /// </summary>
        private static string TempFile(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "ixlaria-files-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        private static AFDataSet DataSet(string name) => IxlaRia.IxlaRiaDoc.GetDataSet(name);

        /// <summary>Data set Walls with a box and a line, a String attribute Name and a Double attribute Width.</summary>
        private static void Walls()
        {
            Host.NewDocument();
            // The box and the line are both added to Walls before the attributes exist, so every
            // row starts with empty Name and Width.
            Host.Run("IxlaRia", "Box 0,0,0 2,3,4", "Line 0,0,0 3,4,0", "AF_DataSetNew Walls", "SelAll", "AF_DataSetAddTo DataSet=Walls \"\"",
                "AF_AttributeAdd DataSet=Walls Type=String Name", "AF_AttributeAdd DataSet=Walls Type=Double Width");
        }

        [Fact]
        public void DataSetExportCSVWritesTheIdAndAttributeColumns()
        {
            Walls();
            string file = TempFile("walls.csv");
            string output = Host.Run($"AF_DataSetExportCSV DataSet=Walls Browse {file} \"\"");

            Assert.Contains($"DataSet 'Walls' successfully exported to '{file}'.", output);
            string[] lines = File.ReadAllLines(file);
            // The header holds ID followed by each attribute, with ';' as separator and a trailing
            // ';' on every line.
            Assert.Equal("ID;Name;Width;", lines[0]);
            var ids = DataSet("Walls").GetDataTable().Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).ToList();
            // Each data line is the id plus three separators because both attributes are still
            // empty; the lines follow the data table's row order.
            Assert.Equal(ids.Select(id => id + ";;;"), lines.Skip(1));
        }

        [Fact]
        public void DataSetImportCSVChangesTheEditedValue()
        {
            Walls();
            string file = TempFile("walls.csv");
            Host.Run($"AF_DataSetExportCSV DataSet=Walls Browse {file} \"\"");
            string[] lines = File.ReadAllLines(file);
            // The first data line's id is kept while its Name and Width are replaced by Brick and
            // 2.5.
            string id = lines[1].Split(';')[0];
            lines[1] = id + ";Brick;2.5;";
            File.WriteAllLines(file, lines);

            string output = Host.Run($"AF_DataSetImportCSV DataSet=Walls Browse {file} \"\"");

            Assert.Contains($"File '{file}' successfully imported into DataSet 'Walls'.", output);
            DataRow row = DataSet("Walls").GetDataTable().Rows.Cast<DataRow>().Single(r => r["ID"].ToString() == id);
            Assert.Equal("Brick", row["Name"]);
            Assert.Equal(2.5, Convert.ToDouble(row["Width"]));

            // A header naming an attribute the set lacks is refused by the code's own check.
            File.WriteAllLines(file, new[] { "ID;Height;", id + ";3;" });
            Assert.Contains("Attribute with name 'Height' does not exist in DataSet 'Walls'", Host.Run($"AF_DataSetImportCSV DataSet=Walls Browse {file} \"\""));
        }

        [Fact]
        public void DataSetImportCSVTakesBooleanAndDateTimeAndUndoPutsTheOldValuesBack()
        {
            Walls();
            // Active defaults to True, which the Undo check below relies on for the untouched row.
            Host.Run("AF_AttributeAdd DataSet=Walls Type=DateTime Built", "AF_AttributeAdd DataSet=Walls Type=Boolean Default=True Active");
            string file = TempFile("walls.csv");
            Host.Run($"AF_DataSetExportCSV DataSet=Walls Browse {file} \"\"");
            string[] lines = File.ReadAllLines(file);
            string id = lines[1].Split(';')[0], other = lines[2].Split(';')[0];
            // The edited row sets a date and 0 for Active. The other row has only empty cells,
            // which clear its values, including Active's default.
            File.WriteAllLines(file, new[] { lines[0], id + ";Brick;2.5;2024-05-01;0;", other + ";;;;;" });
            DataRow Row(string rowId) => DataSet("Walls").GetDataTable().Rows.Cast<DataRow>().Single(r => r["ID"].ToString() == rowId);

            Assert.Contains("successfully imported", Host.Run($"AF_DataSetImportCSV DataSet=Walls Browse {file} \"\""));
            Assert.Equal(new DateTime(2024, 5, 1), Convert.ToDateTime(Row(id)["Built"]));
            // The Boolean comes back as an integer, so 0L stands for false.
            Assert.Equal(0L, Convert.ToInt64(Row(id)["Active"]));
            Assert.Equal(DBNull.Value, Row(other)["Active"]);

            // Undo restores the state before the import: empty Name and Built on the edited row,
            // and Active 1 from its default on the other row.
            Host.Run("Undo");
            Assert.Equal(DBNull.Value, Row(id)["Name"]);
            Assert.Equal(DBNull.Value, Row(id)["Built"]);
            Assert.Equal(1L, Convert.ToInt64(Row(other)["Active"]));

            Host.Run("Redo");
            Assert.Equal("Brick", Row(id)["Name"]);
        }

        [Fact]
        public void DataSetImportCSVWritesCategoryCellsAsExportedAndUndoPutsThemBack()
        {
            Walls();
            string file = TempFile("walls.csv");
            Host.Run($"AF_DataSetExportCSV DataSet=Walls Browse {file} \"\"");
            string[] lines = File.ReadAllLines(file);
            // Red and Blue are imported with widths 1 and 2. Name is then run through
            // AF_AttributeCategorize and the set exported again, so the lines hold Name cells in
            // the form the export writes for that attribute.
            File.WriteAllLines(file, new[] { lines[0], lines[1].Split(';')[0] + ";Red;1;", lines[2].Split(';')[0] + ";Blue;2;" });
            Host.Run($"AF_DataSetImportCSV DataSet=Walls Browse {file} \"\"", "AF_AttributeCategorize DataSet=Walls Attribute=Name CreateNew=No \"\"",
                $"AF_DataSetExportCSV DataSet=Walls Browse {file} \"\"");
            lines = File.ReadAllLines(file);
            string[] a = lines[1].Split(';'), b = lines[2].Split(';');
            // The two rows' Name cells are swapped and the widths set to 5 and 6, so row a[0] must
            // then hold b's exported Name cell.
            File.WriteAllLines(file, new[] { lines[0], $"{a[0]};{b[1]};5;", $"{b[0]};{a[1]};6;" });
            object Cell(string column) => DataSet("Walls").GetDataTable().Rows.Cast<DataRow>().Single(r => r["ID"].ToString() == a[0])[column];

            Assert.Contains("successfully imported", Host.Run($"AF_DataSetImportCSV DataSet=Walls Browse {file} \"\""));
            Assert.Equal(b[1], Cell("Name"));
            Assert.Equal(5.0, Convert.ToDouble(Cell("Width")));
            Host.Run("Undo");
            Assert.Equal(a[1], Cell("Name"));
            // Width is compared as text with a[2], the exported cell from before the second
            // import.
            Assert.Equal(a[2], Cell("Width").ToString());
        }

        [Fact]
        public void CategoriesExportedAndImportedIntoANewDocumentComeBack()
        {
            Host.NewDocument();
            // Only Brick gets a property, Thickness, of a Double property type with value 0.24;
            // Concrete has none.
            Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_ElementAdd Category=Walls Brick", "AF_ElementAdd Category=Walls Concrete",
                "AF_PropertyTypeNew BaseType=Double Thickness", "AF_PropertyAdd Category=Walls Element=Brick PropertyType=Thickness Thickness",
                "AF_PropertyUpdateValue Category=Walls Element=Brick Property=Thickness 0.24");
            string file = TempFile("cats");

            // A name with another extension than .afc is refused by the kernel's check.
            Assert.Contains($"Specified file '{file}.txt' is not valid.", Host.Run($"AF_CategoriesExport Browse {file}.txt \"\""));
            // Given no extension, the name gets .afc appended.
            Assert.Contains($"Categories exported to file '{file}.afc'.", Host.Run($"AF_CategoriesExport Browse {file} \"\""));
            // A name that is no XML name is written too; Escape writes nothing
            string spaced = Path.Combine(Path.GetDirectoryName(file), "2024 cats");
            Assert.Contains($"Categories exported to file '{spaced}.afc'.", Host.Run($"AF_CategoriesExport Browse \"{spaced}\" \"\""));
            Host.Run($"AF_CategoriesExport Browse {file}-escaped Escape");
            Assert.False(File.Exists(file + "-escaped.afc"));
            // a typed path is taken as well
            Assert.Contains($"Categories exported to file '{file}-typed.afc'.", Host.Run($"AF_CategoriesExport {file}-typed.afc"));
            Assert.True(File.Exists(file + "-typed.afc"));

            Host.NewDocument();
            // The import goes into an empty document, so the elements, the property value and the
            // property type all come from the file.
            string output = Host.Run("IxlaRia", $"AF_CategoriesImport {file}.afc");

            Assert.Contains($"Categories successfully imported from file '{file}.afc'.", output);
            AFCategory walls = IxlaRia.IxlaRiaDoc.GetCategory("Walls");
            Assert.Equal(new[] { "Brick", "Concrete" }, walls.Elements.Values.Select(e => e.Name).OrderBy(n => n));
            Assert.True(walls.TryGetElement("Brick", out AFElement brick));
            AFProperty thickness = brick.GetProperty("Thickness");
            Assert.Equal(AFPropertyBaseType.Double, thickness.PropertyType.BaseType);
            Assert.Equal(0.24, Convert.ToDouble(thickness.Value));
            // The property type is registered in the document as well, not only on the property.
            Assert.Equal(AFPropertyBaseType.Double, IxlaRia.IxlaRiaDoc.GetPropertyType("Thickness").BaseType);
        }

        [Fact]
        public void CategoriesImportIntoAnExistingCategoryUsesTheSameNamedTypeAndUndoRemovesWhatItAdded()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_ElementAdd Category=Walls Concrete",
                "AF_PropertyTypeNew BaseType=Double Thickness", "AF_PropertyTypeNew BaseType=Integer Layers",
                "AF_PropertyAdd Category=Walls Element=Concrete PropertyType=Thickness Thickness",
                "AF_PropertyAdd Category=Walls Element=Concrete PropertyType=Layers Layers");
            string file = TempFile("cats");
            Host.Run($"AF_CategoriesExport Browse {file} \"\"");

            // Thickness is here under another id than in the file.
            Host.NewDocument();
            // The new document has Walls with Brick and its own Thickness type, but no Layers
            // type.
            Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_ElementAdd Category=Walls Brick", "AF_PropertyTypeNew BaseType=Double Thickness");
            string output = Host.Run($"AF_CategoriesImport {file}.afc");

            Assert.Contains($"Categories successfully imported from file '{file}.afc'.", output);
            AFCategory walls = IxlaRia.IxlaRiaDoc.GetCategory("Walls");
            Assert.True(walls.TryGetElement("Concrete", out AFElement concrete));
            // Assert.Same checks that the imported property uses this document's Thickness object,
            // matched by name, rather than a new type.
            Assert.Same(IxlaRia.IxlaRiaDoc.GetPropertyType("Thickness"), concrete.GetProperty("Thickness").PropertyType);

            // Undo removes Concrete and the Layers type the import added, while the Thickness type
            // created before the import stays.
            Host.Run("Undo");
            Assert.Equal(new List<string> { "Brick" }, walls.GetElementNames());
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Layers"));
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsPropertyType("Thickness"));
        }

        [Fact]
        public void SchemaExportedAndImportedIntoANewDocumentGivesTheSetsWithoutRows()
        {
            Walls();
            string file = TempFile("schema.af");
            Assert.Contains($"IxlaRia Schema successfully exported to '{file}'.", Host.Run($"AF_ExportSchema Browse {file} \"\""));
            // A name that is no XML name is written too
            string spaced = Path.Combine(Path.GetDirectoryName(file), "1 schema.af");
            Assert.Contains($"IxlaRia Schema successfully exported to '{spaced}'.", Host.Run($"AF_ExportSchema Browse \"{spaced}\" \"\""));
            // A comment among the sections is passed over
            string text = File.ReadAllText(file);
            // The insertion point is just after the first '>' that follows the declaration's '?>'.
            // That is the end of the root element's opening tag, so the comment lands before the
            // first section.
            int sections = text.IndexOf('>', text.IndexOf("?>") + 2) + 1;
            File.WriteAllText(file, text.Insert(sections, "<!-- note -->"));

            Host.NewDocument();
            string output = Host.Run("IxlaRia", $"AF_ImportSchema {file}");

            Assert.Contains($"IxlaRia Schema '{file}' successfully imported.", output);
            AFDataSet walls = DataSet("Walls");
            Assert.Equal(AFAttributeType.String, walls.GetAttribute("Name").AttributeType);
            Assert.Equal(AFAttributeType.Double, walls.GetAttribute("Width").AttributeType);
            // The schema carries attribute definitions only, so the imported set has no rows.
            Assert.Equal(0, walls.GetDataTable().Rows.Count);
        }

        [Fact]
        public void UndoOfImportSchemaRemovesASetWithASequentialAttributeAndTheElementsAdded()
        {
            Walls();
            // Nr is a sequential Integer attribute and Floors gets element Tile, so the exported
            // schema holds both.
            Host.Run("AF_AttributeAdd DataSet=Walls Type=Integer IsSequential=Yes Nr", "AF_CategoryNew Floors", "AF_ElementAdd Category=Floors Tile");
            string file = TempFile("schema.af");
            Host.Run($"AF_ExportSchema Browse {file} \"\"");

            Host.NewDocument();
            // The target already has an empty Floors category, and the import adds Tile to it.
            Host.Run("IxlaRia", "AF_CategoryNew Floors", $"AF_ImportSchema {file}");
            Assert.Single(IxlaRia.IxlaRiaDoc.GetCategory("Floors").Elements);
            // Undo must remove the Walls set and the Tile element again without a failure message.
            string output = Host.Run("Undo");

            Assert.DoesNotContain("Failed", output);
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsDataSet("Walls"));
            Assert.Empty(IxlaRia.IxlaRiaDoc.GetCategory("Floors").Elements);
        }

        [Fact]
        public void ExportSQLiteWritesTheDataSetTables()
        {
            Walls();
            Host.Run("AF_DataSetNew Doors");
            string file = TempFile("db");
            // The .sqlite3 extension is appended to the browsed name.
            Assert.Contains($"Embedded SQLite database successfully exported to '{file}.sqlite3'.", Host.Run($"AF_ExportSQLite Browse {file} \"\""));

            using (var connection = new SQLiteConnection($"Data Source={file}.sqlite3"))
            {
                connection.Open();
                var tables = new List<string>();
                // sqlite_master lists one table per data set, named after it, and Doors is there
                // although it is empty.
                using (var reader = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type='table' ORDER BY name", connection).ExecuteReader())
                    while (reader.Read()) tables.Add(reader.GetString(0));
                Assert.Equal(new[] { "Doors", "Walls" }, tables);

                var ids = new List<string>();
                // The Walls table has columns ID, Name and Width; its ids are compared, sorted,
                // with the set's rows.
                using (var reader = new SQLiteCommand("SELECT ID, Name, Width FROM [Walls]", connection).ExecuteReader())
                    while (reader.Read()) ids.Add(reader.GetString(0));
                Assert.Equal(DataSet("Walls").GetDataTable().Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).OrderBy(i => i), ids.OrderBy(i => i));
            }
        }

        [Fact]
        public void ExportSQLiteWritesTheFileBrowsedLast()
        {
            Walls();
            string first = TempFile("first"), last = TempFile("last");
            // Two Browse answers are given; only the last is written, and the first file must not
            // exist.
            string output = Host.Run($"AF_ExportSQLite Browse {first} Browse {last} \"\"");

            Assert.Contains($"exported to '{last}.sqlite3'.", output);
            Assert.True(File.Exists(last + ".sqlite3"));
            Assert.False(File.Exists(first + ".sqlite3"));

            // A typed path is the one written
            Assert.Contains($"exported to '{first}.sqlite3'.", Host.Run($"AF_ExportSQLite {first}.sqlite3"));
            Assert.True(File.Exists(first + ".sqlite3"));
        }

        [Fact]
        public void UndoRightAfterAnExportUndoesTheCommandBeforeIt()
        {
            Walls();
            // Both exports run after the point is added, and the Undo that follows must take back
            // the point.
            Host.Run("Point 9,9,9", $"AF_ExportSchema Browse {TempFile("schema.af")} \"\"", $"AF_DataSetExportCSV DataSet=Walls Browse {TempFile("walls.csv")} \"\"", "Undo");

            // The point goes; the attributes added before it stay.
            Assert.Contains("2 object(s)", Host.Run("What"));
            Assert.True(DataSet("Walls").ContainsAttribute("Width"));
            Assert.True(DataSet("Walls").ContainsAttribute("Name"));
        }
    }
}
