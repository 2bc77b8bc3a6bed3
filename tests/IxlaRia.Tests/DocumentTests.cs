/*
 * Tests the IxlaRia document layer end to end through host commands: saving and reopening,
 * importing another file, undo and redo, and how the plug-in follows copies, deletes, layer
 * changes and selection. Each test starts from a new document, drives the host with command
 * strings through Host.Run, then checks the returned output text or the state read through
 * IxlaRia.IxlaRiaDoc. BuildWalls and ImportWallsInto build the shared fixtures. Some tests hand
 * values to commands through static members of RCAbstract, RCAttributeUpdateValues and
 * RCHiddenSelect, so those assignments must come before the command that uses them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using IxlaRia.RhinoCommands;
using Xunit;

namespace IxlaRia.Tests
{
    public class DocumentTests
    {
        /// <summary>A data set "Walls" with two boxes, an attribute "Height" with a value, a
        /// category and a property type; returns the ids of the two boxes.</summary>
        private static Guid[] BuildWalls()
        {
            // Starting a new document first keeps sets and objects from an earlier test out of
            // this fixture.
            Host.NewDocument();
            // SelAll has both boxes selected when AF_DataSetAddTo runs, so both join Walls. Walls
            // gets a String attribute Height and an Integer attribute Count, plus category Cat1
            // and property type Ptype1. SelNone clears the selection so later commands in the
            // caller start with nothing selected.
            Host.Run("IxlaRia", "AF_DataSetNew Walls", "Box 0,0,0 1,1,1", "Box 2,2,0 3,3,1", "SelAll", "AF_DataSetAddTo \"\"",
                "AF_AttributeAdd Type=String Height", "AF_AttributeAdd Type=Integer Count", "AF_CategoryNew Cat1", "AF_PropertyTypeNew Ptype1", "SelNone");
            // The ids come back in the order ListRhinoIds gives them; ids[0] gets the Height value
            // and ids[1] the Count value below, and the callers rely on that pairing.
            Guid[] ids = IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds().ToArray();
            // The target set, the attribute and the new values are assigned to these static
            // members before each AF_AttributeUpdateValues run, which is given no typed arguments
            // here.
            RCAbstract.SelectedDataSetName = "Walls";
            RCAbstract.SelectedAttributeName = "Height";
            RCAttributeUpdateValues.NewValues = new Dictionary<Guid, object> { { ids[0], "tall" } };
            Host.Run("AF_AttributeUpdateValues");
            RCAbstract.SelectedAttributeName = "Count";
            // Count gets a long, 123456789L, so the save and open round trip has a large integer
            // value to carry.
            RCAttributeUpdateValues.NewValues = new Dictionary<Guid, object> { { ids[1], 123456789L } };
            Host.Run("AF_AttributeUpdateValues");
            // Setting the CSV delimiter gives Dump a preference to record, which a reopened file
            // must restore after SetDefaultPreferences resets them.
            IxlaRia.IxlaRiaDoc.SetPreferenceValue(Kernel.Types.Preferences.AFPreferenceKey.CSVDelimiter, ";");
            return ids;
        }

        /// <summary>
        /// Renders the document as one string: each data set with its attribute names and every
        /// row's values joined by '|', then the active category and property type names, then the
        /// CSV delimiter. Two document states can then be compared with a single string equality.
        /// </summary>
        private static string Dump()
        {
            var doc = IxlaRia.IxlaRiaDoc;
            var text = new System.Text.StringBuilder();
            foreach (var ds in doc.ListDataSets())
            {
                text.AppendLine("set " + ds.Name + " attrs=" + string.Join(",", ds.GetAttributeNames()));
                foreach (DataRow row in ds.GetDataTable().Rows)
                    text.AppendLine("  row " + string.Join("|", row.ItemArray));
            }
            text.AppendLine("cats " + string.Join(",", doc.ListActiveCategoryNames()));
            text.AppendLine("ptypes " + string.Join(",", doc.ListActivePropertyTypeNames()));
            // The bool result is ignored; whatever ends up in delimiter is written on the line.
            doc.TryGetPreferenceValue(Kernel.Types.Preferences.AFPreferenceKey.CSVDelimiter, out object delimiter);
            text.AppendLine("delimiter " + delimiter);
            return text.ToString();
        }

        /// <summary>
        /// A new Guid in each name keeps repeated or parallel tests from sharing a file in the temp
        /// folder.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), "doc-" + Guid.NewGuid() + ".3dm");

        [Fact]
        public void SaveAndOpenBringBackDataSetsRowsCategoriesPropertyTypesAndPreferences()
        {
            BuildWalls();
            // The dump is taken before saving, so the reopened document must match it line for
            // line, rows and preference included.
            string before = Dump();
            string path = TempFile();
            Host.Run("Save " + path);
            Host.NewDocument();
            IxlaRia.IxlaRiaDoc.SetDefaultPreferences(); // as in a fresh host session
            // This proves the new document starts without Walls; otherwise the final equality
            // could pass even if Open restored nothing.
            Assert.DoesNotContain("Walls", Dump());

            string output = Host.Run("Open " + path);
            // The assertions below read only the opened document, so the file can be removed
            // first.
            File.Delete(path);

            Assert.Contains("Opened", output);
            Assert.Equal(before, Dump()); // the long value 123456789 too
        }

        [Fact]
        public void AfterOpenACategoryKeepsItsDataSetsAndTheDocumentsPropertyTypes()
        {
            // Element Brick gets a property whose type is Thickness, and data set Plan gets a
            // Category attribute pointing at Walls; both links must survive the save and the open.
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_CategoryNew Walls", "AF_ElementAdd Category=Walls Brick", "AF_PropertyTypeNew BaseType=Double Thickness",
                "AF_PropertyAdd Category=Walls Element=Brick PropertyType=Thickness Thickness", "AF_DataSetNew Plan",
                "AF_AttributeAdd DataSet=Plan Type=Category Category=Walls Material");
            string path = TempFile();
            Host.Run("Save " + path);
            Host.NewDocument();
            Host.Run("Open " + path);
            File.Delete(path);

            // The rename checks that, after Open, the property still refers to the document's
            // property type. The delete attempt checks that the category still knows Plan uses it.
            string output = Host.Run("AF_PropertyTypeRename PropertyType=Thickness Width", "AF_CategoryDelete Category=Walls \"\"");

            Assert.True(IxlaRia.IxlaRiaDoc.GetCategory("Walls").TryGetElement("Brick", out var brick));
            // The property keeps its name Thickness while its type's name now reads Width, so the
            // property holds the renamed type itself.
            Assert.Equal("Width", brick.GetProperty("Thickness").PropertyType.Name);
            Assert.Contains("Category 'Walls' is in use and can not be deleted.", output);
        }

        [Fact]
        public void ImportAddsTheFilesDataSetToTheOpenDocument()
        {
            BuildWalls();
            string path = TempFile();
            Host.Run("Save " + path);
            Host.NewDocument();

            // Other exists before the import, so both sets must be present afterwards. They are
            // compared in sorted order because the assertion does not rely on ListDataSets order.
            Host.Run("IxlaRia", "AF_DataSetNew Other", "Import " + path);
            File.Delete(path);

            Assert.Equal(new[] { "Other", "Walls" }, IxlaRia.IxlaRiaDoc.ListDataSets().Select(d => d.Name).OrderBy(n => n));
            Assert.Equal(2, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds().Count);
        }

        [Fact]
        public void UndoAndRedoStepADataSetCommandBackAndForth()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_DataSetNew Undone");

            // The set is checked between Undo and Redo, so each step is verified in its own state.
            string undo = Host.Run("Undo");
            bool goneAfterUndo = !IxlaRia.IxlaRiaDoc.ContainsDataSet("Undone");
            string redo = Host.Run("Redo");

            Assert.Contains("Undo AF_DataSetNew", undo);
            Assert.True(goneAfterUndo);
            Assert.Contains("Redo AF_DataSetNew", redo);
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsDataSet("Undone"));
        }

        [Fact]
        public void AfterARefusedCommandDeletesAreStillFollowed()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "Box 0,0,0 1,1,1", "Box 0,0,0 2,2,2", "AF_DataSetNew Walls", "SelAll", "AF_DataSetAddTo \"\"");

            // The second AF_DataSetNew Walls is refused. The Delete that follows in the same run
            // checks that deletes are still followed afterwards, leaving one of the two boxes in
            // Walls.
            string refused = Host.Run("AF_DataSetNew Walls", "SelNone", "SelLast", "Delete");

            Assert.Contains("already exists", refused);
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds());

            // An Undo that fails: renaming back is refused while another set holds the old name
            Host.Run("Box 0,0,0 3,3,3", "SelAll", "AF_DataSetAddTo \"\"", "AF_DataSetRename DataSet=Walls Rooms");
            // A set named Walls is committed through the API under a temporary plug-in
            // registration, so the old name is taken when Undo tries to rename Rooms back.
            Guid client = API.IxlaRiaAPI.PluginRegister("Undo");
            API.APISchema schema = API.IxlaRiaAPI.SchemaNew(client);
            schema.DataSetAdd(API.IxlaRiaAPI.DataSetNew(client, "Walls"));
            schema.Commit(false);
            API.IxlaRiaAPI.PluginUnRegister(client);

            // Undo fails with 'already exists'. Rooms held the remaining box and the new one, and
            // the Delete must still drop the last object from Rooms, leaving one member.
            string failed = Host.Run("Undo", "SelNone", "SelLast", "Delete");

            Assert.Contains("already exists", failed);
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Rooms").ListRhinoIds());
        }

        [Fact]
        public void AfterTheHostUndoesItsOwnStepTheNextCommandIsItsOwnUndoStep()
        {
            Host.NewDocument();
            // The host's own Undo takes back the Box, which sits between two plug-in commands. The
            // test then checks that a later Undo removes only D and keeps A.
            Host.Run("IxlaRia", "AF_DataSetNew A", "Box 0,0,0 1,1,1", "Undo", "AF_DataSetNew D");

            string output = Host.Run("Undo");

            Assert.DoesNotContain("Nothing to undo", output);
            Assert.Equal(new[] { "A" }, IxlaRia.IxlaRiaDoc.ListActiveDataSetNames());
        }

        [Fact]
        public void SaveAfterARenameKeepsTheValues()
        {
            BuildWalls();
            string path = TempFile();
            // The rename runs just before Save, so the file must carry the values under the new
            // column name Name.
            Host.Run("AF_AttributeRename DataSet=Walls Attribute=Height Name", "Save " + path);
            Host.NewDocument();

            Host.Run("Open " + path);
            File.Delete(path);

            // DataTable.Select filters by expression; exactly one row must hold 'tall' under the
            // renamed column.
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetDataTable().Select("Name = 'tall'"));
        }

        [Fact]
        public void RedoOfAnImportBringsBackTheRows()
        {
            BuildWalls();
            string path = TempFile();
            // Roofs also gets both boxes, so the file holds two sets sharing the same objects.
            Host.Run("AF_DataSetNew Roofs", "SelAll", "AF_DataSetAddTo DataSet=Roofs \"\"", "Save " + path);
            Host.NewDocument();

            // Import, Undo and Redo run in one call in a new document. After Redo, both the stored
            // value and the two members must be back.
            string output = Host.Run("IxlaRia", "Import " + path, "Undo", "Redo");
            File.Delete(path);

            Assert.DoesNotContain("Failed", output);
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").GetDataTable().Select("Height = 'tall'"));
            Assert.Equal(2, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds().Count);
        }

        [Fact]
        public void CopyDeleteAndUndoOfDeleteKeepTheRowsInStep()
        {
            Guid[] ids = BuildWalls();
            var walls = IxlaRia.IxlaRiaDoc.GetDataSet("Walls");

            // Copying the first box adds a third row to Walls; both the original and the copy
            // carry 'tall'.
            Host.Run("SelId " + ids[0], "Copy", "SelNone");
            DataRow[] rows = walls.GetDataTable().Select();
            Assert.Equal(3, rows.Length);
            Assert.Equal(2, rows.Count(r => "tall".Equals(r["Height"]))); // the copy keeps the value

            Host.Run("SelId " + ids[1], "Delete");
            Assert.DoesNotContain(ids[1], walls.ListRhinoIds());

            string output = Host.Run("Undo");
            // The restored row is matched on the ID column's text, and Single fails if the undo
            // brought back none or more than one.
            DataRow back = walls.GetDataTable().Select().Single(r => r["ID"].ToString() == ids[1].ToString());
            Assert.DoesNotContain("Failed", output);
            // Convert.ToInt64 lets the check pass whatever integer type the column hands back.
            Assert.Equal(123456789L, Convert.ToInt64(back["Count"]));
        }

        [Fact]
        public void AreaTextLabelsAClosedCurveAndRefusesAnOpenOne()
        {
            Host.NewDocument();
            string added = Host.Run("Rectangle 0,0,0 2,3,0", "Line 0,0,0 5,5,0");
            // The third space-separated word of each 'Added Curve' line is taken as that curve's
            // id. ids[0] is the rectangle and ids[1] the line, in the order they were added.
            string[] ids = added.Split('\n').Where(l => l.StartsWith("Added Curve")).Select(l => l.Trim().Split(' ')[2]).ToArray();

            string open = Host.Run("AF_AreaText 1,1,0 " + ids[1]);
            string closed = Host.Run("AF_AreaText 1,1,0 " + ids[0], "What");

            Assert.Contains("The Selected Curve was not Closed", open);
            // What then reports three objects: the rectangle, the line and the single annotation
            // counted below.
            Assert.Contains("3 object(s)", closed);
            Assert.Equal(1, Host.Count(closed, " Annotation "));
        }

        [Fact]
        public void HiddenSelectSelectsOnlyQueuedMemberObjects()
        {
            Guid[] ids = BuildWalls();
            string added = Host.Run("Point 9,9,9");
            // The point belongs to no data set; its id is read from the first 'Added' line of the
            // output.
            Guid other = Guid.Parse(added.Split('\n').First(l => l.StartsWith("Added")).Trim().Split(' ')[2]);
            Assert.DoesNotContain(" selected", Host.Run("SelNone", "AF_HiddenSelect", "What")); // nothing queued yet
            // One set member and one non-member are queued; only the member may end up selected.
            RCHiddenSelect.ObjectsToSelect.Enqueue(ids[0]);
            RCHiddenSelect.ObjectsToSelect.Enqueue(other);

            string output = Host.Run("SelNone", "AF_HiddenSelect", "What");

            Assert.Equal(1, Host.Count(output, " selected"));
            Assert.Contains(ids[0] + " Brep layer=Default selected", output);
        }
    
        [Fact]
        public void LayerAndChangeLayerAreFollowed()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_DataSetNew X", "Layer L2", "Undo"); // undoes the plug-in's layer step, not the set
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsDataSet("X"));

            // Tracking on layer L5 is switched on for X while the current layer is Default, so the
            // box drawn there must not join X.
            Host.Run("Layer L5", "AF_DataSetTracking IsTracking Layer=L5 \"\"", "Layer Default", "Box 0,0,0 1,1,1");
            Assert.Empty(IxlaRia.IxlaRiaDoc.GetDataSet("X").ListRhinoIds());

            // Moving that box onto L5 with ChangeLayer must add it to X.
            Host.Run("SelLast", "ChangeLayer L5");
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("X").ListRhinoIds());
        }

        [Fact]
        public void SelectingAMemberObjectReachesThePlugInsSelectionEvent()
        {
            Guid[] ids = BuildWalls();
            var selected = new List<Guid>();
            // The handler flattens every id listed in the event's SelectionDict into selected.
            Kernel.Events.AFEvent.RhinoObjectSelectionEventHandler handler = (s, e) => selected.AddRange(e.SelectionDict.Values.SelectMany(v => v.ToList()));
            IxlaRia.IxlaRiaDoc.RhinoAppState.Context.AFObjectSelected += handler;
            try
            {
                Host.Run("SelId " + ids[1]);
            }
            finally
            {
                // Detaching in finally removes the handler even if Run throws, so it stops
                // collecting after this test.
                IxlaRia.IxlaRiaDoc.RhinoAppState.Context.AFObjectSelected -= handler;
            }

            // Exactly one id, the selected box's, must have arrived.
            Assert.Equal(new[] { ids[1] }, selected);
        }
    
        /// <summary>Saves a file holding a set "Walls" with one box and a string attribute
        /// "Height", then starts a document with another set "Walls" (another id) holding one box and
        /// the attribute given, and imports the file into it, answering the dialogs.</summary>
        internal static string ImportWallsInto(string attribute, params string[] answers)
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_DataSetNew Walls", "Box 0,0,0 1,1,1", "SelAll", "AF_DataSetAddTo \"\"", "AF_AttributeAdd Type=String Height", "SelNone");
            string path = TempFile();
            Host.Run("Save " + path);
            Host.NewDocument();
            // This Walls has the same name but is a different set, so Import has to decide how to
            // merge. The answers are appended to the Import command line and consumed by the
            // dialogs in order.
            Host.Run("AF_DataSetNew Walls", "Box 5,5,0 6,6,1", "SelAll", "AF_DataSetAddTo \"\"", "AF_AttributeAdd " + attribute, "SelNone");
            string output = Host.Run("Import " + path + " " + string.Join(" ", answers));
            File.Delete(path);
            return output;
        }

        [Fact]
        public void ImportOfASetWithTheSameBooleanAttributeMergesWithoutAsking()
        {
            // the object is also in a second set of the same schema in both documents
            string[] doors = { "AF_DataSetNew Doors", "SelAll", "AF_DataSetAddTo DataSet=Doors \"\"", "SelNone" };
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_DataSetNew Walls", "Box 0,0,0 1,1,1", "SelAll", "AF_DataSetAddTo \"\"", "AF_AttributeAdd Type=Boolean Done", "SelNone");
            Host.Run(doors);
            string path = TempFile();
            Host.Run("Save " + path);
            Host.NewDocument();
            Host.Run("AF_DataSetNew Walls", "Box 5,5,0 6,6,1", "SelAll", "AF_DataSetAddTo \"\"", "AF_AttributeAdd Type=Boolean Done", "SelNone");
            Host.Run(doors);

            // Both documents have the same Walls and Doors schema, so no merge dialog is expected.
            // Each set ends with its own box plus the imported one.
            string output = Host.Run("Import " + path);
            File.Delete(path);

            Assert.DoesNotContain("Merge Data", output);
            Assert.DoesNotContain("Failed", output);
            Assert.Equal(2, IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds().Count);
            Assert.Equal(2, IxlaRia.IxlaRiaDoc.GetDataSet("Doors").ListRhinoIds().Count);
        }

        [Fact]
        public void ImportOfASetWithOtherAttributesAsksAndMergesOnOk()
        {
            // The document's Walls has Width and the file's has Height, so the dialog appears. The
            // Merge Data answer joins them with the document's attribute listed first.
            string output = ImportWallsInto("Type=String Width", "\"Merge Data\"");

            var walls = IxlaRia.IxlaRiaDoc.GetDataSet("Walls");
            Assert.Contains("Merge Data", output);
            Assert.Equal(new[] { "Width", "Height" }, walls.GetAttributeNames());
            Assert.Equal(2, walls.ListRhinoIds().Count);
        }

        [Fact]
        public void ImportMergeOfASetSharingAnAttributeAddsTheOthersOnceWithTheFilesValues()
        {
            Guid[] ids = BuildWalls();
            string path = TempFile();
            // Roofs is an empty set in the saved file, and it must still arrive with the import.
            Host.Run("AF_DataSetNew Roofs", "Save " + path);
            Host.NewDocument();
            // This Walls shares only Height with the file; Count is the attribute the merge adds.
            Host.Run("AF_DataSetNew Walls", "Box 5,5,0 6,6,1", "SelAll", "AF_DataSetAddTo \"\"", "AF_AttributeAdd Type=String Height", "SelNone");

            string output = Host.Run("Import " + path + " \"Merge Data\"");
            File.Delete(path);

            var walls = IxlaRia.IxlaRiaDoc.GetDataSet("Walls");
            Assert.DoesNotContain("Failed", output);
            Assert.Equal(new[] { "Height", "Count" }, walls.GetAttributeNames());
            // The imported rows keep the file's values under both the shared attribute and the
            // added one.
            Assert.Equal("tall", walls.GetDataTable().Select("ID = '" + ids[0] + "'").Single()["Height"]);
            Assert.Equal(123456789L, Convert.ToInt64(walls.GetDataTable().Select("ID = '" + ids[1] + "'").Single()["Count"]));
            Assert.True(IxlaRia.IxlaRiaDoc.ContainsDataSet("Roofs"));
        }

        [Fact]
        public void UndoOfRemovingAnImportedObjectBringsBackEveryMergedAttribute()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_DataSetNew Walls", "Box 0,0,0 1,1,1", "SelAll", "AF_DataSetAddTo \"\"",
                "AF_AttributeAdd Type=String Width", "AF_AttributeAdd Type=String Depth", "SelNone");
            Guid box = IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds().Single();
            RCAbstract.SelectedDataSetName = "Walls";
            foreach (string attribute in new[] { "Width", "Depth" })
            {
                RCAbstract.SelectedAttributeName = attribute;
                // Each attribute gets its own name in lower case as its value, so the checks below
                // can tell Width and Depth apart.
                RCAttributeUpdateValues.NewValues = new Dictionary<Guid, object> { { box, attribute.ToLower() } };
                Host.Run("AF_AttributeUpdateValues");
            }
            string path = TempFile();
            Host.Run("Save " + path);
            Host.NewDocument();
            // The file's Walls has Width and Depth and this one has Height, so the merge leaves
            // three attributes.
            Host.Run("AF_DataSetNew Walls", "Box 5,5,0 6,6,1", "SelAll", "AF_DataSetAddTo \"\"", "AF_AttributeAdd Type=String Height", "SelNone",
                "Import " + path + " \"Merge Data\"");
            File.Delete(path);
            var walls = IxlaRia.IxlaRiaDoc.GetDataSet("Walls");

            // SelLast picks one object to remove from Walls, and Undo must bring its row back with
            // every merged value.
            string output = Host.Run("SelLast", "AF_DataSetRemoveFrom DataSet=Walls \"\" \"\"", "Undo");

            Assert.DoesNotContain("Failed", output);
            Assert.Equal(new[] { "Depth", "Height", "Width" }, walls.GetAttributeNames().OrderBy(n => n));
            Assert.Equal(2, walls.ListRhinoIds().Count);
            // The row found by Width = 'width' is the imported box's, and its Depth value must
            // also be back after the Undo.
            Assert.Equal("depth", walls.GetDataTable().Select("Width = 'width'").Single()["Depth"]);
        }

        [Fact]
        public void ImportMergeDialogCancelPaths()
        {
            // Abort at the first question: nothing is merged, the objects stay.
            ImportWallsInto("Type=String Width", "Abort");
            // After Abort, Walls keeps only its own box, while What still counts both objects in
            // the document.
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds());
            Assert.Contains("2 object(s)", Host.Run("What"));

            // Same attribute name with another type, then Abort: the pasted objects are deleted.
            string output = ImportWallsInto("Type=Integer Height", "\"Merge Data\"", "Abort");
            // Two 'Button' mentions in the output match the two answers given to the dialogs.
            Assert.Equal(2, Host.Count(output, "Button"));
            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds());
            Assert.Contains("1 object(s)", Host.Run("What"));
        }
    }
}
