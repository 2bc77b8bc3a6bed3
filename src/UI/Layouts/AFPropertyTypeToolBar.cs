/*
 * Builds a horizontal strip of four 24-pixel image buttons for property-type actions (new, rename,
 * change type, delete) and sends each click to a command on the shared category view model.
 * Buttons are told apart only by the AFDataEventType stored in their Tag, which one shared click
 * handler reads back and switches on to choose the command. Adding a button therefore means
 * setting a new tag, attaching the shared delegate and adding a matching case to the switch.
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
    internal class AFPropertyTypeToolBar : StackLayout
    {
        /// <summary>
        /// Set once by the constructor; the click handler uses it directly to run commands.
        /// </summary>
        private AFCategoryViewModel ViewModel { get; set; }

        internal AFPropertyTypeToolBar(AFCategoryViewModel viewModel)
        {
            ViewModel = viewModel;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.BackgroundColor = Colors.Transparent;
            this.Orientation = Orientation.Horizontal;
            // Only the bottom edge is padded, which leaves a 4-pixel gap above the content stacked
            // below the toolbar.
            this.Padding = new Padding(0, 0, 0, 4);
            this.Spacing = 0;

            // A single delegate instance is attached to every button, so the button's Tag is the
            // only way the handler knows which one was pressed.
            EventHandler<EventArgs> onClick = new EventHandler<EventArgs>(OnToolBarButtonClick);

            var btn_New = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.PropertyType_New),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyTypeNew,
                Image = Icon.FromResource("IxlaRia.Resources.propertytype_new.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };
            btn_New.Click += onClick;

            // Created disabled, and this class never enables it; a disabled button raises no
            // Click, so the change-type case in the handler runs only after Enabled is set to
            // true.
            var btn_ChangeType = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.PropertyType_ChangeType),
                Width = 24,
                Height = 24,
                Enabled = false,
                Tag = AFDataEventType.PropertyTypeChangeType,
                Image = Icon.FromResource("IxlaRia.Resources.propertytype_changetype.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };

            btn_ChangeType.Click += onClick;
            var btn_Rename = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.PropertyType_Rename),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyTypeRename,
                Image = Icon.FromResource("IxlaRia.Resources.rename.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };

            btn_Rename.Click += onClick;

            var btn_Delete = new Button()
            {
                BackgroundColor = Colors.Transparent,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.PropertyType_Delete),
                Width = 24,
                Height = 24,
                Tag = AFDataEventType.PropertyTypeDelete,
                Image = Icon.FromResource("IxlaRia.Resources.propertytype_delete.ico", GetType().Assembly),
                ImagePosition = ButtonImagePosition.Overlay,
                Style = "toolBarButtonStyle"
            };

            btn_Delete.Click += onClick;

            // These Add calls alone set the left-to-right order: new, rename, change type, delete.
            this.Items.Add(new StackLayoutItem(btn_New, HorizontalAlignment.Left));
            this.Items.Add(new StackLayoutItem(btn_Rename, HorizontalAlignment.Left));
            this.Items.Add(new StackLayoutItem(btn_ChangeType, HorizontalAlignment.Left));
            this.Items.Add(new StackLayoutItem(btn_Delete, HorizontalAlignment.Left));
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
                // The cases do not follow the button order; that order does not matter, only that
                // every tag used above has a case.
                switch (eventType)
                {
                    case AFDataEventType.PropertyTypeDelete:
                        ViewModel.PropertyTypeDeleteCommand.Execute();
                        break;
                    case AFDataEventType.PropertyTypeChangeType:
                        ViewModel.PropertyTypeChangeTypeCommand.Execute();
                        break;
                    case AFDataEventType.PropertyTypeNew:
                        ViewModel.PropertyTypeNewCommand.Execute();
                        break;
                    case AFDataEventType.PropertyTypeRename:
                        ViewModel.PropertyTypeRenameCommand.Execute();
                        break;
                    // Any other event type does nothing here.
                    default:
                        break;
                }
            }
        }
    }
}
