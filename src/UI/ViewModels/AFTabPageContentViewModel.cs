/*
 * Holds the state a data set tab page binds to. This includes theme colours from Rhino's
 * appearance settings, fonts for two toggle layouts, text and colours derived from the current
 * data set and data table, and the footer's row selection text. Assigning DataSet fills in its
 * name, tooltip, colours, filter, layer and toggle styles in one step, and assigning DataTable
 * sets the record count label. The tracking, user strings and rename commands first put the
 * current data set name in RCAbstract.SelectedDataSetName and then hand over to RCCalling.
 * UpdateFooter takes the tree grid layout and describes which rows are selected.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Layouts;
using Eto.Drawing;
using Eto.Forms;
using Rhino.ApplicationSettings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static IxlaRia.IxlaRia;

namespace IxlaRia.UI.ViewModels
{
    public class AFTabPageContentViewModel : ViewModelBase
    {
        #region Controls

        public Command DataSetChangeColourCommand { get; }
        public Command DataSetRenameCommand { get; }
        public Command DataSetSelectItemsCommand { get; }
        public Command DataSetSetTrackingCommand { get; }
        public Command DataSetPopulateUserStringsCommand { get; }
        #endregion Controls

        #region Properties

        public Color NormalBorderColor { get { return normalBorderColor; } set { normalBorderColor = value; NotifyPropertyChanged("NormalBorderColor"); } }
        public Color PanelBackgroundColor { get { return panelBackgroundColor; } set { panelBackgroundColor = value; NotifyPropertyChanged("PanelBackgroundColor"); } }
        public Color MouseOverControlStartColor { get { return mouseOverControlStartColor; } set { mouseOverControlStartColor = value; NotifyPropertyChanged("MouseOverControlStartColor"); } }

        public Color ToggleObjectTrackingLayoutBackgroundColor { get { return toggleObjectTrackingLayoutBackgroundColor; } set { toggleObjectTrackingLayoutBackgroundColor = value; NotifyPropertyChanged("ToggleObjectTrackingLayoutBackgroundColor"); } }
        public Color TogglePopulateUserStringsLayoutBackgroundColor { get { return togglePopulateUserStringsLayoutBackgroundColor; } set { togglePopulateUserStringsLayoutBackgroundColor = value; NotifyPropertyChanged("TogglePopulateUserStringsLayoutBackgroundColor"); } }
        public Font ToggleLayoutFontBold { get { return toggleLayoutFontBold; } set { toggleLayoutFontBold = value; NotifyPropertyChanged("ToggleLayoutFontBold"); } }
        public Font ToggleLayoutFontNone { get { return toggleLayoutFontNone; } set { toggleLayoutFontNone = value; NotifyPropertyChanged("ToggleLayoutFontNone"); } }
        public Font ToggleObjectTrackingLayoutFont { get { return toggleObjectTrackingLayoutFont; } set { toggleObjectTrackingLayoutFont = value; NotifyPropertyChanged("ToggleObjectTrackingLayoutFont"); } }
        public Font TogglePopulateUserStringsLayoutFont { get { return togglePopulateUserStringsLayoutFont; } set { togglePopulateUserStringsLayoutFont = value; NotifyPropertyChanged("TogglePopulateUserStringsLayoutFont"); } }

        public bool IsUIUpdate { get { return isUIUpdate; } set { isUIUpdate = value; NotifyPropertyChanged("IsUIUpdate"); } }

        public string DataSetName { get { return dataSetName; } set { dataSetName = value; NotifyPropertyChanged("DataSetName"); } }
        public string DataSetNameToolTip { get { return dataSetNameToolTip; } set { dataSetNameToolTip = value; NotifyPropertyChanged("DataSetNameToolTip"); } }
        public string RecordProperty { get { return recordProperty; } set { recordProperty = value; NotifyPropertyChanged("RecordProperty"); } }
        public string DataSetFilter { get { return dataSetFilter; } set { dataSetFilter = value; NotifyPropertyChanged("DataSetFilter"); } }
        /// <summary>
        /// A non-null data set rewrites every derived display property before the final DataSet
        /// notification. Null raises only that notification, so the derived properties keep the
        /// previous data set's values.
        /// </summary>
        public AFDataSet DataSet
        {
            get { return dataSet; }
            set
            {
                dataSet = value;
                if (dataSet != null)
                {
                    // The label gets a shortened name, while the tooltip below carries the full
                    // one.
                    DataSetName = DataSet.Name.Truncate(12, "…");
                    DataSetNameToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.DataSetNameLayoutToolTip) + " '" + DataSet.Name + "'";
                    DataSetColour = (Color)dataSet.Settings.Colour;
                    DataSetClientColour = (Color)dataSet.ClientColour;
                    DataSetFilter = dataSet.Settings.ObjectFilter.ToString();
                    // Rhino's layer table returns null when no layer has this index. In that case
                    // the translated none text and a transparent swatch are shown.
                    var layer = IxlaRiaDoc.RhinoDocument.Layers.FindIndex(DataSet.LayerIndex);
                    if (layer != null)
                    {
                        LayerName = layer.Name;
                        LayerColour = Color.FromArgb(layer.Color.ToArgb());
                    }
                    else
                    {
                        LayerName = IxlaRia.GetTranslationString(AF_Lang_Constant.none);
                        LayerColour = Colors.Transparent;
                    }

                    // The toggle styles rely on MouseOverControlStartColor and the two fonts made
                    // in the constructor. A tracking data set shows its toggle highlighted and
                    // bold; otherwise it is transparent and regular.
                    if (dataSet.IsTracking)
                    {
                        ToggleObjectTrackingLayoutBackgroundColor = MouseOverControlStartColor;
                        ToggleObjectTrackingLayoutFont = ToggleLayoutFontBold;
                    }
                    else
                    {
                        ToggleObjectTrackingLayoutBackgroundColor = Colors.Transparent;
                        ToggleObjectTrackingLayoutFont = ToggleLayoutFontNone;
                    }

                    // The user strings toggle follows the same rule, keyed on
                    // Settings.HasUserStrings.
                    if (dataSet.Settings.HasUserStrings)
                    {
                        TogglePopulateUserStringsLayoutBackgroundColor = MouseOverControlStartColor;
                        TogglePopulateUserStringsLayoutFont = ToggleLayoutFontBold;
                    }
                    else
                    {
                        TogglePopulateUserStringsLayoutBackgroundColor = Colors.Transparent;
                        TogglePopulateUserStringsLayoutFont = ToggleLayoutFontNone;
                    }
                }
                NotifyPropertyChanged("DataSet");
            }
        }

        public DataTable DataTable
        {
            get { return dataTable; }
            set
            {
                dataTable = value;
                if (dataTable != null)
                {
                    // For example, a table with 250 rows yields the translated Records text
                    // followed by ": 250". A null table leaves RecordProperty unchanged.
                    RecordProperty = IxlaRia.GetTranslationString(AF_Lang_Constant.Records) + ": " + DataTable.Rows.Count.ToString();
                }
                NotifyPropertyChanged("DataTable");
            }
        }

        public TreeGridItemCollection Data { get { return data; } set { data = value; NotifyPropertyChanged("Data"); } }
        public int SelectedItem { get { return selectedItem; } set { selectedItem = value; NotifyPropertyChanged("SelectedItem"); } }
        public string RowSelectionText { get { return rowSelectionText; } set { rowSelectionText = value; NotifyPropertyChanged("RowSelectionText"); } }
        public string LayerName { get { return layerName; } set { layerName = value; NotifyPropertyChanged("LayerName"); } }
        public Color LayerColour { get { return layerColour; } set { layerColour = value; NotifyPropertyChanged("LayerColour"); } }
        public Color DataSetColour { get { return dataSetColour; } set { dataSetColour = value; NotifyPropertyChanged("DataSetColour"); } }
        public Color DataSetClientColour { get { return dataSetClientColour; } set { dataSetClientColour = value; NotifyPropertyChanged("DataSetClientColour"); } }
        internal string FilterAttributeName { get { return filterAttributeName; } set { filterAttributeName = value; NotifyPropertyChanged("FilterAttributeName"); } }
        /// <summary>
        /// Non-empty values are trimmed, so "  wall " is stored as "wall" and whitespace-only input
        /// becomes an empty string. Null and empty values are stored as given.
        /// </summary>
        internal string FilterText { get { return filterText; } set { if (!string.IsNullOrEmpty(value)) filterText = value.Trim(); else filterText = value; NotifyPropertyChanged("FilterText"); } }

        public int RowHeaderWidth { get { return rowHeaderWidth; } set { rowHeaderWidth = value; NotifyPropertyChanged("RowHeaderWidth"); } }
        public int HorizontalScrollOffset { get { return horizontalScrollOffset; } set { horizontalScrollOffset = value; NotifyPropertyChanged("HorizontalScrollOffset"); } }
        #endregion Properties

        #region Variables

        private Color normalBorderColor;
        private Color panelBackgroundColor;
        private Color mouseOverControlStartColor;
        private Color toggleObjectTrackingLayoutBackgroundColor;
        private Color togglePopulateUserStringsLayoutBackgroundColor;
        private Font toggleLayoutFontBold;
        private Font toggleLayoutFontNone;
        private Font toggleObjectTrackingLayoutFont;
        private Font togglePopulateUserStringsLayoutFont;
        private string dataSetName;
        private string dataSetNameToolTip;
        private string recordProperty;
        private string dataSetFilter;
        private AFDataSet dataSet;
        private DataTable dataTable;
        private TreeGridItemCollection data;
        private int selectedItem;
        private string rowSelectionText;
        private string layerName;
        private string filterAttributeName;
        private string filterText;
        private int rowHeaderWidth;
        private int horizontalScrollOffset;
        private bool isUIUpdate = false;
        /// <summary>
        /// These colours start transparent, so the swatches show nothing until a data set is
        /// assigned.
        /// </summary>
        private Color layerColour = Colors.Transparent;
        private Color dataSetColour = Colors.Transparent;
        private Color dataSetClientColour = Colors.Transparent;
        #endregion Variables

        #region Constructors

        public AFTabPageContentViewModel()
        {
            // Rhino's paint colours are converted to Eto colours through their ARGB value.
            NormalBorderColor = Color.FromArgb(AppearanceSettings.GetPaintColor(PaintColor.NormalBorder).ToArgb());
            PanelBackgroundColor = Color.FromArgb(AppearanceSettings.GetPaintColor(PaintColor.PanelBackground).ToArgb());
            MouseOverControlStartColor = Color.FromArgb(AppearanceSettings.GetPaintColor(PaintColor.MouseOverControlStart).ToArgb());
            Data = new TreeGridItemCollection();
            // The label is created only to read the platform's default font family and size, from
            // which the bold and regular toggle fonts are made.
            var label = new Label();
            ToggleLayoutFontBold = new Font(label.Font.Family, label.Font.Size, FontStyle.Bold);
            ToggleLayoutFontNone = new Font(label.Font.Family, label.Font.Size, FontStyle.None);



            DataSetChangeColourCommand = new Command();
            DataSetChangeColourCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetChangeColor();
            };

            DataSetSelectItemsCommand = new Command();
            DataSetSelectItemsCommand.Executed += (s, e) =>
            {
                // The parameter must be an enumerable of objects. Only TreeGridItems whose first
                // column parses as a Guid contribute ids; every other entry is skipped.
                if (s is Command command && command.CommandParameter is IEnumerable<object> parameters)
                {
                    // The app state is moved from LISTEN to SUSPEND while the selection changes.
                    // At the end it is set to LISTEN whatever it was before.
                    if (IxlaRiaDoc.RhinoAppState.GetState() == AFEventState.LISTEN)
                    {
                        IxlaRiaDoc.RhinoAppState.SetState(AFEventState.SUSPEND);
                    }
                    IxlaRiaDoc.RhinoDocument.Objects.UnselectAll();
                    List<Guid> ids = new List<Guid>();
                    for (int i = 0; i < parameters.Count(); i++)
                    {
                        if (parameters.ElementAt(i) is TreeGridItem item)
                        {

                            // Get and test the value
                            if (Guid.TryParse(item.GetValue(0)?.ToString(), out Guid guid))
                            {
                                ids.Add(guid);
                            }
                        }
                    }

                    // Each id that matches a group is expanded into the ids of all objects in that
                    // group, so selecting a group row selects its members. The group id itself
                    // stays in the list.
                    var groups = IxlaRiaDoc.RhinoDocument.Groups.Where(g => ids.Any(id => g.Id == id));
                    foreach (var group in groups)
                    {
                        foreach (var item in IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(group.Index))
                        {
                            ids.Add(item.Id);
                        }
                    }

                    // The views are redrawn so the new selection appears in the viewports.
                    IxlaRiaDoc.RhinoDocument.Objects.Select(ids);
                    IxlaRiaDoc.RhinoDocument.Views.Redraw();
                    IxlaRiaDoc.RhinoAppState.SetState(AFEventState.LISTEN);
                }
            };

            DataSetSetTrackingCommand = new Command();
            DataSetSetTrackingCommand.Executed += (s, e) =>
            {
                // This handler reads DataSet.Name, so DataSet must be set before the command
                // executes; otherwise a NullReferenceException follows. The name and the
                // IsUIUpdate flag travel through static members, so both are assigned just before
                // the RCCalling call.
                RCAbstract.SelectedDataSetName = DataSet.Name;
                RCDataSetTracking.IsUIUpdate = IsUIUpdate;
                RCCalling.DataSetSetTracking();
            };

            DataSetPopulateUserStringsCommand = new Command();
            DataSetPopulateUserStringsCommand.Executed += (s, e) =>
            {
                RCAbstract.SelectedDataSetName = DataSet.Name;
                RCDataSetUserStrings.IsUIUpdate = IsUIUpdate;
                RCCalling.DataSetPopulateUserStrings();
            };

            DataSetRenameCommand = new Command();
            DataSetRenameCommand.Executed += (s, e) =>
            {
                RCAbstract.SelectedDataSetName = DataSet.Name;
                RCCalling.DataSetRename();
            };
        }

        #endregion Constructors

        /// <summary>
        /// Describes the grid selection with one-based row numbers. It shows nothing for no
        /// selection, a single number for one row, a range for consecutive rows, and "???"
        /// otherwise.
        /// </summary>
        internal void UpdateFooter(AFTreeGridViewLayout treeGridViewLayout)
        {
            try
            {
                //Enable multi row functionality
                var rows = treeGridViewLayout.TreeGridView.SelectedRows.ToList();
                // Sorting makes the result independent of the order in which rows were selected.
                rows.Sort();
                if (rows.Count == 0)
                {
                    RowSelectionText = "";
                    return;
                }
                else if (rows.Count == 1)
                {
                    //Get the first row of the selection - only for single selection
                    RowSelectionText = (rows[0] + 1).ToString();
                }
                else if (rows.Count > 1)
                {
                    //if multiple rows are selected if they are sequential:
                    if ((rows[rows.Count - 1] - rows.Count) + 1 == rows[0])
                    {
                        // Sorted indices are consecutive when last minus count plus one equals
                        // first. Rows 3, 4, 5 give 5 - 3 + 1 = 3, shown as "4 - 6". Rows 2 and 5
                        // give 5 - 2 + 1 = 4, not 2, so the else branch shows "???".
                        RowSelectionText = (rows[0] + 1).ToString() + " - " + (rows[rows.Count - 1] + 1).ToString();
                    }
                    else
                    {
                        RowSelectionText = "???";
                    }
                }
                return;
            }
            catch (ArgumentNullException e)
            {
                // Both caught exception types are wrapped in AFException for the caller.
                throw new Kernel.Types.Exceptions.AFException(e);
            }
            catch (OverflowException e)
            {
                throw new Kernel.Types.Exceptions.AFException(e);
            }
        }
    }
}
