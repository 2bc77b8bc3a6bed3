/*
 * Drives the attribute commands through the host's command line against a data set "Walls" holding
 * a box, a line and a point, then reads the results back from that set's DataTable.
 * NewDataSetWithShapes builds that fixture in a new document and resets the static selections kept
 * on RCAbstract, since they survive from one test to the next. Value reads one cell by object ID,
 * and UpdateValues writes values the way the grid does, by setting static fields before calling a
 * hidden command. The tests cover adding, renaming, moving, removing, updating and categorizing
 * attributes, colouring objects by category, and undoing those changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.RhinoCommands;
using Xunit;

namespace IxlaRia.Tests
{
    public class AttributeTests
    {
        /// <summary>Makes a 2x3x4 box, a 3-4-5 line and a point at 1,2,3, adds them to a new data
        /// set "Walls" and returns their ids in that order.</summary>
        private static Guid[] NewDataSetWithShapes()
        {
            // A fresh document is needed because the returned ids are read from this run's output
            // alone.
            Host.NewDocument();
            // As in a new session: no data set or attribute has been chosen yet.
            RCAbstract.SelectedDataSetName = null;
            RCAbstract.SelectedAttributeName = null;
            // The empty string argument ends AF_DataSetAddTo's prompt with its default, and the
            // command prints one "Added" line per object.
            string output = Host.Run("IxlaRia", "Box 0,0,0 2,3,4", "Line 0,0,0 3,4,0", "Point 1,2,3", "AF_DataSetNew Walls", "SelAll", "AF_DataSetAddTo \"\"");
            Assert.Contains("DataSet 'Walls' added to IxlaRia.", output);
            // The pattern takes the 36-character id after "Added" and one word, keeping the output
            // order of box, line and point.
            return Regex.Matches(output, @"Added \w+ ([0-9a-f-]{36})").Cast<Match>().Select(m => Guid.Parse(m.Groups[1].Value)).ToArray();
        }

        private static object Value(string dataSet, Guid id, string attribute)
        {
            DataTable table = IxlaRia.IxlaRiaDoc.GetDataSet(dataSet).GetDataTable();
            // The filter matches the ID column, Single requires exactly one row, and an empty cell
            // comes back as DBNull.Value.
            return table.Select("ID = '" + id + "'").Single()[attribute];
        }

        /// <summary>Sets the statics as the grid's cell view model does and runs the hidden
        /// command through RunScript.</summary>
        private static void UpdateValues(string dataSet, string attribute, Dictionary<Guid, object> values)
        {
            // The command reads its data set, attribute and values from these statics, so they
            // must all be set before the call below.
            RCAbstract.SelectedDataSetName = dataSet;
            RCAbstract.SelectedAttributeName = attribute;
            RCAttributeUpdateValues.IsUIUpdate = true;
            RCAttributeUpdateValues.NewValues = values;
            RCCalling.AttributeUpdateValues();
        }

        [Fact]
        public void AttributeAddMakesEachTypeAndComputesGeometry()
        {
            Guid[] ids = NewDataSetWithShapes();

            // The commands run in order, and a failing one prints its error without stopping the
            // rest.
            string output = Host.Run(
                "AF_AttributeAdd Type=String Name",
                "AF_AttributeAdd Type=ObjectProperty Len",
                "AF_AttributeAdd Type=Boolean Default=True Ok",
                "AF_AttributeAdd Type=ObjectProperty GeometricType=Volume Vol",
                "AF_AttributeAdd Type=ObjectProperty GeometricType=Area Ar",
                "AF_AttributeAdd Type=ObjectProperty GeometricType=NORMX GeometricType=ZValue Z",
                "AF_AttributeAdd Type=Integer IsSequential=Yes Nr",
                "AF_AttributeAdd Type=DateTime Built",
                "AF_AttributeAdd Type=String name");

            Assert.Contains("Attribute 'Vol' added to IxlaRia DataSet 'Walls'.", output);
            // NORMX is rejected, but the later ZValue option still gives Z a valid type.
            Assert.Contains("Invalid value for GeometricType: NORMX", output);
            // "name" clashes with the existing "Name", so attribute names are compared without
            // regard to case.
            Assert.Contains("DataSet 'Walls' already contains an Attribute with name 'name'", output);
            var dataSet = IxlaRia.IxlaRiaDoc.GetDataSet("Walls");
            // Of the nine commands, the clashing "name" made no attribute, leaving eight.
            Assert.Equal(new[] { "Ar", "Built", "Len", "Name", "Nr", "Ok", "Vol", "Z" }, dataSet.GetAttributeNames().OrderBy(n => n));
            Assert.True(dataSet.HasSequentialAttribute);
            // The 2x3x4 box has volume 24 and area 2*(6+8+12) = 52, the 3-4-5 line has length 5,
            // and the point has Z 3.
            Assert.Equal(24.0, Convert.ToDouble(Value("Walls", ids[0], "Vol")), 6);
            Assert.Equal(52.0, Convert.ToDouble(Value("Walls", ids[0], "Ar")), 6);
            Assert.Equal(5.0, Convert.ToDouble(Value("Walls", ids[1], "Len")), 6);
            Assert.Equal(3.0, Convert.ToDouble(Value("Walls", ids[2], "Z")), 6);
            // The sequential attribute numbers the three objects 1, 2 and 3 in the order they were
            // added, stored as long.
            Assert.Equal(new object[] { 1L, 2L, 3L }, ids.Select(id => Value("Walls", id, "Nr")));
            Guid added = Guid.Parse(Regex.Match(Host.Run("Point 7,7,7", "SelLast", "AF_DataSetAddTo \"\""), @"Added Point ([0-9a-f-]{36})").Groups[1].Value);
            // An object added later gets the next number, 4.
            Assert.Equal(4L, Value("Walls", added, "Nr"));
            // rows are still found by their ID once the sequential column is there
            Assert.Contains("Populate UserStrings for DataSet 'Walls' turned 'On'.", Host.Run("AF_DataSetPopulateUserStrings DataSet=Walls PopulateUserStrings=Yes \"\""));
        }

        [Fact]
        public void AttributeRenameRenamesAndRefusesATakenName()
        {
            // This fixture's ids are not needed, since only attribute names are checked.
            NewDataSetWithShapes();

            string output = Host.Run("AF_AttributeAdd Type=String Name", "AF_AttributeAdd Type=String Kind",
                "AF_AttributeRename Attribute=Name Label", "AF_AttributeRename Attribute=Label kind");

            Assert.Contains("Attribute 'Name' renamed to 'Label' in IxlaRia DataSet 'Walls'.", output);
            // "kind" clashes with "Kind" regardless of case, so the attribute keeps the name
            // Label.
            Assert.Contains("DataSet 'Walls' already contains an Attribute with name 'kind'", output);
            Assert.Equal(new[] { "Kind", "Label" }, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttributeNames().OrderBy(n => n));
        }

        [Fact]
        public void AttributeMoveMovesToTheOtherDataSetAndUndoMovesBack()
        {
            Guid[] ids = NewDataSetWithShapes();
            // Doors holds only the box, and Walls gets the two attributes.
            Host.Run("AF_DataSetNew Doors", "SelNone", "SelId " + ids[0], "AF_DataSetAddTo DataSet=Doors \"\"",
                "AF_AttributeAdd DataSet=Walls Type=String Name", "AF_AttributeAdd DataSet=Walls Type=Boolean Default=True Flag");

            string output = Host.Run("AF_AttributeMove FromDataSet=Walls Attribute=Flag ToDataSet=Walls \"\"",
                "AF_AttributeMove FromDataSet=Walls Attribute=Flag ToDataSet=Doors \"\"");

            // Moving to the same data set is refused with a message and changes nothing.
            Assert.Contains("Nothing got moved - same IxlaRia DataSet", output);
            Assert.Contains("Attribute 'Flag' moved from IxlaRia DataSet 'Walls' to 'Doors'.", output);
            Assert.Equal(new[] { "Name" }, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttributeNames());
            Assert.Equal(new[] { "Flag" }, IxlaRia.IxlaRiaDoc.GetDataSet("Doors").GetAttributeNames());
            // The box's Flag value arrives in Doors as 1L, the stored form of the default True.
            Assert.Equal(1L, Value("Doors", ids[0], "Flag"));
            Host.Run("Undo");
            // Undo puts Flag back at the end of Walls' attributes, with the value 1L for all three
            // objects.
            Assert.Equal(new[] { "Name", "Flag" }, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttributeNames());
            Assert.Equal(new object[] { 1L, 1L, 1L }, ids.Select(id => Value("Walls", id, "Flag")));
            Assert.Empty(IxlaRia.IxlaRiaDoc.GetDataSet("Doors").GetAttributeNames());
        }

        [Fact]
        public void AttributeRemoveDropsTheColumnAndUndoRestoresItsValues()
        {
            Guid[] ids = NewDataSetWithShapes();
            Host.Run("AF_AttributeAdd Type=ObjectProperty GeometricType=XValue X", "AF_AttributeAdd Type=Integer IsSequential=Yes Seq",
                "AF_AttributeAdd Type=DateTime Day", "AF_AttributeAdd Type=String Name");
            // The line's sequence number is kept so the undo can be checked against it.
            object seq = Value("Walls", ids[1], "Seq");
            // Only the box gets a date, so the line's Day cell stays empty.
            UpdateValues("Walls", "Day", new Dictionary<Guid, object> { { ids[0], new DateTime(2024, 5, 1) } });

            string output = Host.Run("AF_AttributeRemove Attribute=X \"\"", "AF_AttributeRemove Attribute=Seq \"\"", "AF_AttributeRemove Attribute=Day \"\"");

            Assert.Contains("Attribute 'X' removed from IxlaRia DataSet 'Walls'", output);
            Assert.Contains("Attribute 'Seq' removed from IxlaRia DataSet 'Walls'", output);
            var dataSet = IxlaRia.IxlaRiaDoc.GetDataSet("Walls");
            Assert.Equal(new[] { "Name" }, dataSet.GetAttributeNames());
            // After the removals only the ID and Name columns remain, and ID is still the table's
            // primary key.
            Assert.Equal(new[] { "ID", "Name" }, dataSet.GetDataTable().Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("ID", dataSet.GetDataTable().PrimaryKey.Single().ColumnName);
            // Each Undo brings back one removed attribute, and none of them may fail.
            Assert.DoesNotContain("Failed", Host.Run("Undo", "Undo", "Undo"));
            Assert.Equal(new DateTime(2024, 5, 1), Convert.ToDateTime(Value("Walls", ids[0], "Day")));
            // The line never had a date, so its cell is DBNull after the undo as well.
            Assert.Equal(DBNull.Value, Value("Walls", ids[1], "Day"));
            Assert.Equal(seq, Value("Walls", ids[1], "Seq"));
            Assert.True(dataSet.HasSequentialAttribute);
            // The restored X value is recomputed from the point at 1,2,3.
            Assert.Equal(1.0, Convert.ToDouble(Value("Walls", ids[2], "X")), 6);
        }

        [Fact]
        public void AttributeCommandsTakeTheChosenAttributeOverOneItsNameBegins()
        {
            NewDataSetWithShapes();
            Host.Run("AF_AttributeAdd Type=String Name2", "AF_AttributeAdd Type=String Name", "AF_AttributeAdd Type=Integer Label");

            RCAbstract.SelectedAttributeName = "Name";
            // With "Name" chosen, the rename changes Name and not Name2, even though Name2 begins
            // with the same letters, and Title keeps its place in the order.
            Host.Run("AF_AttributeRename Title");
            Assert.Equal(new[] { "Name2", "Title", "Label" }, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttributeNames());

            Host.Run("AF_AttributeRemove Label");
            Assert.Equal(new[] { "Name2", "Title" }, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttributeNames());

            RCAbstract.SelectedAttributeName = "Title";
            // Title is chosen but Doors has no attributes, so categorize and move run on an empty
            // set and must neither fail nor throw.
            string output = Host.Run("AF_DataSetNew Doors", "AF_AttributeCategorize DataSet=Doors CreateNew=No \"\"", "AF_AttributeMove FromDataSet=Doors \"\"");
            Assert.DoesNotContain("failed", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AttributeUpdateValuesWritesValuesAndMovesAPoint()
        {
            Guid[] ids = NewDataSetWithShapes();
            Host.Run("AF_AttributeAdd Type=String Name", "AF_AttributeAdd Type=ObjectProperty GeometricType=YValue Y", "AF_AttributeAdd Type=DateTime Day", "AF_AttributeAdd Type=Boolean Done");

            UpdateValues("Walls", "Name", new Dictionary<Guid, object> { { ids[0], "Oak" }, { ids[1], "Pine" } });
            Assert.Equal("Oak", Value("Walls", ids[0], "Name"));
            Host.Run("Undo");
            // Undo of a value update leaves the cell empty, as it was before.
            Assert.Equal(DBNull.Value, Value("Walls", ids[0], "Name"));
            // a cleared date is stored as NULL
            UpdateValues("Walls", "Day", new Dictionary<Guid, object> { { ids[0], new DateTime(2024, 5, 1) } });
            // A null value clears the date, and the cell then reads DBNull.
            UpdateValues("Walls", "Day", new Dictionary<Guid, object> { { ids[0], null } });
            Assert.Equal(DBNull.Value, Value("Walls", ids[0], "Day"));
            UpdateValues("Walls", "Done", new Dictionary<Guid, object> { { ids[0], true } });
            // Undo of a Boolean update must succeed and leave the cell empty.
            Assert.DoesNotContain("Failed", Host.Run("Undo"));
            Assert.Equal(DBNull.Value, Value("Walls", ids[0], "Done"));

            Rhino.DocObjects.Tables.ObjectTable objects = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects;
            // The object is kept so the undo below can be checked to bring back the same instance.
            Rhino.DocObjects.RhinoObject original = objects.FindId(ids[2]);
            // Writing a Y value for the point moves it, from 1,2,3 to 1,7,3.
            UpdateValues("Walls", "Y", new Dictionary<Guid, object> { { ids[2], 7.0 } });

            Assert.Equal(7.0, Convert.ToDouble(Value("Walls", ids[2], "Y")), 6);
            Assert.Equal(new Rhino.Geometry.Point3d(1, 7, 3), ((Rhino.Geometry.Point)objects.FindId(ids[2]).Geometry).Location);

            // The host moves the point back and forth from its own undo record; the value follows.
            Host.Run("Undo");
            // After Undo the table finds the original object again, What lists its id once, and Y
            // reads 2 again.
            Assert.Same(original, objects.FindId(ids[2]));
            Assert.Equal(1, Host.Count(Host.Run("What"), ids[2].ToString()));
            Assert.Equal(2.0, Convert.ToDouble(Value("Walls", ids[2], "Y")), 6);
            Host.Run("Redo");
            // After Redo the id is listed once again, the point is at 1,7,3, and Y reads 7.
            Assert.Equal(1, Host.Count(Host.Run("What"), ids[2].ToString()));
            Assert.Equal(new Rhino.Geometry.Point3d(1, 7, 3), ((Rhino.Geometry.Point)objects.FindId(ids[2]).Geometry).Location);
            Assert.Equal(7.0, Convert.ToDouble(Value("Walls", ids[2], "Y")), 6);

            // With user strings on, an object deleted while events were off keeps its row and
            // takes its value, and the others still get theirs.
            Host.Run("AF_DataSetPopulateUserStrings DataSet=Walls PopulateUserStrings=Yes \"\"");
            API.IxlaRiaAPI.IxlaRiaEventsDisable();
            Host.Run("SelNone", "SelId " + ids[1], "Delete");
            API.IxlaRiaAPI.IxlaRiaEventsEnable();
            UpdateValues("Walls", "Name", new Dictionary<Guid, object> { { ids[0], "Elm" }, { ids[1], "Ash" } });
            Assert.Equal("Elm", Value("Walls", ids[0], "Name"));
            Assert.Equal("Ash", Value("Walls", ids[1], "Name"));
        }

        [Fact]
        public void AttributeCategorizeMakesOneElementPerValue()
        {
            Guid[] ids = NewDataSetWithShapes();
            Host.Run("AF_AttributeAdd Type=String Material", "AF_AttributeAdd Type=Double Width");
            UpdateValues("Walls", "Material", new Dictionary<Guid, object> { { ids[0], "Oak" }, { ids[1], "Pine" }, { ids[2], "Oak" } });

            string output = Host.Run("AF_AttributeCategorize Attribute=Material CreateNew=No \"\"");

            Assert.Contains("Attribute 'Material' in DataSet 'Walls' categorized.", output);
            var category = IxlaRia.IxlaRiaDoc.GetCategory("Material");
            Assert.Equal(new[] { "Oak", "Pine" }, category.Elements.Values.Select(e => e.Name).OrderBy(n => n));
            var attribute = IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttribute("Material");
            Assert.Equal(AFAttributeType.Category, attribute.AttributeType);
            Assert.EndsWith("_Oak", (string)Value("Walls", ids[2], "Material"));

            // The kernel command is called directly, without the command line, to categorize a
            // Double attribute.
            var kernelArgs = new AFCommandArguments
            {
                EventType = AFCommandTypes.CategoryCategorizeAttribute,
                DataSetName = "Walls",
                AttributeName = "Width",
                String1 = "Width_cat",
            };
            var refusal = Assert.Throws<AFException>(() => IxlaRia.IxlaRiaDoc.ExecuteCommand(kernelArgs));
            // Only suitable attributes can be categorized, so the Double attribute is refused with
            // a wrong-type message.
            Assert.Contains("IxlaRia Attributes 'Width' of wrong type.", refusal.Message);
        }

        [Fact]
        public void AttributeCategorizeUndoKeepsTheCategoryThatWasThere()
        {
            Guid[] ids = NewDataSetWithShapes();
            // "Material" already exists with Oak, so categorizing adds only Pine to the existing
            // category.
            Host.Run("AF_CategoryNew Material", "AF_ElementAdd Category=Material Oak", "AF_AttributeAdd Type=String Material");
            UpdateValues("Walls", "Material", new Dictionary<Guid, object> { { ids[0], "Oak" }, { ids[1], "Pine" } });
            Host.Run("AF_AttributeCategorize Attribute=Material \"\"");
            var category = IxlaRia.IxlaRiaDoc.GetCategory("Material");
            Assert.Equal(new[] { "Oak", "Pine" }, category.Elements.Values.Select(e => e.Name).OrderBy(n => n));

            string output = Host.Run("Undo");

            Assert.DoesNotContain("Exception", output);
            Assert.Equal(new[] { "Material" }, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttributeNames());
            // Undo keeps the attribute and the same category object, removing only the element
            // that the categorize added.
            Assert.Same(category, IxlaRia.IxlaRiaDoc.GetCategory("Material"));
            Assert.Equal(new[] { "Oak" }, category.Elements.Values.Select(e => e.Name));
        }

        [Fact]
        public void CategoryColourByColoursObjectsFromElementsAndBackFromTheLayer()
        {
            Guid[] ids = NewDataSetWithShapes();
            Host.Run("AF_AttributeAdd Type=String Material");
            UpdateValues("Walls", "Material", new Dictionary<Guid, object> { { ids[0], "Oak" }, { ids[1], "Pine" } });
            Host.Run("AF_AttributeCategorize Attribute=Material CreateNew=No \"\"");
            var oak = IxlaRia.IxlaRiaDoc.GetCategory("Material").Elements.Values.Single(e => e.Name == "Oak");
            Rhino.RhinoDoc doc = IxlaRia.IxlaRiaDoc.RhinoDocument;

            // CategoryColourBy reads the data set, the attribute and the on or off state from
            // these statics.
            RCAbstract.SelectedDataSetName = "Walls";
            RCAbstract.SelectedAttributeName = "Material";
            RCAbstract.Status = true;
            RCCalling.CategoryColourBy();

            var box = doc.Objects.FindId(ids[0]).Attributes;
            // With Status true, the box takes its element's colour as an object colour.
            Assert.Equal(oak.Colour.ToDrawingColor().ToArgb(), box.ObjectColor.ToArgb());
            Assert.Equal(Rhino.DocObjects.ObjectColorSource.ColorFromObject, box.ColorSource);
            Assert.True(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetAttribute("Material").ColourObjects);

            RCAbstract.Status = false;
            RCCalling.CategoryColourBy();

            box = doc.Objects.FindId(ids[0]).Attributes;
            // With Status false, the box's colour comes from its layer again, and its object
            // colour matches the layer colour.
            Assert.Equal(doc.Layers[box.LayerIndex].Color.ToArgb(), box.ObjectColor.ToArgb());
            Assert.Equal(Rhino.DocObjects.ObjectColorSource.ColorFromLayer, box.ColorSource);
        }
    }
}
