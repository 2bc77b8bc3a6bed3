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
            Host.NewDocument();
            string o = Host.Run("IxlaRia", "AF_DataSetNew Walls", "Box 0,0,0 1,1,1", "Box 2,2,0 3,3,1", "SelAll", "AF_DataSetAddTo \"\"",
                "AF_AttributeAdd Type=String Height", "AF_AttributeAdd Type=Integer Count", "AF_CategoryNew Cat1", "AF_PropertyTypeNew Ptype1", "SelNone");
            File.AppendAllText("/tmp/doc_out.txt", o);
            Guid[] ids = IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds().ToArray();
            RCAbstract.SelectedDataSetName = "Walls";
            RCAbstract.SelectedAttributeName = "Height";
            RCAttributeUpdateValues.NewValues = new Dictionary<Guid, object> { { ids[0], "tall" } };
            Host.Run("AF_AttributeUpdateValues");
            RCAbstract.SelectedAttributeName = "Count";
            RCAttributeUpdateValues.NewValues = new Dictionary<Guid, object> { { ids[1], 123456789L } };
            Host.Run("AF_AttributeUpdateValues");
            IxlaRia.IxlaRiaDoc.SetPreferenceValue(Kernel.Types.Preferences.AFPreferenceKey.CSVDelimiter, ";");
            return ids;
        }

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
            doc.TryGetPreferenceValue(Kernel.Types.Preferences.AFPreferenceKey.CSVDelimiter, out object delimiter);
            text.AppendLine("delimiter " + delimiter);
            return text.ToString();
        }

        [Fact]
        public void SaveAndOpenBringBackDataSetsRowsCategoriesAndPropertyTypes()
        {
            BuildWalls();
            string path = Path.Combine(Path.GetTempPath(), "doc-save-" + Guid.NewGuid() + ".3dm");
            string before = Dump();
            string output = Host.Run("Save " + path);
            Host.NewDocument();
            IxlaRia.IxlaRiaDoc.SetDefaultPreferences();
            string empty = Dump();
            output += Host.Run("Open " + path);
            string after = Dump();
            File.Delete(path);
            File.AppendAllText("/tmp/doc_out.txt", output + before + "=====\n" + empty + "=====\n" + after);
            Assert.Equal(before, after);
        }
    
        [Fact]
        public void Probe()
        {
            BuildWalls();
            string path = Path.Combine(Path.GetTempPath(), "doc-imp-" + Guid.NewGuid() + ".3dm");
            string o = Host.Run("Save " + path);
            Host.NewDocument();
            o += Host.Run("IxlaRia", "AF_DataSetNew Other", "Import " + path);
            o += Dump();
            o += "===import again\n" + Host.Run("Import " + path) + Dump();
            Host.NewDocument();
            o += "===undo\n" + Host.Run("AF_DataSetNew Undone", "Undo") + Dump() + Host.Run("Redo") + Dump()+ Host.Run("Undo", "Undo", "Redo") + Dump();
            var ids = BuildWalls();
            o += "===copy\n" + Host.Run("SelId " + ids[0], "Copy") + Dump();
            o += "===delete\n" + Host.Run("SelNone", "SelId " + ids[1], "Delete") + Dump();
            o += "===undo delete\n" + Host.Run("Undo") + Dump();
            o += "===changelayer\n" + Host.Run("SelNone", "SelId " + ids[1], "ChangeLayer L2", "Layer L3") + Dump();
            File.AppendAllText("/tmp/doc_out.txt", o);
        }
    }
}
