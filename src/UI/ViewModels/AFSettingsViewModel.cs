/*
 * Holds the text and outcome of the settings dialog. Title and FilterLabel are translated strings
 * fetched when each instance's fields initialize. FilterText holds the filter input, and Result
 * holds how the dialog closed. Each setter stores the value first and then raises a change
 * notification with the property's name, so bound controls read the new value.
 */
using IxlaRia.Kernel.Types;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Types;

namespace IxlaRia.UI.ViewModels
    {
    public class AFSettingsViewModel : ViewModelBase
        {
        private string title = IxlaRia.GetTranslationString(AF_Lang_Information.IxlaRiaSettings);
        public string Title
            {
            get { return title; }
            set
                {
                title = value;
                NotifyPropertyChanged(nameof (Title));
                }
            }

        private string filterLabel = IxlaRia.GetTranslationString(AF_Lang_Information.Filter);
        public string FilterLabel
            {
            get { return filterLabel; }
            set
                {
                filterLabel = value;
                NotifyPropertyChanged(nameof (FilterLabel));
                }
            }

        /// <summary>
        /// Starts null, and nothing in this class sets it.
        /// </summary>
        private string filterText;
        public string FilterText
            {
            get { return filterText; }
            set
                {
                filterText = value;
                NotifyPropertyChanged(nameof (FilterText));
                }
            }

        /// <summary>
        /// Holds the enum's default until a view assigns it, and RCSettings treats every value
        /// except Ok as a cancel.
        /// </summary>
        private AFDialogResult result;
        public AFDialogResult Result
            {
            get { return result; }
            set
                {
                result = value;
                NotifyPropertyChanged(nameof (Result));
                }
            }

        public AFSettingsViewModel()
            {}
        }
    }
