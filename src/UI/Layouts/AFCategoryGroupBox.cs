/*
 * Builds a group box split vertically into a category tree above and a property tree below, both
 * driven by one shared AFCategoryViewModel. Update rebuilds the category tree from
 * ViewModel.Categories: each category becomes a root row, each of its elements a child row, and
 * each row's first value is a (name, child count) tuple. Selecting a category row runs
 * UpdateCategoryTreeGridViewSelectedRow, which records the selection on RCAbstract and the view
 * model and, for an element row, fills the property tree from that element's children. Expand and
 * collapse events copy the row state onto both the view-model item and the document's category.
 * Loading is deferred to LoadComplete, which refreshes the view model before the first Update.
 */
using System;
using System.Linq;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Controls;
using IxlaRia.UI.Types;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Rhino.ApplicationSettings;
using Rhino.UI.Controls;
using Divider = Rhino.UI.Controls.Divider;

namespace IxlaRia.UI.Layouts
{
    internal class AFCategoryGroupBox : GroupBox
    {
        #region Privates
        /// <summary>
        /// Kept as a field so OnLoadComplete can set its pixel Position once the box's real Height
        /// is known.
        /// </summary>
        private readonly Splitter _splitter;
        #endregion

        #region Constructors
        public AFCategoryGroupBox(AFCategoryViewModel viewModel)
        {
            // Assigned first because the toolbars and both tree views created below all receive
            // this same view model.
            ViewModel = viewModel;

            BackgroundColor = Colors.Transparent;
            Padding = new Padding(0);
            // The caption is the translated categories label followed by ": ".
            Text = IxlaRia.GetTranslationString(AF_Lang_Constant.CATEGORIES) + @": ";

            // Upper splitter panel: the toolbar is pinned to the top, and the category tree is
            // given the remaining height through the expand flag. A 4-pixel transparent divider
            // gives bottom spacing.
            StackLayout categoriesLayout = new StackLayout
            {
                BackgroundColor = Colors.Transparent,
                Padding = new Padding(4),
                Spacing = 0,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Items =
                {
                    new StackLayoutItem(new AFCategoryToolBar(ViewModel), VerticalAlignment.Top),
                    new StackLayoutItem(CategoryTreeGridView = new AFCTreeGridView(ViewModel) { DataContext = ViewModel }, VerticalAlignment.Stretch, true), new StackLayoutItem(new Divider { BackgroundColor = Colors.Transparent, Width = 0, Height = 4 }, HorizontalAlignment.Left)
                }
            };

            // UpdateSelection detaches and reattaches this handler by the same method reference,
            // so it must stay a named method rather than a lambda.
            CategoryTreeGridView.SelectedRowsChanged += OnCategoryTreeGridViewSelectedRowsChanged;
            CategoryTreeGridView.Expanded += OnCategoryTreeGridViewExpanded;
            CategoryTreeGridView.Collapsed += OnCategoryTreeGridViewCollapsed;

            // Lower splitter panel, mirroring the upper one with the property toolbar and property
            // tree but no bottom divider.
            StackLayout propertiesLayout = new StackLayout
            {
                BackgroundColor = Colors.Transparent,
                Padding = new Padding(4),
                Spacing = 0,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Items =
                {
                    new StackLayoutItem(new AFPropertyToolBar(ViewModel), VerticalAlignment.Top),
                    new StackLayoutItem(PropertyTreeGridView = new AFPropertyTreeGridView(ViewModel) { DataContext = ViewModel },
                        VerticalAlignment.Stretch, true)
                }
            };
            // Property selection only records the selected property name; it does not touch the
            // view model.
            PropertyTreeGridView.SelectedRowsChanged += OnPropertyTreeGridViewSelectedRowsChanged;

            GroupBox propertiesGroupBox = new GroupBox
            {
                Enabled = true,
                Content = propertiesLayout,
                Style = "groupBoxStyle"
            };
            // The caption of the property group box follows vm.PropertyLabel one way, so
            // view-model changes update the title but nothing is written back.
            propertiesGroupBox.BindDataContext(c => c.Text, (AFCategoryViewModel vm) => vm.PropertyLabel, DualBindingMode.OneWay);

            // Vertical orientation stacks Panel1 (categories) above Panel2 (properties). Each
            // panel keeps at least 100 pixels, and RelativePosition 0.5 centres the bar until
            // OnLoadComplete replaces it with a pixel position.
            _splitter = new Splitter
            {
                Panel1 = categoriesLayout,
                Panel2 = propertiesGroupBox,
                FixedPanel = SplitterFixedPanel.None,
                Orientation = Orientation.Vertical,
                Panel1MinimumSize = 100,
                Panel2MinimumSize = 100,
                SplitterWidth = 3,
                RelativePosition = 0.5
            };

            Style = "groupBoxStyle";
            Content = _splitter;

            // Data is loaded only here, after the control is loaded, rather than in the
            // constructor.
            LoadComplete += OnLoadComplete;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// CategoriesUpdate runs before Update so the rows are built from the refreshed Categories.
        /// The splitter is then set to half the box's height, e.g. a 600-pixel-high box puts the
        /// bar at 300.
        /// </summary>
        private void OnLoadComplete(object sender, EventArgs e)
        {
            ViewModel.CategoriesUpdate();

            _splitter.Position = Height / 2;

            Update();
        }
        /// <summary>
        /// Handles only rows whose first value is a (name, count) tuple, which Update gives to both
        /// category and element rows. It marks the view-model item expanded and mirrors the flag
        /// onto the document category. An AFException is shown to the user instead of propagating;
        /// other exceptions pass through.
        /// </summary>
        private void OnCategoryTreeGridViewExpanded(object sender, TreeGridViewItemEventArgs e)
        {
            try
            {
                if (e.Item is TreeGridItem item)
                {
                    // If a summary item
                    object value = ((object[])item.Values)[0];
                    if (value is Tuple<string, int> tuple)
                    {
                        AFUICEPItem aFItem = ViewModel.GetUICategory(tuple.Item1);
                        aFItem.IsExpanded = true;

                        // Unlocked categories are fetched directly by name. Locked ones are
                        // searched for in the full category list instead.
                        if (!aFItem.IsLocked) IxlaRia.IxlaRiaDoc.GetCategory(tuple.Item1).IsExpanded = true;
                        else
                        {
                            var lockedCategories = IxlaRia.IxlaRiaDoc.ListAllCategories();
                            // Any and FirstOrDefault use the same invariant, case-insensitive
                            // match, so lockedCategory is non-null inside this block. When nothing
                            // matches, the document is left unchanged.
                            if (lockedCategories.Any(c => c.Name.Equals(tuple.Item1, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                var lockedCategory = lockedCategories.FirstOrDefault(c => c.Name.Equals(tuple.Item1, StringComparison.InvariantCultureIgnoreCase));
                                lockedCategory.IsExpanded = true;
                            }
                        }
                    }
                }
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }
        /// <summary>
        /// Mirror of OnCategoryTreeGridViewExpanded, setting the flags to false. The two handlers
        /// must stay in step so the expanded state that Update reads back stays consistent.
        /// </summary>
        private void OnCategoryTreeGridViewCollapsed(object sender, TreeGridViewItemEventArgs e)
        {
            try
            {
                if (e.Item is TreeGridItem item)
                {
                    // If a summary item
                    object value = ((object[])item.Values)[0];
                    if (value is Tuple<string, int> tuple)
                    {
                        AFUICEPItem aFItem = ViewModel.GetUICategory(tuple.Item1);
                        aFItem.IsExpanded = false;

                        if (!aFItem.IsLocked) IxlaRia.IxlaRiaDoc.GetCategory(tuple.Item1).IsExpanded = false;
                        else
                        {
                            var lockedCategories = IxlaRia.IxlaRiaDoc.ListAllCategories();
                            if (lockedCategories.Any(c => c.Name.Equals(tuple.Item1, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                var lockedCategory = lockedCategories.FirstOrDefault(c => c.Name.Equals(tuple.Item1, StringComparison.InvariantCultureIgnoreCase));
                                lockedCategory.IsExpanded = false;
                            }
                        }
                    }
                }
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }
        /// <summary>
        /// Wraps the selection update so an AFException is displayed rather than escaping the
        /// event.
        /// </summary>
        private void OnCategoryTreeGridViewSelectedRowsChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateCategoryTreeGridViewSelectedRow();
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }
        /// <summary>
        /// Same wrapper for the property tree, around UpdatePropertyTreeGridViewSelectedRow.
        /// </summary>
        private void OnPropertyTreeGridViewSelectedRowsChanged(object sender, EventArgs e)
        {
            try
            {
                UpdatePropertyTreeGridViewSelectedRow();
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }
        #endregion

        #region Methods
        #endregion

        #region Internal Methods
        /// <summary>
        /// Handles three cases. With no selection, it clears SelectedCategoryName to "", clears
        /// SelectedCEPItem and empties the property tree. For a root row, it selects that category
        /// and empties the property tree. For a child row whose parent is a summary row, it selects
        /// the element and lists its properties. Any other row leaves all state as it was.
        /// </summary>
        internal void UpdateCategoryTreeGridViewSelectedRow()
        {
            try
            {
                if (CategoryTreeGridView.SelectedItem == null)
                {
                    RCAbstract.SelectedCategoryName = "";
                    ViewModel.SelectedCEPItem = null;
                    PropertyTreeGridView.DataStore = null;
                }
                else
                {
                    // A row counts as a summary row when its first value is the (name, count)
                    // tuple written by Update.
                    bool selectedRowIsSummary = CategoryTreeGridView.SelectedItem is TreeGridItem selected && ((object[])selected.Values)[0] is Tuple<string, int>;

                    if (selectedRowIsSummary)
                    {
                        TreeGridItem item = (TreeGridItem)CategoryTreeGridView.SelectedItem;

                        Tuple<string, int> itemSummaryValue = (Tuple<string, int>)((object[])item.Values)[0];

                        // Update creates category rows with no parent, so a null Parent identifies
                        // a category row.
                        if (item.Parent == null)
                        {
                            // Category is selected
                            AFUICEPItem category = ViewModel.GetUICategory(itemSummaryValue.Item1);

                            RCAbstract.SelectedCategoryName = category.Name;
                            ViewModel.SelectedCEPItem = category;
                            PropertyTreeGridView.DataStore = null;
                        }
                        else if (item.Parent is TreeGridItem parentItem && ((object[])parentItem.Values)[0] is Tuple<string, int> parentSummaryValue)
                        {
                            // Element or Multiple category is selected
                            AFUICEPItem category = ViewModel.GetUICategory(parentSummaryValue.Item1);
                            // The element is resolved inside its category by the row's own name,
                            // while the category comes from the parent row's name.
                            AFUICEPItem child = ViewModel.GetUIChild(category, itemSummaryValue.Item1);

                            // For a locked category, RCAbstract keeps its previous names, but
                            // SelectedCEPItem and the property rows below are still updated.
                            if (!category.IsLocked)
                            {
                                //Category name is added to Rhino global for Script Context
                                RCAbstract.SelectedCategoryName = category.Name;
                                RCAbstract.SelectedElementName = child.Name;
                            }

                            ViewModel.SelectedCEPItem = child;

                            // Each property row carries four values: name, type, (value, locked)
                            // and (category background colour, locked). Tag lists one key per
                            // value in the same order. Its Expanded flag is copied from the item.
                            TreeGridItemCollection propertyCollection = new TreeGridItemCollection();
                            foreach (AFUICEPItem uiaePropertyItem in child.Children)
                            {
                                TreeGridItem propertyItem = new TreeGridItem
                                {
                                    Values = new object[]
                                    {
                                    uiaePropertyItem.Name, uiaePropertyItem.PropertyType,
                                    new Tuple<object, bool>(uiaePropertyItem.PropertyValue, category.IsLocked),
                                    new Tuple<Kernel.Types.Colour.AFColour, bool>((Kernel.Types.Colour.AFColour)category.DisplayBackgroundColour, category.IsLocked)
                                    },
                                    Tag = new object[] { "DataSetName", "PropertyType", "Value", "Locked" },
                                    Expanded = uiaePropertyItem.IsExpanded
                                };
                                propertyCollection.Add(propertyItem);
                            }

                            // Assigning a fresh collection replaces every row the property tree
                            // showed before.
                            PropertyTreeGridView.DataStore = propertyCollection;
                        }
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// Records the name only when a row is selected and its first value is a string. Otherwise
        /// the previous SelectedPropertyName is kept.
        /// </summary>
        private void UpdatePropertyTreeGridViewSelectedRow()
        {
            try
            {
                TreeGridItem item = PropertyTreeGridView.SelectedItem as TreeGridItem;

                if (item != null && ((object[])item.Values)[0] is string selectedPropertyName)
                {
                    RCAbstract.SelectedPropertyName = selectedPropertyName;
                }
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// Rebuilds the whole category tree from ViewModel.Categories. For example, a category with
        /// three elements becomes a root row with first value (name, 3) and three child rows. Root
        /// rows reopen according to category.IsExpanded, which the expand and collapse handlers
        /// maintain, while child rows are always created collapsed.
        /// </summary>
        internal void Update()
        {
            TreeGridItemCollection categoryCollection = new TreeGridItemCollection();
            foreach (AFUICEPItem category in ViewModel.Categories)
            {
                FilterCollection<TreeGridItem> elementCollection = new FilterCollection<TreeGridItem>();
                foreach (AFUICEPItem element in category.Children)
                {
                    // An element row's count is the number of the element's own children, i.e. the
                    // properties shown when it is selected. The third value carries the parent
                    // category's background colour.
                    elementCollection.Add(new TreeGridItem { Expanded = false, Values = new object[] { new Tuple<string, int>(element.Name, element.Children.Count), new Tuple<Kernel.Types.Colour.AFColour, bool>((Kernel.Types.Colour.AFColour)element.Colour, category.IsLocked), new Tuple<Kernel.Types.Colour.AFColour, bool>((Kernel.Types.Colour.AFColour)category.DisplayBackgroundColour, category.IsLocked) }, Tag = new object[] { "DataSetName", "Colour", "Locked" } });
                }
                TreeGridItem categoryItem = new TreeGridItem(elementCollection, new Tuple<string, int>(category.Name, category.Children.Count), new Tuple<Kernel.Types.Colour.AFColour, bool>((Kernel.Types.Colour.AFColour)category.Colour, category.IsLocked), new Tuple<Kernel.Types.Colour.AFColour, bool>((Kernel.Types.Colour.AFColour)category.DisplayBackgroundColour, category.IsLocked)) { Tag = new object[] { "DataSetName", "Colour", "Locked" }, Expanded = category.IsExpanded };
                categoryCollection.Add(categoryItem);
            }

            CategoryTreeGridView.DataStore = categoryCollection;

            UpdateBindings(BindingUpdateMode.Source);
        }
        internal bool UpdateSelection(string name)
        {
            // Only the rows in the WPF grid's items are searched, matched by name with a
            // case-insensitive comparison in the current culture. Nothing is selected, and false
            // returned, when no row matches or the control is not an EtoDataGrid.
            if (CategoryTreeGridView.ControlObject is EtoDataGrid view)
            {
                // i tracks the position of each row in view.Items and is passed to SelectRow. For
                // example, a match on the third row selects row 2.
                int i = 0;
                foreach (TreeGridItem gridItem in view.Items)
                {
                    // The as-cast yields null for rows without a summary tuple, so those rows are
                    // skipped but still counted in i.
                    Tuple<string, int> itemSummaryValue = ((object[])gridItem.Values)[0] as Tuple<string, int>;
                    if (itemSummaryValue != null && itemSummaryValue.Item1.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The handler is detached around the programmatic select so the selection
                        // is not processed twice; the state update is then run directly once, and
                        // the handler is reattached before leaving the loop, even when the update
                        // throws.
                        CategoryTreeGridView.SelectedRowsChanged -= OnCategoryTreeGridViewSelectedRowsChanged;
                        try
                        {
                            CategoryTreeGridView.SelectRow(i);
                            UpdateCategoryTreeGridViewSelectedRow();
                        }
                        finally
                        {
                            CategoryTreeGridView.SelectedRowsChanged += OnCategoryTreeGridViewSelectedRowsChanged;
                        }
                        // Stops at the first match, so a later row with the same name is never
                        // selected.
                        return true;
                    }
                    i++;
                }
            }
            return false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set once in the constructor; the handlers and Update all use this instance.
        /// </summary>
        internal AFCTreeGridView CategoryTreeGridView { get; private set; }
        internal AFPropertyTreeGridView PropertyTreeGridView { get; private set; }
        internal AFCategoryViewModel ViewModel { get; private set; }
        #endregion
    }
}
