/*
 * Backs the preferences dialog. It loads the document's preferences into a filterable store of
 * grid rows, one row per preference key and value, and exposes commands for the dialog's buttons.
 * The default command resets the document's preferences and then rebuilds the rows from the reset
 * values.
 */
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Types;
using Eto.Forms;
using System.Collections.Generic;
using static IxlaRia.IxlaRia;

namespace IxlaRia.UI.ViewModels
{
    public class AFPreferencesDialogViewModel : ViewModelBase
    {
        #region Controls
        internal Command CancelCommand { get; }
        internal Command OkCommand { get; }
        internal Command DefaultCommand { get; }
        #endregion Controls

        #region Properties
        public string Title { get { return title; } set { title = value; NotifyPropertyChanged("Title"); } }
        public string FilterLabel { get { return filterLabel; } set { filterLabel = value; NotifyPropertyChanged("FilterLabel"); } }
        public string FilterText { get { return filterText; } set { filterText = value; NotifyPropertyChanged("FilterText"); } }
        public AFDialogResult Result { get { return result; } set { result = value; NotifyPropertyChanged("Result"); } }
        public FilterCollection<GridItem> Store { get { return store; } set { store = value; NotifyPropertyChanged("Store"); } }
        #endregion Properties

        #region Variables
        /// <summary>
        /// Title and filter label text are translated once, when the view model is created.
        /// </summary>
        private string title = IxlaRia.GetTranslationString(AF_Lang_Information.IxlaRiaPreferences);
        private string filterLabel = IxlaRia.GetTranslationString(AF_Lang_Information.Filter);
        private string filterText;
        private AFDialogResult result;
        private FilterCollection<GridItem> store;
        #endregion Variables

        #region Constructors

        public AFPreferencesDialogViewModel()
        {
            CancelCommand = new Command();
            OkCommand = new Command();
            DefaultCommand = new Command();
            // The handler is attached before Store is assigned below. This does no harm because
            // the handler only runs when the command executes, after the constructor has finished.
            // It clears the rows first, so the rebuilt list holds no copies of the old ones.
            DefaultCommand.Executed += (s, e) =>
            {
                Store.Clear();
                IxlaRiaDoc.SetDefaultPreferences();
                foreach (var p in IxlaRiaDoc.GetPrefences())
                {
                    // Values holds the preference key and its value in that order. Tag holds the
                    // translated Key and Value headings in the same order.
                    var item = new GridItem()
                    {
                        Values = new object[] { p.Key, p.Value },
                        Tag = new string[] { IxlaRia.GetTranslationString(AF_Lang_Constant.Key), IxlaRia.GetTranslationString(AF_Lang_Constant.Value) },
                    };
                    Store.Add(item);
                }
            };

            Store = new FilterCollection<GridItem>();
            foreach (KeyValuePair<AFPreferenceKey, AFPreference> kvp in IxlaRiaDoc.GetPrefences())
            {
                var item = new GridItem
                {
                    Values = new object[] { kvp.Key, kvp.Value },
                    Tag = new string[] { IxlaRia.GetTranslationString(AF_Lang_Constant.Key), IxlaRia.GetTranslationString(AF_Lang_Constant.Value) },
                };
                Store.Add(item);
            }
        }
        #endregion Constructors
    }
}
