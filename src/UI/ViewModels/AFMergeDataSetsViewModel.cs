/*
 * Holds the texts and choices for a two-button dialog that lists data set names. The title,
 * message, list label and both button labels start as translated strings read once when the object
 * is created. Each can be replaced through its setter, which raises a change notification. The
 * list label switches to its singular form whenever exactly one name is present.
 * SelectedDataSetName, Question and Result keep their default values until assigned.
 */
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Types;
using Eto.Forms;
using System;
using System.Collections.ObjectModel;

namespace IxlaRia.UI.ViewModels
{
    public class AFMergeDataSetsViewModel : ViewModelBase
    {
        /// <summary>
        /// These initialisers run on every construction, before the constructor body, so each
        /// translated string is looked up once per instance.
        /// </summary>
        private String title = IxlaRia.GetTranslationString(AF_Lang_Information.InconsistentAttributes);
        private String message = IxlaRia.GetTranslationString(AF_Lang_Information.PastedDataContainsUnSyncedAttributes);
        private string listBoxLabel = IxlaRia.GetTranslationString(AF_Lang_Constant.DataSets) + ":";
        private string button1Label = IxlaRia.GetTranslationString(AF_Lang_Information.MergeData);
        private string button2Label = IxlaRia.GetTranslationString(AF_Lang_Information.Abort);
        
        #region Attributes

        private ObservableCollection<String> dataSetNames;
        private String selectedDataSetName;
        private String question;

        /// <summary>
        /// Keeps the default AFDialogResult value until Result is assigned.
        /// </summary>
        private AFDialogResult result;
        #endregion
        #region Public Properties
        public String Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
                NotifyPropertyChanged("Title");
            }
        }

        public String Message
        {
            get
            {
                return message;
            }

            set
            {
                message = value;
                NotifyPropertyChanged("Message");
            }
        }

        public string ListBoxLabel
        {
            get
            {
                // A single data set name gets the singular label.
                if (DataSetNames != null)
                {
                    // With zero names or with three, the stored label is returned. With exactly
                    // one, the singular translation is built on each read, so a value assigned
                    // through the setter is not shown in that case.
                    if(DataSetNames.Count == 1)
                    {
                        return IxlaRia.GetTranslationString(AF_Lang_Constant.DataSet)+":";
                    }
                }
                return listBoxLabel;
            }

            set
            {
                listBoxLabel = value;
                // Adding or removing names inside DataSetNames raises no ListBoxLabel notification
                // here. A bound label therefore picks up the singular or plural form only when it
                // is read again or this setter runs.
                NotifyPropertyChanged("ListBoxLabel");
            }
        }

        public ObservableCollection<String> DataSetNames
        {
            get
            {
                return dataSetNames;
            }

            set
            {
                // Replacing the collection notifies only DataSetNames, not ListBoxLabel, even
                // though the label depends on its count.
                dataSetNames = value;
                NotifyPropertyChanged("DataSetNames");
            }
        }


        public String SelectedDataSetName
        {
            get
            {
                return selectedDataSetName;
            }

            set
            {
                selectedDataSetName = value;
                NotifyPropertyChanged("SelectedDataSetName");
            }
        }

        public String Question
        {
            get
            {
                return question;
            }

            set
            {
                question = value;
                NotifyPropertyChanged("Question");
            }
        }

        public String  Button1Label
        {
            get
            {
                return button1Label;
            }

            set
            {
                button1Label = value;
                NotifyPropertyChanged("Button1Label");
            }
        }

        public String Button2Label
        {
            get
            {
                return button2Label;
            }

            set
            {
                button2Label = value;
                NotifyPropertyChanged("Button2Label");
            }
        }

        public AFDialogResult Result
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
                NotifyPropertyChanged("Result");
            }
        }

        #endregion

        public AFMergeDataSetsViewModel()
        {
            // Starts empty, so ListBoxLabel returns the plural label until exactly one name is
            // present.
            DataSetNames = new ObservableCollection<string>();
        }
    }
}
