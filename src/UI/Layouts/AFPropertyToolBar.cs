/*
 * Builds a horizontal strip of four 24-pixel image buttons for property actions and sends each
 * click to a command on the shared category view model. Each button carries an AFDataEventType in
 * its Tag, and all four share one click handler that reads the tag back and picks the matching
 * command. The tags set in the constructor and the cases in the handler's switch must therefore
 * stay in step.
 */
using Eto.Drawing;
using Eto.Forms;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Controls;
using IxlaRia.UI.ViewModels;
using System;

namespace IxlaRia.UI.Layouts
{
    internal class AFPropertyToolBar : StackLayout
    {
        /// <summary>
        /// Set once by the constructor; the click handler uses it directly to run commands.
        /// </summary>
        private AFCategoryViewModel ViewModel { get; set; }

        internal AFPropertyToolBar(AFCategoryViewModel viewModel)
        {
            ViewModel = viewModel;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.BackgroundColor = Colors.Transparent;
            this.Orientation = Orientation.Horizontal;
            // Only the bottom edge is padded, which leaves 4 pixels between the strip and whatever
            // is stacked below it.
            this.Padding = new Padding(0, 0, 0, 4);
            this.Spacing = 0;

            // One delegate instance is attached to all four buttons, so the handler can tell them
            // apart only by each button's Tag.
            EventHandler<EventArgs> onClick = new EventHandler<EventArgs>(OnToolBarButtonClick);

            // The Tag value is the key the handler switches on; the tooltip text comes from the
            // translation lookup and the icon from an embedded resource in this assembly.
            var btn_New = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Property_Add),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyAdd,
                Image = Icon.FromResource("IxlaRia.Resources.property_add.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };
            btn_New.Click += onClick;

            var btn_Remove = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Property_Remove),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyRemove,
                Image = Icon.FromResource("IxlaRia.Resources.property_remove.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };

            btn_Remove.Click += onClick;

            var btn_Rename = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Property_Rename),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyRename,
                Image = Icon.FromResource("IxlaRia.Resources.rename.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };

            btn_Rename.Click += onClick;

            // Uses the same change-type icon resource as the property-type toolbar, here for
            // updating a property's value.
            var btn_UpdateValue = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Property_UpdateValue),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyUpdateValue,
                Image = Icon.FromResource("IxlaRia.Resources.propertytype_changetype.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };

            btn_UpdateValue.Click += onClick;

            // The order of these Add calls alone decides the left-to-right order (add, rename,
            // update value, remove), which differs from the order the buttons are created in.
            this.Items.Add(new StackLayoutItem(btn_New, HorizontalAlignment.Left));
            this.Items.Add(new StackLayoutItem(btn_Rename, HorizontalAlignment.Left));
            this.Items.Add(new StackLayoutItem(btn_UpdateValue, HorizontalAlignment.Left));
            this.Items.Add(new StackLayoutItem(btn_Remove, HorizontalAlignment.Left));
        }

        private void OnToolBarButtonClick(object sender, EventArgs e)
        {
            // A click from a sender that is not a Button, or from a button whose Tag is not an
            // AFDataEventType, is ignored.
            var btn = sender as Button;
            AFDataEventType eventType;
            if (btn != null && btn.Tag is AFDataEventType)
            {
                eventType = (AFDataEventType)btn.Tag;
                switch (eventType)
                {
                    case AFDataEventType.PropertyAdd:
                        ViewModel.PropertyAddCommand.Execute();
                        break;
                    case AFDataEventType.PropertyRemove:
                        ViewModel.PropertyRemoveCommand.Execute();
                        break;
                    case AFDataEventType.PropertyRename:
                        ViewModel.PropertyRenameCommand.Execute();
                        break;
                    case AFDataEventType.PropertyUpdateValue:
                        ViewModel.PropertyUpdateValueCommand.Execute();
                        break;
                    // Any other event type does nothing, so a newly tagged button needs its own
                    // case here before its clicks have an effect.
                    default:
                        break;
                }
            }
        }
    }
}
