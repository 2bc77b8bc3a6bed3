using Rhino.ApplicationSettings;
using IxlaRia.UI.Controls;
using IxlaRia.UI.Types;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IxlaRia.UI.ViewModels;
using IxlaRia.Kernel.Utilities;
using IxlaRia.UI.Layouts;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel;
using IxlaRia.RhinoCommands;
using static IxlaRia.IxlaRia;


namespace IxlaRia.UI.Views
{
    /// <remarks> Implementation for AFTabControl widget. </remarks>
    
    internal class AFTabControl : TabControl
    {
        #region Members

        /// <summary>
        /// A tab control with one page per open data set. Pages are added and removed only through
        /// the view model's DataSets collection, never directly.
        /// </summary>
        internal ViewModels.AFPanelViewModel ViewModel { get; private set; }  // must be private - one instance only

        #endregion

        #region Constructor(s)

        public AFTabControl(ViewModels.AFPanelViewModel viewModel)
        {
            ViewModel = viewModel;
            this.DataContext = ViewModel;
            this.TabPosition = DockPosition.Top;
            // Pages are driven by this subscription: adding a data set to the view model adds its
            // tab and selects it; removing it removes the tab.
            ViewModel.DataSets.CollectionChanged += OnDataSetsCollectionChanged;
            this.SelectedIndexChanged += OnSelectedIndexChanged;

            // Two-way binding keeps the view model's SelectedIndex equal to the visible tab.
            // Source updates pushed by the event handlers below flow back through it.
            this.SelectedIndexBinding.BindDataContext((ViewModels.AFPanelViewModel vm) => vm.SelectedIndex, DualBindingMode.TwoWay);
        }
        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        #region Event handling

        /// <summary>
        /// Static, so the attach guard is shared across all instances. A second control would
        /// neither load data sets nor subscribe while the first is attached.
        /// </summary>
        private static bool DataEventsAttached = false;

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            AFTabControl tabControl = sender as AFTabControl;
            if (tabControl != null && tabControl.SelectedPage is AFUIDataSet selectedPage)
            {
                // Records the active tab's name for the Rhino commands, so commands act on
                // whichever data set is showing.
                RCAbstract.SelectedDataSetName = selectedPage.Name;
            }
        }

        /// <summary>
        /// Loads every data set that is not closed, then subscribes to document, API, host and
        /// selection events. Calling it again while attached does nothing.
        /// </summary>
        internal void AttachAFEvents()
        {
            try
            {
                if (!DataEventsAttached)
                {
                    foreach (var dataSet in IxlaRiaDoc.ListDataSets())
                    {
                        if (!dataSet.Settings.IsClosed)
                        {
                            ViewModel.DataSetLoad(dataSet);
                        }
                    }
                    AFDocument.Instance.RhinoAppState.Context.IxlaRiaDataEvent += OnAFDataEvent;
                    AFDocument.Instance.APIManager.API_Context.OnAPIInternalDataEvent += OnAPIDataEvent;
                    IxlaRiaDoc.RhinoAppState.Context.IxlaRiaHostEvent += OnHostEvent;
                    IxlaRiaDoc.RhinoAppState.Context.AFObjectSelected += OnAFSelection;
                    DataEventsAttached = true;
                }
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Mirrors Rhino object selection into the grids without letting the grid echo its own
        /// selection-changed events back.
        /// </summary>
        private void OnAFSelection(object sender, AFSelectionEventArgs e)
        {
            try
            {
                switch (e.Type)
                {
                    case AFSelectionEventType.Select:
                        // Each page is cast directly to AFUIDataSet, so any page of another type
                        // would throw an InvalidCastException.
                        foreach (var page in this.Pages)
                        {
                            var tabPageLayout = ((AFUIDataSet)page).Content as AFTabPageLayout;
                            if (tabPageLayout != null && e.SelectionDict.ContainsKey(tabPageLayout.TreeGridViewLayout.ViewModel.DataSet.Id))
                            {
                                List<int> indexes = new List<int>();
                                for (int i = 0; i < tabPageLayout.TreeGridViewLayout.ViewModel.Data.Count; i++)
                                {
                                    // Only top-level rows of Data are scanned, and column 0 must
                                    // hold the element's kernel Guid as text; rows whose value
                                    // does not parse are skipped.
                                    if (tabPageLayout.TreeGridViewLayout.ViewModel.Data.ElementAt(i) is TreeGridItem item &&
                                        Guid.TryParse(item.GetValue(0).ToString(), out Guid kernelId) &&
                                        e.SelectionDict[tabPageLayout.TreeGridViewLayout.ViewModel.DataSet.Id].Contains(kernelId))
                                    {
                                        indexes.Add(i);
                                    }
                                }

                                // Grid events are detached while selection is set
                                // programmatically, so the change does not raise a new selection
                                // back into Rhino; they are reattached afterwards.
                                tabPageLayout.TreeGridViewLayout.TreeGridView.DetachEvents();
                                tabPageLayout.TreeGridViewLayout.TreeGridView.UnselectAll();
                                tabPageLayout.TreeGridViewLayout.TreeGridView.SelectedRows = indexes;
                                // Scrolls to the first matched row only; an empty match leaves the
                                // grid cleared and unscrolled.
                                if (indexes.Count > 0)
                                {
                                    tabPageLayout.TreeGridViewLayout.TreeGridView.ScrollToRow(indexes[0]);
                                }
                                tabPageLayout.TreeGridViewLayout.TreeGridView.AttachEvents();
                            }
                        }
                        break;

                    // Single deselection is ignored, so grid selection can lag until the next
                    // Select or DeSelectAll.
                    case AFSelectionEventType.DeSelect:
                        break;

                    case AFSelectionEventType.DeSelectAll:
                        foreach (var page in this.Pages)
                        {
                            var tabPageLayout = ((AFUIDataSet)page).Content as AFTabPageLayout;
                            if (tabPageLayout != null)
                            {
                                tabPageLayout.TreeGridViewLayout.TreeGridView.DetachEvents();
                                tabPageLayout.TreeGridViewLayout.TreeGridView.UnselectAll();
                                tabPageLayout.TreeGridViewLayout.TreeGridView.AttachEvents();
                            }
                        }
                        break;
                }
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Unsubscribes from all events, removes every tab and clears DataSets. Calling it again
        /// while detached does nothing.
        /// </summary>
        internal void DetachAFEvents()
        {
            try
            {
                if (DataEventsAttached)
                {
                    AFDocument.Instance.RhinoAppState.Context.IxlaRiaDataEvent -= OnAFDataEvent;
                    AFDocument.Instance.APIManager.API_Context.OnAPIInternalDataEvent -= OnAPIDataEvent;
                    IxlaRiaDoc.RhinoAppState.Context.IxlaRiaHostEvent -= OnHostEvent;
                    IxlaRiaDoc.RhinoAppState.Context.AFObjectSelected -= OnAFSelection;
                    DataEventsAttached = false;

                    foreach (var dataSet in ViewModel.DataSets)
                    {
                        // Check if the page already exists in Eto.Forms.TabControl
                        if (Pages.Any(p => p.ID == dataSet.ID))
                        {
                            Pages.Remove(dataSet);
                        }
                    }
                    // Clearing afterwards raises a Reset change with no OldItems, so the removal
                    // loop above is what actually removes the pages.
                    ViewModel.DataSets.Clear();
                }
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// API events change the data sets through the view model, then push bindings to the source
        /// and bring the affected tab to the front. Delete returns no data set, so no tab is
        /// selected for it.
        /// </summary>
        private void OnAPIDataEvent(object sender, API.Events.APIInternalEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;
                switch (e.EventType)
                {
                    case API.Events.APIEventType.DataSetCheckIn:
                        dataSet = ViewModel.DataSetCheckIn(e);
                        break;

                    case API.Events.APIEventType.DataSetCheckOut:
                        dataSet = ViewModel.DataSetCheckOut(e);
                        break;

                    case API.Events.APIEventType.DataSetDelete:
                        ViewModel.DataSetDelete(e);
                        break;

                    case API.Events.APIEventType.DataSetNew:
                        dataSet = ViewModel.DataSetNew(e);
                        break;

                    case API.Events.APIEventType.DataSetUpdate:
                        dataSet = ViewModel.DataSetUpdate(e);
                        break;
                }
                // Runs on every event, including event types not listed, so the bound
                // SelectedIndex is refreshed even when nothing changed.
                this.UpdateBindings(BindingUpdateMode.Source);
                if (dataSet != null)
                {
                    UpdateSelection(dataSet);
                }
            }
            catch (API.APIException f)
            {
                IxlaRiaUtilities.DisplayAPIException(f);
            }
        }

        /// <summary>
        /// Data events are handled the same way as API events, and the document counts are also
        /// refreshed after every event, including the ones ignored here.
        /// </summary>
        private void OnAFDataEvent(object sender, AFTransactionEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;
                switch (e.EventType)
                {
                    case AFDataEventType.CategoryColourBy:
                        dataSet = ViewModel.CategoryColourBy(e);
                        break;

                    case AFDataEventType.ElementRename:
                        ViewModel.ElementRename(e);
                        break;

                    case AFDataEventType.DataSetChangeColor:
                        dataSet = ViewModel.DataSetChangeColour(e);
                        break;

                    case AFDataEventType.DataSetClose:
                        ViewModel.DataSetClose(e);
                        break;

                    case AFDataEventType.DataSetNew:
                        dataSet = ViewModel.DataSetNew(e);
                        break;

                    case AFDataEventType.DataSetOpen:
                        dataSet = ViewModel.DataSetOpen(e);
                        break;

                    case AFDataEventType.DataSetRename:
                        dataSet = ViewModel.DataSetRename(e);
                        break;

                    case AFDataEventType.DataSetDelete:
                        ViewModel.DataSetDelete(e);
                        break;

                    case AFDataEventType.DataSetSetTracking:
                        dataSet = ViewModel.DataSetSetTracking(e);
                        break;

                    case AFDataEventType.DataSetPopulateUserStrings:
                        dataSet = ViewModel.DataSetPopulateUserStrings(e);
                        break;

                    case AFDataEventType.AttributeCategorize:
                    case AFDataEventType.DataSetUpdate:
                    case AFDataEventType.AttributeUpdateValue:
                    case AFDataEventType.TransactionDataSetAddTo:
                    case AFDataEventType.TransactionDataSetCopyTo:

                        // Updates flagged IsUIUpdate came from this panel and are already shown,
                        // so they are not reloaded, which would rebuild the grid in a loop.
                        if (!e.IsUIUpdate) dataSet = ViewModel.DataSetUpdate(e);
                        break;

                    case AFDataEventType.TransactionDataSetRemoveFrom:
                        dataSet = ViewModel.DataSetRemoveFrom(e);
                        break;

                    case AFDataEventType.DataSetSchema:
                    case AFDataEventType.SchemaAPI:
                    case AFDataEventType.SchemaLoad:
                        dataSet = ViewModel.SchemaLoad(e);
                        break;

                    // The event types below are accepted but leave the tabs untouched; only the
                    // counts and bindings after the switch are refreshed.
                    case AFDataEventType.CategoryChangeColour:
                        break;

                    case AFDataEventType.CategoryDelete:
                        break;

                    case AFDataEventType.CategoryNew:
                        break;

                    case AFDataEventType.CategoryRename:
                        break;

                    case AFDataEventType.CategoryUpdate:
                        break;

                    case AFDataEventType.CategoriesLoad:
                        break;

                    case AFDataEventType.CategoriesUnload:
                        break;

                    case AFDataEventType.DataSetLayerUpdate:
                        break;

                    case AFDataEventType.DataSetLayerAdd:
                        break;

                    case AFDataEventType.ElementAdd:
                        break;

                    case AFDataEventType.ElementChangeColour:
                        break;

                    case AFDataEventType.ElementCopy:
                        break;

                    case AFDataEventType.TransactionObjectsSelect:
                        break;

                    case AFDataEventType.TransactionObjectsDeselect:
                        break;
                 }

                this.UpdateBindings(BindingUpdateMode.Source);
                ViewModel.NumberOfDataSets = IxlaRiaDoc.NumberOfDataSets;
                ViewModel.NumberOfCategories = IxlaRiaDoc.NumberOfCategories;
                ViewModel.NumberOfPropertyTypes = IxlaRiaDoc.NumberOfPropertyTypes;
                if (dataSet != null)
                {
                    UpdateSelection(dataSet);
                }
            }
            catch (AFException f)
            {
                IxlaRiaUtilities.DisplayAFException(f);
            }
        }

        // 0.0.66
        private void OnHostEvent(object sender, AFHostEventArgs e)
        {
            try
            {
                switch (e.EventType)
                {
                    case AFHostEventType.Save:  // save button clicked
                    case AFHostEventType.Closing:   // document about to close

                        break;
                }
            }
            catch (AFException f)
            {
                IxlaRiaUtilities.DisplayAFException(f);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// New data sets are added and made current one by one, so after a multi-item add the last
        /// one stays selected.
        /// </summary>
        private void OnDataSetsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is AFUIDataSet dataSetLayout)
                    {
                        this.Pages.Add(dataSetLayout);

                        this.SelectedPage = dataSetLayout;
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    if (item is AFUIDataSet dataSetLayout)
                    {
                        this.Pages.Remove(dataSetLayout); 
                    }
                }
            }
        }

        /// <summary>
        /// Selects the tab only if it is already a page, matching by ID; a data set whose page has
        /// not been added yet is ignored rather than selected.
        /// </summary>
        private void UpdateSelection(Types.AFUIDataSet item)
        {
            try
            {
                // Check if the page already exists in Eto.Forms.TabControl
                if (Pages.Any(p => p.ID == item.ID))
                {
                    SelectedPage = item;
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        #endregion

        #endregion
    }
}
