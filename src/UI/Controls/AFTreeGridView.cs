/*
 * Shows a data set's table in an editable grid, with a filter strip and an evaluation strip above
 * it that line up with the columns. Update rebuilds the columns from the view model's DataTable
 * and adds one filter item and one evaluation item per column to the parent layout's strips, after
 * a corner panel. It then calls Filter, which turns each attribute's filter text into a DataView
 * RowFilter expression and passes the filtered, sorted rows to GenerateRows to fill the shared
 * ViewModel.Data store. WPF layout and scroll events keep the strips' widths and horizontal scroll
 * position matched to the grid, while grid events write column widths back to the data set
 * settings, toggle sorting and forward the selection to a view model command. The grid must
 * already sit inside an AFTreeGridViewLayout before Update, OnScrollChanged or OnLayoutUpdated
 * run, since they reach the strips through Parent.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Layouts;
using IxlaRia.UI.ViewModels;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PreferenceKey = IxlaRia.Kernel.Types.Preferences.AFPreferenceKey;
using Panel = Eto.Forms.Panel;
using TextAlignment = Eto.Forms.TextAlignment;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace IxlaRia.UI.Controls {
    /// <summary>
    /// Grid control bound to one tab page view model; it keeps no data of its own and reads and
    /// writes everything through ViewModel and its DataSet.
    /// </summary>
    internal class AFTreeGridView : TreeGridView {
        #region Properties

        /// <summary>
        /// Assigned once in the constructor; every handler, Update and Filter reach the data set,
        /// table, row store and row header width through it.
        /// </summary>
        internal AFTabPageContentViewModel ViewModel { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets grid options from the view model, including the row height from the data set
        /// settings, binds the control ID to the data set name and subscribes the grid events. When
        /// the native control is the WPF data grid, it also turns on row headers and hooks row
        /// loading and layout passes. Columns are not created here; Update does that.
        /// </summary>
        internal AFTreeGridView(AFTabPageContentViewModel viewModel) {
            // Init viewmodel.
            this.ViewModel = viewModel;

            // Propterties.
            this.AllowEmptySelection = false;
            this.AllowMultipleSelection = true;
            this.ShowHeader = true;
            // The grid and GenerateRows share this one store instance, so rows added to
            // ViewModel.Data are the rows the grid displays.
            this.DataStore = ViewModel.Data;
            this.GridLines = GridLines.Both;
            this.RowHeight = ViewModel.DataSet.Settings.RowHeight;
            this.Style = "AFTreeGridViewStyle";

            // Conserve DataSetName.
            this.BindDataContext(c => c.ID, (AFTabPageContentViewModel vm) => vm.DataSet.Name);

            // Attach events.
            AttachEvents();

            // WPF specific ops.
            EtoDataGrid eDG = this.ControlObject as EtoDataGrid;
            if(eDG != null) {
                // NaN lets WPF size the row header to its content, which the row numbers set in
                // OnLoadingRow rely on.
                eDG.RowHeaderWidth = double.NaN;
                eDG.HeadersVisibility = DataGridHeadersVisibility.All;
                // With virtualization, rows are prepared as they scroll into view, so LoadingRow
                // fires again and again and renumbers reused rows each time.
                eDG.EnableRowVirtualization = true;
                eDG.LoadingRow += OnLoadingRow;
                // Layout passes happen often, so OnLayoutUpdated is written to be rerun safely and
                // resizes the strips on each pass.
                eDG.LayoutUpdated += OnLayoutUpdated;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Depth-first search of the WPF visual tree below element. Each child is tested before its
        /// own subtree is searched, and the loop stops at the first ScrollViewer found. Children
        /// that are not UIElement are searched as null and yield nothing, and the result is null
        /// when the tree holds no ScrollViewer.
        /// </summary>
        private static ScrollViewer GetScrollViewer(UIElement element) {
            if(element == null) return null;

            ScrollViewer found = null;
            for(int i = 0; (i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(element)) && (found == null); i++) {
                ScrollViewer childScrollViewer = System.Windows.Media.VisualTreeHelper.GetChild(element, i)
                    as ScrollViewer;
                if(childScrollViewer != null)
                    found = childScrollViewer;
                else
                    found = GetScrollViewer(System.Windows.Media.VisualTreeHelper.GetChild(element, i) as UIElement);
            }
            return found;
        }

        /// <summary>
        /// Copies the grid's horizontal scroll offset, truncated to an int, into the view model. It
        /// then scrolls both strips of the parent layout to the same x, so the filter and
        /// evaluation controls stay above their columns. The vertical offset is not used; the
        /// strips only move sideways.
        /// </summary>
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e) {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null) {
                this.ViewModel.HorizontalScrollOffset = (int)scrollViewer.HorizontalOffset;
                AFTreeGridViewLayout parent = this.Parent as AFTreeGridViewLayout;
                parent.ScrollableFilterStackLayout.ScrollPosition =
                    new Eto.Drawing.Point(this.ViewModel.HorizontalScrollOffset, 0);
                parent.ScrollableEvalStackLayout.ScrollPosition =
                    new Eto.Drawing.Point(this.ViewModel.HorizontalScrollOffset, 0);
            }
        }

        /// <summary>
        /// Runs on every WPF layout pass. It works out the row header width for the corner panels,
        /// keeps exactly one ScrollChanged subscription, and resizes or hides each strip item to
        /// follow its column.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e) {
            bool startWithOffset = false;

            // The factor is -2 by default and -4 when the ShowIdAttribute preference is stored as
            // false; a missing or non-bool value keeps -2.
            int showIdAttributeCorrectionFactor = -2;
            if (IxlaRia.IxlaRiaDoc.TryGetPreferenceValue(PreferenceKey.ShowIdAttribute, out object result)) {
                if (result is bool) {
                    bool value = (bool)result;
                    if (!value) {
                        showIdAttributeCorrectionFactor = -4;
                    }
                }
            }
            EtoDataGrid eDG = this.ControlObject as EtoDataGrid;
            if (eDG != null) {
                // A zero offset means no row header space is reserved, so the corner width is 0
                // and the correction goes to the ID and parent placeholder panels instead.
                // Otherwise the correction goes to the corner: for an offset of 40 with the
                // preference false, RowHeaderWidth becomes 40 - 4 = 36, and the placeholder panels
                // use the plain width.
                if((int)eDG.CellsPanelHorizontalOffset == 0) {
                    this.ViewModel.RowHeaderWidth = (int)eDG.CellsPanelHorizontalOffset;
                    startWithOffset = false;
                } else {
                    this.ViewModel.RowHeaderWidth = (int)eDG.CellsPanelHorizontalOffset + showIdAttributeCorrectionFactor;
                    startWithOffset = true;
                }
                ScrollViewer scrollViewer = GetScrollViewer(eDG);
                if (scrollViewer != null) {
                    // Removing the handler before adding it keeps a single subscription, even
                    // though this method runs on every layout pass.
                    scrollViewer.ScrollChanged -= OnScrollChanged;
                    scrollViewer.ScrollChanged += OnScrollChanged;
                }
            }

            // Update filter and eval controls with column width.
            AFTreeGridViewLayout controlParent = this.Parent as AFTreeGridViewLayout;
            // Strip index 0 holds the corner panel added by Update, so column i maps to strip item
            // i + 1. Each strip must hold at least Columns.Count + 1 items, or the indexer throws.
            for (int i = 0; i < this.Columns.Count; i++) {
                StackLayoutItem filterItem = controlParent.FilterStackLayout.Items[i + 1];
                if(filterItem != null) {
                    AFColumnFilterLayout columnFilter = filterItem.Control as AFColumnFilterLayout;
                    if(columnFilter != null) {
                        if (this.Columns[i].Visible) {
                            // Filter controls are 2 narrower than their column, so a 120 wide
                            // column gets a 118 wide filter.
                            columnFilter.Width = this.Columns[i].Width - 2;
                        } else {
                            // Hidden columns hide their strip item; nothing in this method shows
                            // the item again if the column becomes visible.
                            columnFilter.Visible = false;
                        }
                    } else {
                        Panel panel = filterItem.Control as Panel;
                        if(panel != null) {
                            if (this.Columns[i].Visible) {
                                if (startWithOffset) {
                                    panel.Width = this.Columns[i].Width - 2;
                                } else {
                                    // Panels here are the ID and parent placeholders. With no row
                                    // header offset they also take the correction, so a 120 wide
                                    // column with factor -4 gives a 114 wide panel.
                                    panel.Width = this.Columns[i].Width - 2 + showIdAttributeCorrectionFactor;
                                }
                            } else {
                                panel.Visible = false;
                            }
                        }
                    }
                }
                // Applies the same sizing rules to the evaluation strip at the same index.
                StackLayoutItem evalItem = controlParent.EvalStackLayout.Items[i + 1];
                if (evalItem != null) {
                    AFColumnEvalLayout columnEval = evalItem.Control as AFColumnEvalLayout;
                    if (columnEval != null) {
                        if (this.Columns[i].Visible) {
                            columnEval.Width = this.Columns[i].Width - 2;
                        } else {
                            columnEval.Visible = false;
                        }
                    } else {
                        Panel panel = evalItem.Control as Panel;
                        if (panel != null) {
                            if (this.Columns[i].Visible) {
                                if (startWithOffset) {
                                    panel.Width = this.Columns[i].Width - 2;
                                } else {
                                    panel.Width = this.Columns[i].Width - 2 + showIdAttributeCorrectionFactor;
                                }
                            } else {
                                panel.Visible = false;
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Row headers show 1-based display positions, so the row at index 0 gets "1". Because the
        /// number comes from the current index, it follows sorting and filtering rather than the
        /// data.
        /// </summary>
        private void OnLoadingRow(object sender, DataGridRowEventArgs e) {
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// Toggles the clicked column's sort and reapplies the current filters. An AFException from
        /// the reload or from filtering, including a bad filter expression wrapped by Filter, is
        /// shown to the user instead of being thrown.
        /// </summary>
        private void OnColumnHeaderClick(object sender, GridColumnEventArgs e) {
            try {
                // Only editable data sets are reloaded; a locked or virtual set keeps its current
                // DataTable.
                if (!ViewModel.DataSet.IsLocked & !ViewModel.DataSet.IsVirtual) {
                    // Reload datatable.
                    ViewModel.DataTable = ViewModel.DataSet.GetDataTable();
                }

                // Sort dataset attribute depending on sort column direction. (Ascending or descending).
                Eto.Wpf.Forms.Cells.CustomCellHandler.Column column = (e.Column.ControlObject as Eto.Wpf.Forms.Cells.CustomCellHandler.Column);
                // The sort is set on the table loaded just above, and Filter is then called
                // without a reload. It therefore reads this same DefaultView, and its ToTable copy
                // keeps the new order.
                if (column != null) {
                    // A column with no sort or a descending sort becomes ascending; only an
                    // ascending column flips to descending. The sort string is the column ID plus
                    // a direction, such as "Width DESC".
                    if (column.SortDirection != null && column.SortDirection == ListSortDirection.Ascending) {
                        column.SortDirection = ListSortDirection.Descending;
                        ViewModel.DataTable.DefaultView.Sort = e.Column.ID + " DESC";
                    } else {
                        column.SortDirection = ListSortDirection.Ascending;
                        ViewModel.DataTable.DefaultView.Sort = e.Column.ID + " ASC";
                    }
                }

                // Filter view.
                Filter(reload: false);
            } catch (Kernel.Types.Exceptions.AFException exception) {
                IxlaRiaUtilities.DisplayAFException(exception);
            }
        }

        /// <summary>
        /// Unsubscribes the grid events before the base disposes the control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            DetachEvents();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unloading drops the grid event handlers, so AttachEvents has to run again if the control
        /// is loaded again.
        /// </summary>
        protected override void OnUnLoad(EventArgs e) {
            DetachEvents();
        }

        private void OnCellClick(object sender, GridCellMouseEventArgs e) {
        }

        /// <summary>
        /// The parameter is set before Execute so the command receives the selection as it is at
        /// the moment of the change.
        /// </summary>
        private void OnSelectedRowsChanged(object sender, EventArgs e) {
            ViewModel.DataSetSelectItemsCommand.CommandParameter = this.SelectedItems;
            ViewModel.DataSetSelectItemsCommand.Execute();
        }

        private void OnMouseDown(object sender, MouseEventArgs e) {
            TreeGridCell cell = this.GetCellAt(e.Location);
            if (e.Buttons == MouseButtons.Alternate && cell.Type == GridCellType.ColumnHeader) {
            }
        }

        /// <summary>
        /// Records the raw row header offset, with no correction factor, and stores the new width
        /// under the column ID. The ID equals the data column name, so Update reads the width back
        /// from ColumnWidthDict the next time it rebuilds the columns.
        /// </summary>
        private void OnColumnWidthChanged(object sender, GridColumnEventArgs e) {
            // Retreive RowheaderWidth. Display this width above the first column.
            EtoDataGrid eDG = this.ControlObject as EtoDataGrid;
            if(eDG != null) {
                this.ViewModel.RowHeaderWidth = (int)eDG.CellsPanelHorizontalOffset;
            }

            // Store column width in settings.
            if (this.ViewModel.DataSet.Settings.ColumnWidthDict.ContainsKey(e.Column.ID)) {
                this.ViewModel.DataSet.Settings.ColumnWidthDict[e.Column.ID] = e.Column.Width;
            } else {
                this.ViewModel.DataSet.Settings.ColumnWidthDict.Add(e.Column.ID, e.Column.Width);
            }
        }

        private void OnColumnOrderChanged(object sender, GridColumnEventArgs e) {
            
        }

        /// <summary>
        /// Builds a DataView RowFilter from every attribute's filter text, joins the clauses with
        /// AND, and hands the matching rows to GenerateRows. With reload true and an editable data
        /// set, it first fetches a fresh DataTable, which also drops any sort set on the old view.
        /// An EvaluateException raised by the expression is rethrown wrapped in an AFException.
        /// </summary>
        internal void Filter(bool reload) {
            try {
                if (!ViewModel.DataSet.IsLocked & !ViewModel.DataSet.IsVirtual & reload) {
                    // Reload datatable.
                    ViewModel.DataTable = ViewModel.DataSet.GetDataTable();
                }

                // Data view.
                DataView dataView = ViewModel.DataTable.DefaultView;

                // Clear filter.
                string filter = "";

                // Populate filter.
                foreach (string attributeName in ViewModel.DataSet.GetAttributeNames()) {
                    // Attributes with empty filter text add nothing. Text that does not parse as
                    // the attribute's type is skipped silently, so a partly typed number never
                    // breaks the expression.
                    AFAttribute attribute = ViewModel.DataSet.GetAttribute(attributeName);
                    // The operator is the enum description of FilterExpressionType, used as is for
                    // numeric and boolean types. For an integer attribute "Count" with filter "5"
                    // and an operator whose description is ">", this adds "[Count] > 5 AND ".
                    string filterOperator = attribute.FilterExpressionType.GetEnumDescription();
                    if (!string.IsNullOrEmpty(attribute.Filter)) {
                        switch(attribute.AttributeType) {
                            case AFAttributeType.Boolean:
                                if (bool.TryParse(attribute.Filter, out bool resultBool)) {
                                    // bool.ToString gives "True" or "False", which the expression
                                    // accepts as boolean literals.
                                    filter += "[" + attributeName + "] " + filterOperator + " " + resultBool.ToString() + " AND ";
                                }
                                break;
                            case AFAttributeType.Integer:
                                if (int.TryParse(attribute.Filter, out int resultInt)) {
                                    filter += "[" + attributeName + "] " + filterOperator + " " + resultInt.ToString() + " AND ";
                                }
                                break;
                            case AFAttributeType.Float:
                                // Parsing uses the current culture; only the literal written into
                                // the expression uses the invariant culture.
                                if (float.TryParse(attribute.Filter, out float resultFloat)) {
                                    // The value is written with the invariant culture, which the
                                    // RowFilter expression expects for numeric literals.
                                    filter += "[" + attributeName + "] " + filterOperator + " " + resultFloat.ToString(CultureInfo.InvariantCulture) + " AND ";
                                }
                                break;
                            case AFAttributeType.Double:
                                if (double.TryParse(attribute.Filter, out double resultDouble)) {
                                    filter += "[" + attributeName + "] " + filterOperator + " " + resultDouble.ToString(CultureInfo.InvariantCulture) + " AND ";
                                }
                                break;
                            case AFAttributeType.ObjectProperty:
                                // Only the bounding box properties are treated as numeric here;
                                // any other object property type adds no clause.
                                switch(attribute.ObjectProperty.ObjectPropertyType) {
                                    case AFObjectPropertyType.BoundingBoxMin:
                                    case AFObjectPropertyType.BoundingBoxMax:
                                    case AFObjectPropertyType.BoundingBoxLength:
                                    case AFObjectPropertyType.BoundingBoxDiagonal:
                                    case AFObjectPropertyType.BoundingBoxCenterX:
                                    case AFObjectPropertyType.BoundingBoxCenterY:
                                        if (double.TryParse(attribute.Filter, out double resultDoubleObjectProperty)) {
                                            filter += "[" + attributeName + "] " + filterOperator + " " + resultDoubleObjectProperty.ToString(CultureInfo.InvariantCulture) + " AND ";
                                        }
                                        break;
                                }
                                break;
                            case AFAttributeType.String:
                            case AFAttributeType.DateTime:
                                // Single quotes are doubled to escape them inside the quoted
                                // literal, so "O'Brien" with LIKE on "Name" becomes "[Name] LIKE
                                // '%O''Brien%' AND ". String and DateTime filters ignore the
                                // operator description and support only LIKE, a contains match,
                                // and EQUALS; any other expression type adds nothing.
                                string escapedFilter = attribute.Filter.Replace("'", "''");
                                switch (attribute.FilterExpressionType) {
                                    case AFFilterExpressionType.LIKE:
                                        filter += "[" + attributeName + "] LIKE '%" + escapedFilter + "%' AND ";
                                        break;
                                    case AFFilterExpressionType.EQUALS:
                                        filter += "[" + attributeName + "] = '" + escapedFilter + "' AND ";
                                        break;
                                }
                                break;
                            case AFAttributeType.Category:
                                // Category attributes never add a filter clause.
                                break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(filter)) {
                    // Strips the trailing " AND " of 5 characters. When every filter is empty, the
                    // RowFilter on the view is cleared.
                    dataView.RowFilter = filter.Substring(0, filter.Length - 5);
                } else {
                    dataView.RowFilter = "";
                }

                // ToTable copies only the rows that pass RowFilter, in the view's sort order, so
                // the store reflects both the filter and the sort.
                GenerateRows(dataView.ToTable());
            } catch (Kernel.Types.Exceptions.AFException afException) {
                // AFException passes through unchanged, so callers deal with one exception type.
                throw;
            } catch (EvaluateException evalException) {
                throw new Kernel.Types.Exceptions.AFException(evalException); 
            }
        }

        /// <summary>
        /// Subscribes all grid-level handlers. Calling it twice without DetachEvents in between
        /// would run each handler twice per event.
        /// </summary>
        internal void AttachEvents() {
            this.CellClick += OnCellClick;
            this.SelectedRowsChanged += OnSelectedRowsChanged;
            this.ColumnHeaderClick += OnColumnHeaderClick;
            this.MouseDown += OnMouseDown;
            this.ColumnWidthChanged += OnColumnWidthChanged;
            this.ColumnOrderChanged += OnColumnOrderChanged;
        }

        /// <summary>
        /// Counterpart of AttachEvents, used by Dispose and OnUnLoad; the WPF LoadingRow and
        /// LayoutUpdated handlers are not part of this pair.
        /// </summary>
        internal void DetachEvents() {
            this.CellClick -= OnCellClick;
            this.SelectedRowsChanged -= OnSelectedRowsChanged;
            this.ColumnHeaderClick -= OnColumnHeaderClick;
            this.MouseDown -= OnMouseDown;
            this.ColumnWidthChanged -= OnColumnWidthChanged;
            this.ColumnOrderChanged -= OnColumnOrderChanged;
        }

        /// <summary>
        /// Rebuilds all columns and both strips from the current DataTable, then filters with a
        /// reload. The parent must be an AFTreeGridViewLayout. ArgumentNullException and
        /// KeyNotFoundException are wrapped in AFException so callers handle one type.
        /// </summary>
        internal void Update() {
            try {
                Columns.Clear();

                // Strings.
                string ID = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                string PARENT = IxlaRia.GetTranslationString(AF_Lang_Constant.PARENT);

                AFTreeGridViewLayout parent = this.Parent as AFTreeGridViewLayout;
                // Both strips are cleared together because OnLayoutUpdated indexes them in step
                // with Columns.
                parent.FilterStackLayout.Items.Clear();
                parent.EvalStackLayout.Items.Clear();
                
                // Initially transparent row header and id column.
                Panel filterCornerPanel = new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent };
                // The two corner panels follow RowHeaderWidth through the bindings below.
                // OnLayoutUpdated and OnColumnWidthChanged resize them just by setting that
                // property.
                Panel evalCornerPanel = new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent };

                // Init filter corner panel.
                filterCornerPanel.Bind(c => c.Width,
                    Binding.Property(this.ViewModel, (AFTabPageContentViewModel vm) => vm.RowHeaderWidth)
                );
                evalCornerPanel.Bind(c => c.Width,
                    Binding.Property(this.ViewModel, (AFTabPageContentViewModel vm) => vm.RowHeaderWidth)
                );

                parent.FilterStackLayout.Items.Add(new StackLayoutItem(filterCornerPanel));
                parent.EvalStackLayout.Items.Add(new StackLayoutItem(evalCornerPanel));

                // Every column should add one item to each strip, keeping the i + 1 indexing in
                // OnLayoutUpdated. The parent column and an ObjectProperty attribute outside the
                // listed types add placeholder panels.
                foreach (System.Data.DataColumn dataColumn in ViewModel.DataTable.Columns) {
                    // Init column width.
                    int columnWidth = 100;
                    // A stored width is truncated, so 152.7 gives 152; without a stored width it
                    // is 100. MinWidth and MaxWidth below keep later user resizing between 100 and
                    // 1000.
                    if(ViewModel.DataSet.Settings.ColumnWidthDict.TryGetValue(dataColumn.ColumnName, out double width)) {
                        columnWidth = (int)width;
                    }

                    // Everytimes.
                    GridColumn column = new GridColumn {
                        Editable = true,
                        HeaderTextAlignment = TextAlignment.Left,
                        Width = columnWidth,
                        HeaderText = dataColumn.ColumnName,
                        MinWidth = 100,
                        MaxWidth = 1000,
                        ID = dataColumn.ColumnName,
                        Sortable = true
                    };

                    // Locked or virtual data sets get read-only columns, matching Filter and the
                    // header click, which also leave such sets unreloaded.
                    if (ViewModel.DataSet.IsLocked | ViewModel.DataSet.IsVirtual) {
                        column.Editable = false;
                    }

                    // If attribute.
                    if (ViewModel.DataSet.ContainsAttribute(dataColumn.ColumnName)) {
                        // Every attribute column gets a filter control, and each cell receives the
                        // data set and attribute it edits. Double, float, integer and bounding box
                        // columns get the evaluation control. Boolean, string, date time, category
                        // and other object property columns get a transparent placeholder, so the
                        // strip index stays aligned.
                        AFAttribute attribute = ViewModel.DataSet.GetAttribute(dataColumn.ColumnName);

                        // Add column filter.
                        AFColumnFilterLayout filter = new AFColumnFilterLayout(attribute, this);
                        parent.FilterStackLayout.Items.Add(new StackLayoutItem(filter));

                        // Add column eval panels.
                        AFColumnEvalLayout eval = new AFColumnEvalLayout(ViewModel.DataSet, attribute);

                        // Add attribute ref in datacolumn and display control in column.
                        switch (attribute.AttributeType) {
                            case AFAttributeType.Boolean:
                                AFBooleanCell boolCell = new AFBooleanCell();
                                boolCell.ViewModel.DataSet = ViewModel.DataSet;
                                boolCell.ViewModel.Attribute = attribute;
                                column.DataCell = boolCell;
                                
                                // No eval for boolean.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent }));
                                break;
                            case AFAttributeType.Double:
                                AFDoubleCell doubleCell = new AFDoubleCell();
                                doubleCell.ViewModel.DataSet = ViewModel.DataSet;
                                doubleCell.ViewModel.Attribute = attribute;
                                column.DataCell = doubleCell;

                                // Add eval custom.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(eval));
                                break;
                            case AFAttributeType.Float:
                                AFFloatCell floatCell = new AFFloatCell();
                                floatCell.ViewModel.DataSet = ViewModel.DataSet;
                                floatCell.ViewModel.Attribute = attribute;
                                column.DataCell = floatCell;

                                // Add eval custom.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(eval));
                                break;
                            case AFAttributeType.Integer:
                                AFIntegerCell integerCell = new AFIntegerCell();
                                integerCell.ViewModel.DataSet = ViewModel.DataSet;
                                integerCell.ViewModel.Attribute = attribute;
                                column.DataCell = integerCell;

                                // Add eval custom.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(eval));
                                break;
                            case AFAttributeType.String:
                                AFStringCell stringCell = new AFStringCell();
                                stringCell.ViewModel.DataSet = ViewModel.DataSet;
                                stringCell.ViewModel.Attribute = attribute;
                                column.DataCell = stringCell;

                                // No eval for string.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent }));
                                break;
                            case AFAttributeType.DateTime:
                                AFDateTimeCell timeCell = new AFDateTimeCell();
                                timeCell.ViewModel.DataSet = ViewModel.DataSet;
                                timeCell.ViewModel.Attribute = attribute;
                                column.DataCell = timeCell;

                                // No eval for date time.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent }));
                                break;
                            case AFAttributeType.ObjectProperty:
                                switch (attribute.ObjectProperty.ObjectPropertyType) {
                                    case AFObjectPropertyType.BoundingBoxMin:
                                    case AFObjectPropertyType.BoundingBoxMax:
                                    case AFObjectPropertyType.BoundingBoxLength:
                                    case AFObjectPropertyType.BoundingBoxDiagonal:
                                    case AFObjectPropertyType.BoundingBoxCenterX:
                                    case AFObjectPropertyType.BoundingBoxCenterY:
                                        AFDoubleCell objectPropertyDoubleCell = new AFDoubleCell();
                                        objectPropertyDoubleCell.ViewModel.DataSet = ViewModel.DataSet;
                                        objectPropertyDoubleCell.ViewModel.Attribute = attribute;
                                        column.DataCell = objectPropertyDoubleCell;

                                        // Populate eval panels.
                                        parent.EvalStackLayout.Items.Add(new StackLayoutItem(eval));
                                        break;
                                    default:
                                        parent.EvalStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent }));
                                        break;
                                }
                                break;
                            case AFAttributeType.Category:
                                AFCategoryCell categoryCell = new AFCategoryCell();
                                categoryCell.ViewModel.Attribute = attribute;
                                categoryCell.ViewModel.DataSet = ViewModel.DataSet;
                                column.DataCell = categoryCell;

                                // No eval for category.
                                parent.EvalStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent }));
                                break;
                        }

                        // Add custom header for attributes.
                        Eto.Wpf.Forms.Cells.CustomCellHandler.Column wpfColumn = column.ControlObject as Eto.Wpf.Forms.Cells.CustomCellHandler.Column;
                        // On WPF the column header is replaced by a custom control for the
                        // attribute, and the style stretches the header so that control fills the
                        // column width.
                        if(wpfColumn != null) {
                            UI.Controls.Windows.AFGridViewHeader header =
                                new Windows.AFGridViewHeader(ViewModel.DataSet, attribute);
                            wpfColumn.HeaderStyle = new Style {
                                TargetType = typeof(DataGridColumnHeader),
                                Setters = {
                                    new Setter {
                                        Property = FrameworkElement.HorizontalAlignmentProperty,
                                        Value = HorizontalAlignment.Stretch
                                    },
                                    new Setter {
                                        Property = System.Windows.Controls.Control.HorizontalContentAlignmentProperty,
                                        Value = HorizontalAlignment.Stretch
                                    }
                                }
                            };
                            wpfColumn.Header = header;
                        }

                    } else if (dataColumn.ColumnName.Equals(ID)) { //Else no attribute in dataset. Would be ID or parent Id, cast as String.
                        // Reached when the column name equals the translated ID name, compared
                        // ordinally and case-sensitively; the ID and parent columns are in the
                        // table but are not data set attributes. The ID column is always read
                        // only.
                        AFStringCell stringCell = new AFStringCell();
                        column.DataCell = stringCell;
                        column.Editable = false;

                        // Show or hide id attribute depending on preferences.
                        if(IxlaRia.IxlaRiaDoc.TryGetPreferenceValue(PreferenceKey.ShowIdAttribute, out object result) && result is bool) {
                            // The column and both strip panels follow the ShowIdAttribute
                            // preference when it is stored as a bool; otherwise the ID column is
                            // shown. The placeholder panels are 1 narrower than the column, for
                            // example 99 for the default width of 100.
                            bool value = (bool)result;
                            column.Visible = value;

                            Panel idPanel = new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent, Width = columnWidth - 1 };
                            Panel idEvalPanel = new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent, Width = columnWidth - 1 };

                            // Add panel for eval and filter.
                            if (!value) {
                                idPanel.Visible = false;
                                idEvalPanel.Visible = false;
                            }

                            parent.FilterStackLayout.Items.Add(new StackLayoutItem(idPanel));
                            parent.EvalStackLayout.Items.Add(new StackLayoutItem(idEvalPanel));
                        } else {
                            Panel idPanel = new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent, Width = columnWidth - 1 };
                            Panel idEvalPanel = new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent, Width = columnWidth - 1 };

                            column.Visible = true;
                            idPanel.Visible = true;
                            idEvalPanel.Visible = true;

                            parent.FilterStackLayout.Items.Add(new StackLayoutItem(idPanel));
                            parent.EvalStackLayout.Items.Add(new StackLayoutItem(idEvalPanel));
                        }
                    } else if (dataColumn.ColumnName.Equals(PARENT)) {// Parent id column, read only and hidden.
                        // The parent column stays in the grid but is hidden and read only. Its
                        // hidden placeholders keep the strip index of later columns in step.
                        AFStringCell stringCell = new AFStringCell();
                        column.DataCell = stringCell;
                        column.Editable = false;
                        column.Visible = false;
                        parent.FilterStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent, Visible = false }));
                        parent.EvalStackLayout.Items.Add(new StackLayoutItem(new Panel { BackgroundColor = Eto.Drawing.Colors.Transparent, Visible = false }));
                    }
                    // Finally add column to tree gridview.
                    this.Columns.Add(column);
                }

                // Add placeholder for vertical scrollbar.
                parent.FilterStackLayout.Items.Add(new StackLayoutItem(new Panel { Width = 24 }));

                // Filter with newly created column and datatable reload.
                Filter(reload: true);
            } catch (Kernel.Types.Exceptions.AFException afException) {
                throw;
            } catch (ArgumentNullException argNullException) {
                throw new Kernel.Types.Exceptions.AFException(argNullException);
            } catch (KeyNotFoundException keyException) {
                throw new Kernel.Types.Exceptions.AFException(keyException);
            }
        }

        /// <summary>
        /// Replaces the contents of the shared store with one flat item per table row; Parent is
        /// null, so no rows nest. Each item holds the row's values as an object array in column
        /// order. Its Tag holds a column name array shared by every item, so a value can be matched
        /// to its column by position.
        /// </summary>
        private void GenerateRows(DataTable dataTable) {
            // Clear store.
            ViewModel.Data.Clear();

            // Get dataset keys.
            string[] keys = dataTable.Columns.Cast<DataColumn>().Select(x => x.ColumnName).ToArray();

            // Populate store.
            foreach (DataRow row in dataTable.Rows) {
                // Treegriditem elements are object[].
                TreeGridItem treeGridItem = new TreeGridItem {
                    Values = row.ItemArray,
                    Tag = keys,
                    Parent = null,
                };
                ViewModel.Data.Add(treeGridItem);
            }
            // Reassigning the store and updating the bindings makes the grid redraw with the new
            // rows.
            DataStore = ViewModel.Data;
            UpdateBindings();
        }

        #endregion
    }
}
