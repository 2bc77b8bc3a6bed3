/*
 * Hosts a scrollable panel showing the category and property-type group boxes of an
 * AFCategoryLayout, backed by one AFCategoryViewModel that is also the Eto data context. Instance
 * lazily creates a single panel, and PanelClosing drops it. While the panel is shown it listens to
 * host, data and API events. Each data or API event is routed by its type to a view-model method,
 * then both group boxes redraw and any category or property type that method returned is
 * reselected. Ctrl+Z and Ctrl+Y on the panel go to the document's undo and redo.
 */
using IxlaRia.API;
using IxlaRia.API.Events;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.UI.Layouts;
using IxlaRia.UI.Types;
using IxlaRia.UI.ViewModels;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static IxlaRia.IxlaRia;

namespace IxlaRia.UI.Panels
{
    /// <summary>
    /// typeof(AFCPanel).GUID reads this attribute, so PanelId always equals this value.
    /// </summary>
    [Guid("D177DD03-A687-432A-A708-B9A4E1331746")]
    public class AFCPanel : Scrollable, IPanel
    {
        #region Singleton Stuff ==============
        /// <summary>
        /// The shared panel is set on first use of the Instance getter and cleared in PanelClosing,
        /// so the next access builds a fresh panel with a new view model and layout.
        /// </summary>
        private static volatile AFCPanel instance;

        public static Guid PanelId => typeof(AFCPanel).GUID;

        public AFCategoryViewModel ViewModel { get; private set; }
        private AFCategoryLayout CategoryLayout { get;  set; }

        public static AFCPanel Instance
        {
            get
            {
                if (instance == null)
                { 
                    instance = new AFCPanel();
                }
                return instance;
            }
        }

        #endregion

        /// <summary>
        /// Guards AttachEvents and DetachEvents so each handler is subscribed at most once, even if
        /// PanelShown runs twice without PanelHidden in between.
        /// </summary>
        private bool EventsAttached = false;

        public AFCPanel()
        {
            ViewModel = new AFCategoryViewModel();
            DataContext = ViewModel;

            // Styles are registered before the layout is built so that controls created in it with
            // these style names can pick them up.
            LoadGlobalStyles();

            if (Eto.Platform.Detect.IsMac)
            {
            }
            else if (Eto.Platform.Detect.IsWinForms)
            {
            }
            else if (Eto.Platform.Detect.IsWpf)
            {
            }
            CategoryLayout = new AFCategoryLayout(ViewModel);
            Content = CategoryLayout;
            // Pushes the controls' current values back into the bound view model, the source side
            // of each binding.
            this.UpdateBindings(BindingUpdateMode.Source);
        }

        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            // Calling this on every show is harmless because AttachEvents checks EventsAttached
            // first.
            AttachEvents();

            // Both lists are rebuilt from current data because events that arrived while the panel
            // was hidden were not received. The group boxes then redraw from the view model.
            ViewModel.CategoriesUpdate();
            ViewModel.PropertyTypesUpdate();

            CategoryLayout.CategoryGroupBox.Update();
            CategoryLayout.PropertyTypeGroupBox.Update();
        }

        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            // Unsubscribes so that a hidden panel does no refresh work.
            DetachEvents();
        }

        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            // Clearing the singleton first makes Instance construct a new panel next time, while
            // this object still detaches its own handlers.
            instance = null;
            DetachEvents();
        }

        private void AttachEvents()
        {
            if (!EventsAttached)
            {
                IxlaRiaDoc.RhinoAppState.Context.IxlaRiaHostEvent += OnHostEvent;
                IxlaRiaDoc.RhinoAppState.Context.IxlaRiaDataEvent += OnAFDataEvent;
                IxlaRiaDoc.APIManager.API_Context.OnAPIInternalDataEvent += OnAPIDataEvent;
                KeyDown += OnKeyDown;
                EventsAttached = true;
            }
        }

        private void DetachEvents()
        {
            if (EventsAttached)
            {
                IxlaRiaDoc.RhinoAppState.Context.IxlaRiaHostEvent -= OnHostEvent;
                IxlaRiaDoc.RhinoAppState.Context.IxlaRiaDataEvent -= OnAFDataEvent;
                IxlaRiaDoc.APIManager.API_Context.OnAPIInternalDataEvent -= OnAPIDataEvent;
                KeyDown -= OnKeyDown;
                EventsAttached = false;
            }
        }

        private void OnHostEvent(object sender, AFHostEventArgs e)
        {

        }

        /// <summary>
        /// Handles API-side changes. Only three event types alter the view model, but both group
        /// boxes redraw for every event that arrives. The view-model methods return the item to
        /// reselect, and deletions return nothing.
        /// </summary>
        private void OnAPIDataEvent(object sender, APIInternalEventArgs e)
        {

            try
            {
                AFUICEPItem newSelectedCategory = null;
                AFUIPTItem newSelectedPropertyType = null;

                switch (e.EventType)
                {
                    case APIEventType.CategoryUpdate:
                        newSelectedCategory = ViewModel.CategoryUpdate(e);
                        break;

                    case APIEventType.CategoryDelete:
                        ViewModel.CategoryDelete(e);
                        break;

                    case APIEventType.PropertyTypeUpdate:
                        newSelectedPropertyType = ViewModel.PropertyTypeUpdate(e);
                        break;
                }

                CategoryLayout.CategoryGroupBox.Update();
                CategoryLayout.PropertyTypeGroupBox.Update();

                // Category selection is restored by name, and property-type selection by the item
                // itself.
                if (newSelectedCategory != null)
                {
                    CategoryLayout.CategoryGroupBox.UpdateSelection(newSelectedCategory.Name);
                }
                if (newSelectedPropertyType != null)
                {
                    CategoryLayout.PropertyTypeGroupBox.UpdateSelection(newSelectedPropertyType);
                }
            }
            catch (AFException ex)
            {
                // Only AFException is caught and shown to the user; any other exception leaves the
                // handler.
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }

        /// <summary>
        /// Handles kernel transaction events. The switch only updates the view model. Types whose
        /// case just breaks, and any type not listed, change nothing there but still reach the
        /// refresh below.
        /// </summary>
        private void OnAFDataEvent(object sender, AFTransactionEventArgs e)
        {
            try
            {
                AFUICEPItem newSelectedCategory = null;
                AFUIPTItem newSelectedPropertyType = null;

                switch (e.EventType)
                {
                    case AFDataEventType.CategoryChangeColour:
                        newSelectedCategory = ViewModel.CategoryChangeColour(e);
                        break;

                    case AFDataEventType.CategoryDelete:
                        ViewModel.CategoryDelete(e);
                        break;

                    // Categorizing an attribute is handled the same way as creating a category.
                    case AFDataEventType.AttributeCategorize:
                    case AFDataEventType.CategoryNew:
                        newSelectedCategory = ViewModel.CategoryNew(e);
                        break;

                    case AFDataEventType.CategoryRename:
                        newSelectedCategory = ViewModel.CategoryRename(e);
                        break;

                    case AFDataEventType.ElementAdd:
                        newSelectedCategory = ViewModel.ElementAdd(e);
                        break;

                    case AFDataEventType.ElementChangeColour:
                        newSelectedCategory = ViewModel.ElementChangeColour(e);
                        break;

                    case AFDataEventType.ElementCopy:
                        newSelectedCategory = ViewModel.ElementCopy(e);
                        break;

                    case AFDataEventType.ElementRemove:
                        ViewModel.ElementRemove(e);
                        break;

                    case AFDataEventType.ElementRename:
                        newSelectedCategory = ViewModel.ElementRename(e);
                        break;

                    case AFDataEventType.PropertyAdd:
                        newSelectedCategory = ViewModel.PropertyAdd(e);
                        break;

                    case AFDataEventType.PropertyRemove:
                        newSelectedCategory = ViewModel.PropertyRemove(e);
                        break;

                    case AFDataEventType.PropertyRename:
                        newSelectedCategory = ViewModel.PropertyRename(e);
                        break;

                    case AFDataEventType.PropertyUpdateValue:
                        newSelectedCategory = ViewModel.PropertyUpdateValue(e);
                        break;

                    case AFDataEventType.SchemaLoad:
                        break;

                    case AFDataEventType.TransactionDataSetCopyTo:
                        // Copying to a data set rebuilds both lists wholesale and reselects
                        // whatever items the rebuild returns.
                        newSelectedCategory = ViewModel.CategoriesUpdate();
                        newSelectedPropertyType = ViewModel.PropertyTypesUpdate();
                        break;

                    case AFDataEventType.PropertyTypeChangeType:
                        newSelectedPropertyType = ViewModel.PropertyTypeChangeType(e);
                        break;

                    case AFDataEventType.PropertyTypeRename:
                        newSelectedPropertyType = ViewModel.PropertyTypeRename(e);
                        break;

                    case AFDataEventType.PropertyTypeDelete:
                        ViewModel.PropertyTypeDelete(e);
                        break;

                    case AFDataEventType.PropertyTypeNew:
                        newSelectedPropertyType = ViewModel.PropertyTypeNew(e);
                        break;

                    case AFDataEventType.CategoryColourBy:
                        break;

                    case AFDataEventType.AttributeUpdateValue:
                        break;

                    case AFDataEventType.RhinoObjectAttributeChanged:
                        break;

                    case AFDataEventType.ObjectRemoved:
                        break;

                    case AFDataEventType.PropertyTypeUpdate:
                        break;

                    case AFDataEventType.TransactionDataSetNew:
                        break;

                    case AFDataEventType.TransactionDataSetAddTo:
                        break;

                    case AFDataEventType.TransactionDataSetRemoveFrom:
                        break;

                    case AFDataEventType.TransactionObjectsSelect:
                        break;

                    case AFDataEventType.TransactionObjectsDeselect:
                        break;

                    case AFDataEventType.SchemaAPI:
                        break;
                }

                // When the event marks itself as a UI update, the view model has already been
                // changed above, but the group boxes are left untouched.
                if (!e.IsUIUpdate)
                {
                    CategoryLayout.CategoryGroupBox.Update();
                    CategoryLayout.PropertyTypeGroupBox.Update();

                    if (newSelectedCategory != null)
                    {
                        CategoryLayout.CategoryGroupBox.UpdateSelection(newSelectedCategory.Name);
                    }
                    else
                    {
                        // Without a returned category, the tree's selected row is refreshed
                        // through UpdateCategoryTreeGridViewSelectedRow instead. Property types
                        // have no such fallback.
                        CategoryLayout.CategoryGroupBox.UpdateCategoryTreeGridViewSelectedRow();
                    }
                    if (newSelectedPropertyType != null)
                    {
                        CategoryLayout.PropertyTypeGroupBox.UpdateSelection(newSelectedPropertyType);
                    }
                }
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }

        /// <summary>
        /// Runs only while events are attached, that is between PanelShown and PanelHidden.
        /// </summary>
        private void OnKeyDown(object sender, Eto.Forms.KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+Z is ignored. For example,
            // Ctrl+Z gives Key Z with Modifiers Control and calls Undo.
            if (e.Key == Keys.Z && Keyboard.Modifiers == Keys.Control)
            {
                IxlaRiaDoc.Undo();
            }
            if (e.Key == Keys.Y && Keyboard.Modifiers == Keys.Control)
            {
                IxlaRiaDoc.Redo();
            }
        }

        /// <summary>
        /// Selects the category of that name in the tree and returns whether it found it.
        /// </summary>
        internal bool TrySelectTreeviewItem(string name)
        {
            return CategoryLayout.CategoryGroupBox.UpdateSelection(name);
        }

        #region Global Styles Update ===================================================
        private void LoadGlobalStyles()
        {
            // GroupBoxHandler and ButtonHandler are the WPF handlers, so h.Control is a WPF
            // control and these styles affect the WPF platform only. Two handlers are added per
            // style name, one setting the brush and one the thickness.
            Eto.Style.Add<GroupBoxHandler>("groupBoxStyle", h => h.Control.BorderBrush = new SolidColorBrush(Colors.Gray));
            Eto.Style.Add<GroupBoxHandler>("groupBoxStyle", h => h.Control.BorderThickness = new Thickness(1));
            Eto.Style.Add<ButtonHandler>("toolBarButtonStyle", h => h.Control.BorderBrush = new SolidColorBrush(Colors.Transparent));
            Eto.Style.Add<ButtonHandler>("toolBarButtonStyle", h => h.Control.BorderThickness = new Thickness(0));
        }
        #endregion
    }
}
