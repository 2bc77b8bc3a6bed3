/*
 * Exercises the data-set commands, which create, fill, rename, open and close, delete, recolour,
 * track, copy, move and empty data sets. Each test types them through Host.Run on a fresh document
 * and then checks the output text and which sets hold which objects. TwoPointsAndSets builds the
 * common start of two points and the sets Walls and Doors, returning the point ids read from the
 * echoed output. Membership goes through In, and the undo tests use Nrs to check that a sequential
 * Integer attribute's values come back as 1 and 2. "What" runs after some commands, and its output
 * is searched for "(AFRecord) [Set]" and user-string entries to count which objects carry a set's
 * record.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace IxlaRia.Tests
{
    /// <summary>The data-set commands and the host's objects in data sets, typed on the command line.</summary>
    public class DataSetTests
    {
        /// <summary>Two points and the data sets Walls and Doors; returns the points' ids.</summary>
        private static Guid[] TwoPointsAndSets()
        {
            Host.NewDocument();
            string output = Host.Run("IxlaRia", "Point 0,0,0", "Point 1,1,0", "AF_DataSetNew Walls", "AF_DataSetNew Doors");
            // Each "Added Point <id>" is read in output order, so ids[0] is the point typed at
            // 0,0,0 and ids[1] the one at 1,1,0.
            return Regex.Matches(output, "Added Point (\\S+)").Cast<Match>().Select(m => Guid.Parse(m.Groups[1].Value)).ToArray();
        }

        /// <summary>
        /// Membership is tested against the set itself by object id.
        /// </summary>
        private static bool In(string set, Guid id) => IxlaRia.IxlaRiaDoc.GetDataSet(set).TestForExists(id);

        /// <summary>The values of the sequential attribute Nr in the set's table, in order.</summary>
        private static long[] Nrs(string set) => IxlaRia.IxlaRiaDoc.GetDataSet(set).GetDataTable().Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["Nr"])).OrderBy(n => n).ToArray();

        /// <summary>
        /// Lists the names of every set whose settings are not closed.
        /// </summary>
        private static string[] Open() => IxlaRia.IxlaRiaDoc.ListDataSets().Where(d => !d.Settings.IsClosed).Select(d => d.Name).ToArray();

        [Fact]
        public void NewAddsASetOnceWhateverTheCase()
        {
            Host.NewDocument();
            string output = Host.Run("IxlaRia", "AF_DataSetNew Walls", "AF_DataSetNew walls");

            // Host.Count checks that the success message appears exactly once; "walls" differs
            // only in case and must be refused.
            Assert.Equal(1, Host.Count(output, "DataSet 'Walls' added to IxlaRia."));
            Assert.Contains("An IxlaRia DataSet with the name 'walls' already exists (name is not case sensitive and must be unique).", output);
            Assert.Equal(new[] { "Walls" }, IxlaRia.IxlaRiaDoc.ListActiveDataSetNames());
        }

        [Fact]
        public void AddToGivesTheObjectsTheSetsRecord()
        {
            Guid[] ids = TwoPointsAndSets();
            string output = Host.Run("SelAll", "AF_DataSetAddTo DataSet=Walls \"\"", "What");

            Assert.Contains("2 Component(s) added to IxlaRia DataSet 'Walls'.", output);
            // Both points must show the Walls record in the What output, while neither may be in
            // Doors.
            Assert.Equal(2, Host.Count(output, "(AFRecord) [Walls]"));
            Assert.True(ids.All(id => In("Walls", id)) && !ids.Any(id => In("Doors", id)));
        }

        [Fact]
        public void AddToOfMembersCountsAndUndoesOnlyTheNewOnes()
        {
            Guid[] ids = TwoPointsAndSets();
            // ids[0] is put in Walls on its own first, so the next add meets one existing member
            // and one new one.
            Host.Run("SelId " + ids[0], "AF_DataSetAddTo DataSet=Walls \"\"");
            // The second add covers both points but only ids[1] is new, so it reports 1 and Undo
            // takes out only ids[1].
            string output = Host.Run("SelAll", "AF_DataSetAddTo DataSet=Walls \"\"", "Undo");

            Assert.Contains("1 Component(s) added to IxlaRia DataSet 'Walls'.", output);
            Assert.True(In("Walls", ids[0]) && !In("Walls", ids[1]));
        }

        [Fact]
        public void RenameRenamesTheSet()
        {
            TwoPointsAndSets();
            // The second rename targets "doors", which clashes with Doors because names are
            // compared without regard to case.
            string output = Host.Run("AF_DataSetRename DataSet=Walls Rooms", "AF_DataSetRename DataSet=Rooms doors");

            Assert.Contains("DataSet 'Walls' renamed to 'Rooms'.", output);
            Assert.Contains("An IxlaRia DataSet with the name 'doors' already exists", output);
            Assert.Equal(new[] { "Doors", "Rooms" }, IxlaRia.IxlaRiaDoc.ListActiveDataSetNames().OrderBy(n => n));

            // Renaming Doors to DOORS clashes only with the set itself, so it must not be refused;
            // Undo then restores the name Doors.
            string casing = Host.Run("AF_DataSetRename DataSet=Doors DOORS", "Undo");
            Assert.DoesNotContain("already exists", casing);
            Assert.Equal(new[] { "Doors", "Rooms" }, IxlaRia.IxlaRiaDoc.ListActiveDataSetNames().OrderBy(n => n));
        }

        [Fact]
        public void CloseThenOpenOneSet()
        {
            TwoPointsAndSets();
            string closed = Host.Run("AF_DataSetClose DataSet=Doors \"\"");
            Assert.Contains("DataSet 'Doors' closed.", closed);
            Assert.True(IxlaRia.IxlaRiaDoc.GetDataSet("Doors").Settings.IsClosed);

            // The second AF_DataSetOpen finds nothing closed and reports that every set is already
            // open.
            string opened = Host.Run("AF_DataSetOpen DataSet=Doors \"\"", "AF_DataSetOpen");
            Assert.Contains("DataSet 'Doors' opened.", opened);
            Assert.Contains("All DataSet(s) already open.", opened);
            Assert.False(IxlaRia.IxlaRiaDoc.GetDataSet("Doors").Settings.IsClosed);
        }

        [Fact]
        public void CloseAllClosesEverySet()
        {
            TwoPointsAndSets();
            // After closing all, AF_DataSetClose has no open set left to offer.
            string output = Host.Run("AF_DataSetCloseAll \"\"", "AF_DataSetClose");

            Assert.Contains("No DataSet(s) in IxlaRia or all closed.", output);
            Assert.Empty(Open());
        }

        [Fact]
        public void CloseAllButThisKeepsOneOpen()
        {
            TwoPointsAndSets();
            string output = Host.Run("AF_DataSetCloseAllButThis DataSet=Doors \"\"");

            Assert.Contains("All DataSet(s) closed but 'Doors'.", output);
            Assert.Equal(new[] { "Doors" }, Open());
        }

        [Fact]
        public void DeleteWithItsObjects()
        {
            Guid[] ids = TwoPointsAndSets();
            // ids[0] joins Walls, then Walls is deleted together with its Rhino objects, so What
            // lists only ids[1].
            string output = Host.Run("SelId " + ids[0], "AF_DataSetAddTo DataSet=Walls \"\"", "AF_DataSetDelete DataSet=Walls DeleteRhinoObjects=Yes \"\"", "What", "AF_DataSetRemoveFrom Escape");

            Assert.Contains("DataSet 'Walls' deleted.", output);
            Assert.Contains("1 object(s)", output);
            // ids[1] is searched for only in the text after "1 object(s)", which ties it to that
            // listing.
            Assert.Contains(ids[1].ToString(), output.Substring(output.IndexOf("1 object(s)", StringComparison.Ordinal)));
            Assert.False(IxlaRia.IxlaRiaDoc.ContainsDataSet("Walls"));
            // The next command that offers the sets falls back from the deleted one to the first left.
            Assert.Contains("remove from  DataSet ( DataSet=Doors ): Escape", output);
        }

        [Fact]
        public void ChangeColorTakesTheDialogsColour()
        {
            TwoPointsAndSets();
            // With no set named, the command acts on Walls, and 10,20,30 is typed as the colour.
            string output = Host.Run("AF_DataSetChangeColor 10,20,30");

            Assert.Contains("DataSet 'Walls' colour changed.", output);
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), ((Color)IxlaRia.IxlaRiaDoc.GetDataSet("Walls").Settings.Colour).ToArgb());
        }

        [Fact]
        public void TrackingAddsNewObjectsOfItsFilterAfterIdle()
        {
            TwoPointsAndSets();
            // With the filter Curve, the line joins Doors and the point does not.
            string output = Host.Run("AF_DataSetTracking DataSet=Doors IsTracking=Yes RhinoObjectFilter=Curve \"\"",
                "Point 5,5,0", "Line 0,0,0 1,0,0", "What");

            Assert.Contains("Object tracking for DataSet 'Doors' turned 'On'.", output);
            Guid point = Guid.Parse(Regex.Match(output, "Added Point (\\S+)").Groups[1].Value);
            Guid line = Guid.Parse(Regex.Match(output, "Added Curve (\\S+)").Groups[1].Value);
            Assert.True(In("Doors", line));
            Assert.False(In("Doors", point));
            // Only the line carries the Doors record.
            Assert.Equal(1, Host.Count(output, "(AFRecord) [Doors]"));
        }

        [Fact]
        public void TrackingOffersTheChosenSetsOwnLayer()
        {
            TwoPointsAndSets();
            // Walls tracks onto layer L1; the second command switches to Doors, whose prompt must
            // show its own Layer=None rather than L1.
            string output = Host.Run("Layer L1", "AF_DataSetTracking DataSet=Walls IsTracking=Yes Layer=L1 \"\"",
                "AF_DataSetTracking DataSet=Walls DataSet=Doors IsTracking=Yes \"\"");

            Assert.Contains("( DataSet=Doors IsTracking=Yes RhinoObjectFilter=None Layer=None ): ", output);
            // A LayerIndex of -1 shows that Doors never took the L1 layer from Walls.
            Assert.Equal(-1, IxlaRia.IxlaRiaDoc.GetDataSet("Doors").LayerIndex);
        }

        [Fact]
        public void PopulateUserStringsWritesAndClearsTheSetsKeys()
        {
            TwoPointsAndSets();
            // Height gets no values, so each of the two points gains the key Walls_Height with the
            // value <null>.
            string on = Host.Run("SelAll", "AF_DataSetAddTo DataSet=Walls \"\"", "SelNone", "AF_AttributeAdd DataSet=Walls Height",
                "AF_DataSetPopulateUserStrings DataSet=Walls PopulateUserStrings=Yes \"\"", "What");
            Assert.Contains("Populate UserStrings for DataSet 'Walls' turned 'On'.", on);
            Assert.Equal(2, Host.Count(on, "Walls_Height=<null>"));

            // Turning the option off removes the set's keys from the objects.
            string off = Host.Run("AF_DataSetPopulateUserStrings DataSet=Walls PopulateUserStrings=No \"\"", "What");
            Assert.DoesNotContain("Walls_Height", off);
        }

        [Fact]
        public void CopyToKeepsTheSetsAndMoveTakesThemOut()
        {
            Guid[] ids = TwoPointsAndSets();
            Host.Run("IxlaRia", "AF_DataSetNew Roofs", "SelAll", "AF_DataSetAddTo DataSet=Walls \"\"");

            // A copy keeps ids[0] in Walls and adds it to Doors.
            string copy = Host.Run("SelNone", "SelId " + ids[0], "AF_DataSetCopyTo DataSet=Doors \"\"");
            Assert.Contains("1 Component(s) added to IxlaRia DataSet 'Doors'.", copy);
            Assert.True(In("Walls", ids[0]) && In("Doors", ids[0]));

            // IsCopy=False moves: ids[0] leaves both Walls and Doors, while ids[1] stays in Walls.
            Host.Run("SelNone", "SelId " + ids[0], "AF_DataSetCopyTo DataSet=Roofs IsCopy=False \"\"");
            Assert.True(In("Roofs", ids[0]) && !In("Walls", ids[0]) && !In("Doors", ids[0]));
            Assert.True(In("Walls", ids[1]));

            // The remembered set Wal is deleted; the copy goes to the set the list shows
            string afterDelete = Host.Run("AF_DataSetNew Wal", "AF_DataSetDelete DataSet=Wal \"\"", "SelNone", "SelId " + ids[1], "AF_DataSetCopyTo \"\"");
            // Only the count message is checked, since the target is whichever set the list shows.
            Assert.Contains("1 Component(s) added to IxlaRia DataSet", afterDelete);
        }

        [Fact]
        public void UndoOfAMovePutsBackTheSetsAndValuesAndRedoMovesAgain()
        {
            Guid[] ids = TwoPointsAndSets();
            // Both points are in Walls and Doors, and Walls gets the sequential Nr, before the
            // move to Roofs is undone.
            Host.Run("AF_DataSetNew Roofs", "SelAll", "AF_DataSetAddTo DataSet=Walls \"\"", "SelAll", "AF_DataSetAddTo DataSet=Doors \"\"",
                "AF_AttributeAdd DataSet=Walls Type=Integer IsSequential=Yes Nr", "SelAll", "AF_DataSetCopyTo DataSet=Roofs IsCopy=False \"\"", "Undo");
            Assert.True(ids.All(id => In("Walls", id) && In("Doors", id) && !In("Roofs", id)));
            // Undo restores the Walls rows with their Nr values 1 and 2.
            Assert.Equal(new long[] { 1, 2 }, Nrs("Walls"));

            // Redo repeats the move, again taking both points out of Walls and Doors and into
            // Roofs.
            Host.Run("Redo");
            Assert.True(ids.All(id => !In("Walls", id) && !In("Doors", id) && In("Roofs", id)));
        }

        [Fact]
        public void RemoveFromTakesTheObjectsOutOfThatSetOnly()
        {
            Guid[] ids = TwoPointsAndSets();
            Host.Run("SelAll", "AF_DataSetAddTo DataSet=Walls \"\"", "SelAll", "AF_DataSetAddTo DataSet=Doors \"\"");

            // Both points leave Walls and stay in Doors.
            string output = Host.Run("SelAll", "AF_DataSetRemoveFrom DataSet=Walls \"\" \"\"");
            Assert.Contains("2 Component(s) removed from DataSet 'Walls'.", output);
            Assert.True(ids.All(id => !In("Walls", id) && In("Doors", id)));
        }

        [Fact]
        public void UndoOfRemoveFromPutsTheRowsBackIntoThatSetOnly()
        {
            Guid[] ids = TwoPointsAndSets();
            Host.Run("SelAll", "AF_DataSetAddTo DataSet=Walls \"\"", "SelNone", "SelId " + ids[0], "AF_DataSetAddTo DataSet=Doors \"\"",
                "AF_AttributeAdd DataSet=Walls Type=Integer IsSequential=Yes Nr");

            // Undo must put the rows back into Walls only, because ids[1] was never in Doors.
            string output = Host.Run("SelAll", "AF_DataSetRemoveFrom DataSet=Walls \"\" \"\"", "Undo");
            Assert.DoesNotContain("Failed", output);
            Assert.True(ids.All(id => In("Walls", id)) && In("Doors", ids[0]) && !In("Doors", ids[1]));
            Assert.Equal(new long[] { 1, 2 }, Nrs("Walls"));

            // the values go back by column name where the sequential column is last in the table
            Host.Run("AF_AttributeAdd DataSet=Doors Type=String Name", "AF_AttributeAdd DataSet=Doors Type=Integer IsSequential=Yes Nr",
                "SelAll", "AF_DataSetRemoveFrom DataSet=Doors \"\" \"\"", "Undo");
            // Doors holds only ids[0], so its Nr value after the undo is 1.
            Assert.Equal(new long[] { 1 }, Nrs("Doors"));
        }
    }
}
