using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Panels;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;
using Xunit;

namespace IxlaRia.Tests
{
    public class ScreenTests
    {
        [Fact]
        public void IxlaRiaOpensTheMainPanel()
        {
            Host.NewDocument();
            Host.Run("AF_Close", "IxlaRia");

            Assert.Contains(AFPanel.PanelId, Panels.GetOpenPanelIds());
            Assert.Same(Rhino.RhinoDoc.ActiveDoc, IxlaRia.IxlaRiaDoc.RhinoDocument);
        }

        [Fact]
        public void AFCloseClosesTheMainPanelOnlyWhenOpen()
        {
            Host.NewDocument();
            Host.Run("IxlaRia", "AF_Close");
            Assert.DoesNotContain(AFPanel.PanelId, Panels.GetOpenPanelIds());
            Assert.Equal(Result.Success, HostEngine.LastCommandResult);

            Host.Run("AF_Close");
            Assert.Equal(Result.Cancel, HostEngine.LastCommandResult);
        }

        [Fact]
        public void AFCategoriesOpensTheCategoriesPanel()
        {
            Host.NewDocument();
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
            IxlaRia.IxlaRiaDoc.SetPreferenceValue(AFPreferenceKey.ShowIdAttribute, false);

            string cancel = Host.Run("AF_Preferences Default Cancel");
            Assert.Contains("Button ( Default Cancel Ok )", cancel);
            Assert.DoesNotContain("New Settings applied.", cancel);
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
            Console.SetOut(new StringWriter());
            try
            {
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

            Assert.Equal(new[] { nameof(RCCalling.PropertyTypeChangeType) }, unknown);
        }

        [Fact]
        public void PropertyRenameMenuItemRunsPropertyRename()
        {
            Host.NewDocument();
            Host.Run("IxlaRia");
            var output = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(output);
            try
            {
                new UI.ViewModels.AFPanelViewModel().PropertyRenameCommand.Execute();
            }
            finally
            {
                Console.SetOut(old);
            }

            Assert.Contains("Command: _-AF_PropertyRename", output.ToString());
        }
    }
}
