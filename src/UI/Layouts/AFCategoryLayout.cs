/*
 * Builds the category editing area as a horizontal stack that holds a splitter, with a category
 * group box on the left and a property-type group box on the right. Both group boxes are built
 * from the one AFCategoryViewModel passed in, so they share its state. A separate toolbar class
 * lays out nine icon buttons, each tagged with an AFDataEventType, and routes every click through
 * one handler that maps the tag to the matching command on the same kind of view model. On resize,
 * the layout reads back the current panel widths and stores their ratio as the splitter's relative
 * position.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Controls;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using System;

namespace IxlaRia.UI.Layouts
{
    /// <summary>
    /// Both group boxes receive the same view model instance, so anything one panel changes through
    /// it is visible to the other.
    /// </summary>
    public class AFCategoryLayout : StackLayout
    {
        #region Properties

        /// <summary>
        /// Assigned once in the constructor and never replaced, since the setter is private.
        /// </summary>
        public AFCategoryViewModel ViewModel { get; private set; }

        /// <summary>
        /// Kept as a field so OnSizeChanged can write a new RelativePosition after construction.
        /// </summary>
        private Splitter Splitter;
        internal AFCategoryGroupBox CategoryGroupBox { get; private set; }
        internal AFPropertyTypeGroupBox PropertyTypeGroupBox { get; private set; }

        #endregion Properties

        public AFCategoryLayout(AFCategoryViewModel viewModel) : base()
        {
            ViewModel = viewModel;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BackgroundColor = Colors.Transparent;

            Orientation = Orientation.Horizontal;

            // Eto's Padding takes left, top, right, bottom, so this leaves 8 pixels above the
            // splitter and 4 on the other sides.
            Padding = new Padding(4, 8, 4, 4);
            Spacing = 0;

            CategoryGroupBox = new AFCategoryGroupBox(ViewModel);
            PropertyTypeGroupBox = new AFPropertyTypeGroupBox(ViewModel);

            // FixedPanel None lets both panels grow with the layout, and RelativePosition 0.5
            // starts the divider in the middle. The minimum sizes stop a drag from shrinking the
            // left panel below 100 or the right panel below 250. For example, in a 600-pixel
            // splitter the divider starts near 300 and can move only between 100 and 350.
            Splitter = new Splitter()
            {
                Panel1 = CategoryGroupBox,
                Panel2 = PropertyTypeGroupBox,
                FixedPanel = SplitterFixedPanel.None,
                Orientation = Orientation.Horizontal,
                Panel1MinimumSize = 100,
                Panel2MinimumSize = 250,
                SplitterWidth = 3,
                RelativePosition = 0.5,

            };

            // Setting expand to true and VerticalAlignment.Stretch makes the splitter take all the
            // width and height of this stack instead of its own preferred size.
            Items.Add(new StackLayoutItem(Splitter, VerticalAlignment.Stretch, expand: true));
        }

        /// <summary>
        /// The ratio is stored before the base handler runs. The 3-pixel splitter bar is not
        /// counted in the sum. For example, widths of 150 and 450 give 150 / 600 = 0.25. The double
        /// cast prevents integer division, which would give 0.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The update is skipped while either width is zero or negative, which also keeps the
            // divisor above zero.
            if (CategoryGroupBox.Width > 0 && PropertyTypeGroupBox.Width > 0)
                Splitter.RelativePosition = (double)CategoryGroupBox.Width / (CategoryGroupBox.Width + PropertyTypeGroupBox.Width);
            base.OnSizeChanged(e);
        }
    }

    /// <summary>
    /// A horizontal row of category buttons and element buttons separated by a thin rule. It holds
    /// its own reference to the view model so that clicks can run commands on it.
    /// </summary>
    internal class AFCategoryToolBar : StackLayout
    {
        private AFCategoryViewModel ViewModel { get; set; }

        internal AFCategoryToolBar(AFCategoryViewModel viewModel) : base()
        {
            ViewModel = viewModel;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BackgroundColor = Colors.Transparent;

            Orientation = Orientation.Horizontal;

            Padding = new Padding(0, 0, 0, 4);
            Spacing = 0;

            // All nine buttons subscribe to this single delegate. The action that runs is chosen
            // later from the clicked button's Tag.
            EventHandler<EventArgs> handler = new EventHandler<EventArgs>(OnToolBarButtonClick);

            // Each button follows the same pattern: a translated tooltip keyed by an
            // AF_Lang_ToolBar value, an icon loaded from an embedded resource in this type's
            // assembly, a Tag naming its action, and the shared style and handler. Only this first
            // button uses ImagePosition.Above; the others use Overlay.
            Button categoryNew = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Category_New), Width = 24, Height = 24 };
            categoryNew.Tag = AFDataEventType.CategoryNew;
            categoryNew.Image = Icon.FromResource("IxlaRia.Resources.category_new.ico", this.GetType().Assembly);
            categoryNew.ImagePosition = ButtonImagePosition.Above;
            categoryNew.Style = "toolBarButtonStyle";
            categoryNew.Click += handler;

            Button categoryRename = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Category_Rename), Width = 24, Height = 24 };
            categoryRename.Tag = AFDataEventType.CategoryRename;
            categoryRename.Image = Icon.FromResource("IxlaRia.Resources.rename.ico", this.GetType().Assembly);
            categoryRename.ImagePosition = ButtonImagePosition.Overlay;
            categoryRename.Style = "toolBarButtonStyle";
            categoryRename.Click += handler;

            Button categoryChangeColour = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Category_ChangeColour), Width = 24, Height = 24 };
            categoryChangeColour.Tag = AFDataEventType.CategoryChangeColour;
            categoryChangeColour.Image = Icon.FromResource("IxlaRia.Resources.change_colour.ico", this.GetType().Assembly);
            categoryChangeColour.ImagePosition = ButtonImagePosition.Overlay;
            categoryChangeColour.Style = "toolBarButtonStyle";
            categoryChangeColour.Click += handler;

            Button categoryDelete = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Category_Delete), Width = 24, Height = 24 };
            categoryDelete.Tag = AFDataEventType.CategoryDelete;
            categoryDelete.Image = Icon.FromResource("IxlaRia.Resources.category_delete.ico", this.GetType().Assembly);
            categoryDelete.ImagePosition = ButtonImagePosition.Overlay;
            categoryDelete.Style = "toolBarButtonStyle";
            categoryDelete.Click += handler;

            // The order of these Items.Add calls sets the left-to-right order of the buttons.
            Items.Add(new StackLayoutItem(categoryNew, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(categoryRename, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(categoryChangeColour, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(categoryDelete, HorizontalAlignment.Left));

            // The three dividers form a transparent 2-pixel gap, a 1-pixel light grey line, and
            // another 2-pixel gap, which separates the category group from the element group.
            Items.Add(new StackLayoutItem(new Divider() { BackgroundColor = Colors.Transparent, Width = 2, Height = 20 }, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(new Divider() { BackgroundColor = Colors.LightGrey, Width = 1, Height = 20 }, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(new Divider() { BackgroundColor = Colors.Transparent, Width = 2, Height = 20 }, HorizontalAlignment.Left));

            Button elementAdd = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Element_Add), Width = 24, Height = 24 };
            elementAdd.Tag = AFDataEventType.ElementAdd;
            elementAdd.Image = Icon.FromResource("IxlaRia.Resources.element_add.ico", this.GetType().Assembly);
            elementAdd.ImagePosition = ButtonImagePosition.Overlay;
            elementAdd.Style = "toolBarButtonStyle";
            elementAdd.Click += handler;

            // This button reuses rename.ico, and the element colour button reuses
            // change_colour.ico, so only the Tag tells them apart from the category buttons.
            Button elementrRename = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Element_Rename), Width = 24, Height = 24 };
            elementrRename.Tag = AFDataEventType.ElementRename;
            elementrRename.Image = Icon.FromResource("IxlaRia.Resources.rename.ico", this.GetType().Assembly);
            elementrRename.ImagePosition = ButtonImagePosition.Overlay;
            elementrRename.Style = "toolBarButtonStyle";
            elementrRename.Click += handler;

            Button elementChangeColour = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Element_ChangeColour), Width = 24, Height = 24 };
            elementChangeColour.Tag = AFDataEventType.ElementChangeColour;
            elementChangeColour.Image = Icon.FromResource("IxlaRia.Resources.change_colour.ico", this.GetType().Assembly);
            elementChangeColour.ImagePosition = ButtonImagePosition.Overlay;
            elementChangeColour.Style = "toolBarButtonStyle";
            elementChangeColour.Click += handler;

            Button elementCopy = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Element_Copy), Width = 24, Height = 24 };
            elementCopy.Tag = AFDataEventType.ElementCopy;
            elementCopy.Image = Icon.FromResource("IxlaRia.Resources.element_copy.ico", this.GetType().Assembly);
            elementCopy.ImagePosition = ButtonImagePosition.Overlay;
            elementCopy.Style = "toolBarButtonStyle";
            elementCopy.Click += handler;

            Button elementRemove = new Button() { BackgroundColor = Colors.Transparent, ToolTip = IxlaRia.GetTranslationString(AF_Lang_ToolBar.Element_Remove), Width = 24, Height = 24 };
            elementRemove.Tag = AFDataEventType.ElementRemove;
            elementRemove.Image = Icon.FromResource("IxlaRia.Resources.element_remove.ico", this.GetType().Assembly);
            elementRemove.ImagePosition = ButtonImagePosition.Overlay;
            elementRemove.Style = "toolBarButtonStyle";
            elementRemove.Click += handler;

            Items.Add(new StackLayoutItem(elementAdd, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(elementrRename, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(elementChangeColour, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(elementCopy, HorizontalAlignment.Left));
            Items.Add(new StackLayoutItem(elementRemove, HorizontalAlignment.Left));
        }

        /// <summary>
        /// Senders that are not a Button, or whose Tag is not an AFDataEventType, are ignored. Tag
        /// values missing from the switch also do nothing. Each command is executed with no
        /// parameter.
        /// </summary>
        private void OnToolBarButtonClick(object sender, EventArgs e)
        {
            if (sender is Button button && button.Tag is AFDataEventType eventType)
            {
                switch (eventType)
                {
                    // The four category actions map one to one onto the view model's category
                    // commands.
                    case AFDataEventType.CategoryChangeColour: ViewModel.CategoryChangeColourCommand.Execute(); break;
                    case AFDataEventType.CategoryDelete: ViewModel.CategoryDeleteCommand.Execute(); break;
                    case AFDataEventType.CategoryNew: ViewModel.CategoryNewCommand.Execute(); break;
                    case AFDataEventType.CategoryRename: ViewModel.CategoryRenameCommand.Execute(); break;

                    // The five element actions map onto the element commands, so every tag set in
                    // the constructor has a case here.
                    case AFDataEventType.ElementAdd: ViewModel.ElementAddCommand.Execute(); break;
                    case AFDataEventType.ElementChangeColour: ViewModel.ElementChangeColourCommand.Execute(); break;
                    case AFDataEventType.ElementCopy: ViewModel.ElementCopyCommand.Execute(); break;
                    case AFDataEventType.ElementRemove: ViewModel.ElementRemoveCommand.Execute(); break;
                    case AFDataEventType.ElementRename: ViewModel.ElementRenameCommand.Execute(); break;
                }
            }
        }
    }
}
