using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Layouts;
using IxlaRia.UI.Panels;
using IxlaRia.UI.ViewModels;
using IxlaRia.UI.Views;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;
using Eto.Forms;
using Xunit;

namespace IxlaRia.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void IxlaRiaOpensTheMainPanel()
        {
            Host.NewDocument();
            // Panels stay open across tests in the stub's static list, so AF_Close runs first;
            // otherwise the panel could already be open and the check would not prove that IxlaRia
            // opened it.
            Host.Run("AF_Close", "IxlaRia");

            Assert.Contains(AFPanel.PanelId, Panels.GetOpenPanelIds());
            // The plug-in's document must be the one NewDocument has just made active, not one
            // left over from an earlier test.
            Assert.Same(Rhino.RhinoDoc.ActiveDoc, IxlaRia.IxlaRiaDoc.RhinoDocument);
        }

        [Fact]
        public void AFCloseClosesTheMainPanelOnlyWhenOpen()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_Close");
            Assert.DoesNotContain(AFPanel.PanelId, Panels.GetOpenPanelIds());
            Assert.Equal(Result.Success, HostEngine.LastCommandResult);

            // The panel is closed now, so a second AF_Close has nothing to close and reports
            // Cancel rather than Success.
            Host.Run("AF_Close");
            Assert.Equal(Result.Cancel, HostEngine.LastCommandResult);
        }

        [Fact]
        public void AFCategoriesOpensTheCategoriesPanel()
        {
            Host.NewDocument();
            // Closed directly on the stub so that a panel left open by an earlier test cannot
            // satisfy the check.
            Panels.ClosePanel(AFCPanel.PanelId);
            Host.Run("IxlaRia", "AF_Categories");

            Assert.Contains(AFCPanel.PanelId, Panels.GetOpenPanelIds());
        }

        /// <summary>Default resets the document's preferences at once; Cancel puts the old ones
        /// back, Ok keeps them.</summary>
        [Fact]
        public void AFPreferencesAppliesOnOkOnly()
        {
            Host.NewDocument();
            Host.Run("IxlaRia");
            // Set to false so that the reset shows: Default turns it back to true, as the last
            // assertion checks.
            IxlaRia.IxlaRiaDoc.SetPreferenceValue(AFPreferenceKey.ShowIdAttribute, false);

            // Default clicks that button and Cancel then closes the dialog; the prompt lists the
            // buttons found in the content first, then the positive and the negative ones.
            string cancel = Host.Run("AF_Preferences Default Cancel");
            Assert.Contains("Button ( Default Cancel Ok )", cancel);
            Assert.DoesNotContain("New Settings applied.", cancel);
            // Still false, because Cancel put back the value that Default had reset.
            Assert.Equal(false, IxlaRia.IxlaRiaDoc.GetPrefences()[AFPreferenceKey.ShowIdAttribute].Value);

            Assert.Contains("New Settings applied.", Host.Run("AF_Preferences Default Ok"));
            Assert.Equal(true, IxlaRia.IxlaRiaDoc.GetPrefences()[AFPreferenceKey.ShowIdAttribute].Value);
        }

        /// <summary>Each panel action's RCCalling method runs its command through RunScript; only
        /// the disabled PropertyType › Change type names a command that has no class.</summary>
        [Fact]
        public void EachRCCallingMethodReachesItsCommand()
        {
            Host.NewDocument();
            Host.Run("IxlaRia");
            var unknown = new System.Collections.Generic.List<string>();
            TextWriter old = Console.Out;
            // The commands' printing is discarded; only LastCommandResult is checked after each
            // call.
            Console.SetOut(new StringWriter());
            try
            {
                // Every static non-public method declared on RCCalling is called with null for
                // each argument (a value-type parameter gets its default), and its name is
                // recorded when the host's last result is UnknownCommand.
                foreach (MethodInfo m in typeof(RCCalling).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    m.Invoke(null, m.GetParameters().Select(p => (object)null).ToArray());
                    if (HostEngine.LastCommandResult == Result.UnknownCommand) unknown.Add(m.Name);
                }
            }
            finally
            {
                Console.SetOut(old);
            }

            // Exactly one name is expected, so the test fails if another method reaches no command
            // class or if this one starts to reach one.
            Assert.Equal(new[] { nameof(RCCalling.PropertyTypeChangeType) }, unknown);
        }

        [Fact]
        public void PropertyRenameMenuItemRunsPropertyRename()
        {
            Host.NewDocument();
            Host.Run("IxlaRia");
            // The check looks for the command line the view model ran, as the host printed it.
            string output = Host.Printed(() => new UI.ViewModels.AFPanelViewModel().PropertyRenameCommand.Execute());

            Assert.Contains("Command: _-AF_PropertyRename", output);
        }

        [Fact]
        public void ColourMenuItemsWithNothingSelectedRunTheirCommands()
        {
            Host.NewDocument();
            Host.Run("IxlaRia");
            // Nothing is selected, yet both colour commands must still run.
            var viewModel = new AFCategoryViewModel();
            string output = Host.Printed(() =>
            {
                viewModel.CategoryChangeColourCommand.Execute();
                viewModel.ElementChangeColourCommand.Execute();
            });

            Assert.Contains("Command: _-AF_CategoryChangeColour", output);
            Assert.Contains("Command: _-AF_ElementChangeColour", output);
        }

        /// <summary>An import of a set "Walls" whose attribute "Height" has another type: both
        /// dialogs list "Walls", each with the texts of its own case.</summary>
        [Fact]
        public void ImportMergeDialogsListTheSetAndShowTheirTexts()
        {
            var forms = new System.Collections.Generic.List<MergeDataSetsForm>();
            // Every MergeDataSetsForm the platform builds during the import is collected in
            // creation order, so forms[0] is the first one created.
            EventHandler<Eto.WidgetCreatedEventArgs> created = (s, e) => { if (e.Instance is MergeDataSetsForm f) forms.Add(f); };
            Eto.Platform.Instance.WidgetCreated += created;
            try
            {
                // The first argument gives the clashing attribute, and the others are typed in
                // turn at the button prompts, written as the prompt shows them (a text with a
                // space in quotes).
                DocumentTests.ImportWallsInto("Type=Integer Height", "\"Merge Data\"", "Abort");
            }
            finally
            {
                // Removed in finally because the same platform instance serves every later test.
                Eto.Platform.Instance.WidgetCreated -= created;
            }

            Assert.Equal(2, forms.Count);
            // Single fails unless each form has exactly one ListBox, and its items must be exactly
            // the one set name.
            Assert.All(forms, f => Assert.Equal(new[] { "Walls" }, f.Children.OfType<ListBox>().Single().DataStore.Cast<string>()));
            string[] first = forms[0].Children.OfType<Label>().Select(l => l.Text).ToArray();
            string[] second = forms[1].Children.OfType<Label>().Select(l => l.Text).ToArray();
            Assert.Equal("The pasted data contains not synchronized attributes regarding IxlaRia.", first[0]);
            Assert.Equal("The Attribute type of name 'Height' is different from Attribute type of copied data.", second[0]);
            // Index 2 is the form's third label; the second label is not checked.
            Assert.Equal("Do you want to keep the associated Rhino objects?", second[2]);
        }

        /// <summary>Each import's answer is its own: Escape after an import answered with Merge
        /// Data merges nothing.</summary>
        [Fact]
        public void ImportMergeDialogClosedWithEscapeMergesNothing()
        {
            // The first import is answered with Merge Data, leaving Walls with one Rhino object
            // id; the second, closed with Escape, must leave that count at one.
            DocumentTests.ImportWallsInto("Type=String Width", "\"Merge Data\"");
            DocumentTests.ImportWallsInto("Type=String Width", "Escape");

            Assert.Single(IxlaRia.IxlaRiaDoc.GetDataSet("Walls").ListRhinoIds());
        }

        /// <summary>PropertyType › Change Type and Export › SQLite stay disabled after their
        /// command is set.</summary>
        [Fact]
        public void DisabledMenuItemsStayDisabled()
        {
            Host.NewDocument();
            Host.Run("IxlaRia");
            var vm = new AFPanelViewModel();
            // Menu items are gathered from each segmented button's drop-down menu, and the next
            // statement adds the items of each submenu one level down; deeper submenus are not
            // searched.
            var items = new AFMenuLayout(vm).Items.Select(i => i.Control).OfType<SegmentedButton>()
                .SelectMany(b => b.Items.OfType<MenuSegmentedItem>()).SelectMany(m => m.Menu.Items).ToList();
            items.AddRange(items.OfType<ButtonMenuItem>().SelectMany(i => i.Items).ToList());

            // Single needs exactly one item bound to each command instance, compared by reference,
            // so a command that is bound twice or not at all fails here.
            Assert.False(items.Single(i => i.Command == vm.PropertyTypeChangeTypeCommand).Enabled);
            Assert.False(items.Single(i => i.Command == vm.IxlaRiaExportSQLiteCommand).Enabled);
            Assert.True(items.Single(i => i.Command == vm.PropertyTypeRenameCommand).Enabled);
        }
    }
}
