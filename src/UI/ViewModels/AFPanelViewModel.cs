/*
 * Keeps the panel's view state: an observable list of AFUIDataSet wrappers, a selected index,
 * three counters and a border colour, each raising a change notification when set. The constructor
 * fills DataSets and NormalBorderColor, then creates every toolbar Command; each Executed handler
 * forwards to a static RCCalling method, except About, which shows a dialog, and HelpWiki, which
 * opens a web address. The internal methods take transaction or API event arguments and bring
 * DataSets in line with them by finding wrappers by DataSetId or Name, refreshing them with Update
 * or UpdateLayout, adding new wrappers or removing old ones.
 */
using IxlaRia.API;
using IxlaRia.API.Events;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Types;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using AFException = IxlaRia.Kernel.Types.Exceptions.AFException;
using AFExceptionCode = IxlaRia.Kernel.Types.Exceptions.AFExceptionCode;
using RhinoDoc = Rhino.RhinoDoc;
using System.Diagnostics;
using Color = Eto.Drawing.Color;
using PaintColor = Rhino.ApplicationSettings.PaintColor;
using File = System.IO.File;

namespace IxlaRia.UI.ViewModels
{
    /// <summary>
    /// Every setter below calls the base class's NotifyPropertyChanged with the property name as a
    /// string literal; bindings match on that string, so renaming a property means changing its
    /// literal too. Most internal methods also catch ArgumentNullException and rethrow it wrapped
    /// in an AFException, and some let an AFException pass through unchanged.
    /// </summary>
    public class AFPanelViewModel : ViewModelBase
    {
        #region Private Properties

        /// <summary>
        /// Backing field for SelectedIndex; the setter stores any int and does not check it against
        /// DataSets.Count.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// The collection every reconciliation method reads and changes. Because it is an
        /// ObservableCollection, each Add and Remove below raises its own collection-changed event,
        /// apart from the "DataSets" property notification sent when the whole collection is
        /// replaced.
        /// </summary>
        private ObservableCollection<AFUIDataSet> dataSets;
        private int numberOfDataSets;
        private int numberOfCategories;
        private int numberOfPropertyTypes;
        /// <summary>
        /// Set in the constructor from Rhino's NormalBorder paint colour, converted to an Eto
        /// colour.
        /// </summary>
        private Color normalBorderColor;

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter has no equality check, so it raises "SelectedIndex" even when the same value
        /// is assigned again.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                this.selectedIndex = value;

                this.NotifyPropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Assigning a new collection raises "DataSets". The internal methods reach the list
        /// through this property, so they work on whichever collection is current when they are
        /// called.
        /// </summary>
        public ObservableCollection<AFUIDataSet> DataSets
        {
            get
            {
                return this.dataSets;
            }

            set
            {
                this.dataSets = value;

                this.NotifyPropertyChanged("DataSets");
            }
        }

        /// <summary>
        /// Like the other counters, it only stores the value and notifies; nothing in this class
        /// computes it from DataSets.
        /// </summary>
        public int NumberOfDataSets
        {
            get
            {
                return this.numberOfDataSets;
            }

            set
            {
                this.numberOfDataSets = value;

                this.NotifyPropertyChanged("NumberOfDataSets");
            }
        }

        public int NumberOfCategories
        {
            get
            {
                return this.numberOfCategories;
            }

            set
            {
                this.numberOfCategories = value;

                this.NotifyPropertyChanged("NumberOfCategories");
            }
        }

        public int NumberOfPropertyTypes
        {
            get
            {
                return this.numberOfPropertyTypes;
            }

            set
            {
                this.numberOfPropertyTypes = value;

                this.NotifyPropertyChanged("NumberOfPropertyTypes");
            }
        }

        /// <summary>
        /// Bound colour for panel borders. The setter notifies on every assignment, including the
        /// first one in the constructor.
        /// </summary>
        public Color NormalBorderColor
        {
            get
            {
                return this.normalBorderColor;
            }
            set
            {
                this.normalBorderColor = value;
                this.NotifyPropertyChanged("NormalBorderColor");
            }
        }


        /// <summary>
        /// The command properties are get-only auto-properties, so the constructor is the only
        /// place that can assign them; each gets exactly one Executed handler there.
        /// </summary>
        public Command IxlaRiaAboutCommand
        {
            get;
        }

        public Command IxlaRiaCloseCommand
        {
            get;
        }

        public Command IxlaRiaImportSchemaCommand
        {
            get;
        }

        public Command IxlaRiaImportGMLCommand
        {
            get;
        }

        public Command IxlaRiaExportSchemaCommand
        {
            get;
        }

        public Command IxlaRiaExportSQLiteCommand
        {
            get;
        }
        public Command IxlaRiaPreferencesCommand
        {
            get;
        }

        public Command DataSetNewCommand
        {
            get;
        }

        public Command DataSetOpenCommand
        {
            get;
        }

        public Command DataSetRenameCommand
        {
            get;
        }

        public Command DataSetChangeColourCommand
        {
            get;
        }

        public Command DataSetPopulateUserStringsCommand
        {
            get;
        }

        public Command AttributeAddCommand
        {
            get;
        }

        public Command AttributeRemoveCommand
        {
            get;
        }

        public Command AttributeRenameCommand
        {
            get;
        }

        public Command DataSetRhinoObjectsAddToCommand
        {
            get;
        }

        public Command DataSetRhinoObjectsCopyToCommand
        {
            get;
        }

        public Command DataSetRhinoObjectsRemoveFromCommand
        {
            get;
        }

        public Command DataSetExportCSVCommand
        {
            get;
        }

        public Command DataSetImportCSVCommand
        {
            get;
        }

        public Command DataSetCloseCommand
        {
            get;
        }

        public Command DataSetCloseAllCommand
        {
            get;
        }
        public Command DataSetCloseAllButThisCommand
        {
            get;
        }

        public Command DataSetDeleteCommand
        {
            get;
        }

        public Command CategoryNewCommand
        {
            get;
        }

        public Command AttributeCategorizeCommand
        {
            get;
        }

        public Command CategoryChangeColourCommand
        {
            get;
        }

        public Command CategoryDeleteCommand
        {
            get;
        }

        public Command CategoryExportCommand
        {
            get;
        }

        public Command CategoryImportCommand
        {
            get;
        }

        public Command CategoryRenameCommand
        {
            get;
        }

        public Command CategoryViewCommand
        {
            get;
        }
        public Command ElementAddCommand
        {
            get;
        }

        public Command ElementChangeColourCommand
        {
            get;
        }

        public Command ElementCopyCommand
        {
            get;
        }

        public Command ElementRemoveCommand
        {
            get;
        }

        public Command ElementRenameCommand
        {
            get;
        }

        public Command PropertyAddCommand
        {
            get;
        }

        public Command PropertyRemoveCommand
        {
            get;
        }

        public Command PropertyRenameCommand
        {
            get;
        }

        public Command PropertyUpdateCommand
        {
            get;
        }

        public Command PropertyTypeChangeTypeCommand
        {
            get;
        }

        public Command PropertyTypeDeleteCommand
        {
            get;
        }

        public Command PropertyTypeNewCommand
        {
            get;
        }

        public Command PropertyTypeRenameCommand
        {
            get;
        }

        public Command HelpWikiCommand
        {
            get;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Order matters only for the first two statements: DataSets is created before anything
        /// else, so the reconciliation methods never meet a null collection. Each command after
        /// that is built the same way, with a new Command and one handler.
        /// </summary>
        public AFPanelViewModel()
        {
            // Assigning through the property instead of the field raises "DataSets" once, so any
            // binding made during construction picks up the empty list.
            this.DataSets = new ObservableCollection<AFUIDataSet>();
            // Rhino returns a System.Drawing colour; ToArgb packs it into one 32-bit int, and
            // Eto's Color.FromArgb unpacks the same int. For example, an opaque mid grey
            // 0xFF808080 comes out as A=255, R=G=B=128.
            this.NormalBorderColor = Color.FromArgb(Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(PaintColor.NormalBorder).ToArgb());
            #region Toolbar

            #region IxlaRia File commands

            #region IxlaRia.About command

            this.IxlaRiaAboutCommand = new Command();
            IxlaRiaAboutCommand.Executed += (s, e) =>
            {
                // The string is the manifest name of an embedded resource in this assembly (taken
                // from GetType().Assembly), so moving or renaming the icon file means changing
                // this literal.
                Icon icon = Icon.FromResource(
                    "IxlaRia.Resources.IxlaRia.ico",
                    GetType().Assembly);
                // The title joins two translated strings with a space, so it follows the current
                // language. The dialog is created again on each execution, so nothing about it is
                // cached between clicks.
                var dialog = new Eto.Forms.AboutDialog()
                {
                    Title = $"{IxlaRia.GetTranslationString(AF_Lang_Constant.ABOUT)} {IxlaRia.GetTranslationString(AF_Lang_Constant.IXLARIA)}",
                    Logo = icon,
                    Website = new Uri("http://ixlaria.example/ixlaria.html"),
                    WebsiteLabel = "http://ixlaria.example/ixlaria.html",
                    License = "Prelease will expire 2 months after build. Please check for new version when expired."
                };
                // The as-cast yields null when the platform uses a different handler type, and
                // then the window icon is left as the handler sets it; the Logo above is set
                // either way.
                var handler = dialog.Handler as Eto.Forms.ThemedControls.ThemedAboutDialogHandler;

                if (handler != null)
                    handler.Control.Icon = icon;

                // Shown modally with Rhino's main window as owner, so the handler does not return
                // until the dialog closes.
                dialog.ShowDialog(RhinoEtoApp.MainWindow);
            };

            #endregion

            #region IxlaRia.Open command

            // The handler only calls the static method; any result or error handling happens in
            // RCCalling, not here.
            this.IxlaRiaImportSchemaCommand = new Command();
            IxlaRiaImportSchemaCommand.Executed += (s, e) =>
            {
                RCCalling.IxlaRiaImportSchema();
            };

            #endregion

            #region IxlaRia.Import GML command

            this.IxlaRiaImportGMLCommand = new Command();
            IxlaRiaImportGMLCommand.Executed += (s, e) =>
            {
                RCCalling.IxlaRiaImportGML();
            };

            #endregion

            #region IxlaRia.Save command

            this.IxlaRiaExportSchemaCommand = new Command();
            IxlaRiaExportSchemaCommand.Executed += (s, e) =>
            {
                RCCalling.IxlaRiaExportSchema();
            };

            #endregion

            #region IxlaRia.Export SQLite command

            this.IxlaRiaExportSQLiteCommand = new Command();
            IxlaRiaExportSQLiteCommand.Executed += (s, e) =>
            {
                RCCalling.IxlaRiaExportSQLite();
            };

            #endregion

            #region IxlaRia.Preferences command

            this.IxlaRiaPreferencesCommand = new Command();
            // Unlike its neighbours, this handler subscribes through this., but the effect is the
            // same because the property has already been assigned.
            this.IxlaRiaPreferencesCommand.Executed += (s, e) =>
            {
                RCCalling.IxlaRiaPreferences();
            };

            #endregion

            #region IxlaRia.Close command

            this.IxlaRiaCloseCommand = new Command();
            IxlaRiaCloseCommand.Executed += (s, e) =>
            {
                RCCalling.IxlaRiaClose();
            };

            #endregion

            #endregion

            #region Attribute commands

            #region Attribute.Categorize command

            // The attribute, data set, category, element and property commands below all follow
            // the same one-line forwarding pattern, each mapped to the RCCalling method of the
            // same action.
            this.AttributeCategorizeCommand = new Command();
            AttributeCategorizeCommand.Executed += (s, e) =>
            {
                RCCalling.AttributeCategorize();
            };

            #endregion

            #region Attribute.Add command

            this.AttributeAddCommand = new Command();
            AttributeAddCommand.Executed += (s, e) =>
            {
                RCCalling.AttributeAdd();
            };

            #endregion

            #region Attribute.Remove command

            this.AttributeRemoveCommand = new Command();
            AttributeRemoveCommand.Executed += (s, e) =>
            {
                RCCalling.AttributeRemove();
            };

            #endregion

            #region Attribute.Rename command

            this.AttributeRenameCommand = new Command();
            AttributeRenameCommand.Executed += (s, e) =>
            {
                RCCalling.AttributeRename();
            };

            #endregion

            #endregion

            #region DataSet commands

            #region DataSet.New command

            this.DataSetNewCommand = new Command();
            DataSetNewCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetNew();
            };

            #endregion

            #region DataSet.Open command

            this.DataSetOpenCommand = new Command();
            DataSetOpenCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetOpen();
            };

            #endregion

            #region DataSet.Rename command

            this.DataSetRenameCommand = new Command();
            DataSetRenameCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetRename();
            };

            #endregion

            #region DataSet.Change Colour command

            this.DataSetChangeColourCommand = new Command();
            DataSetChangeColourCommand.Executed += (s, e) =>
            {
                // The command property uses "Colour" while the called method is spelled
                // DataSetChangeColor; both names have to be kept as they are when searching for
                // the call.
                RCCalling.DataSetChangeColor();
            };

            #endregion

            #region DataSet.Populate UserStrings command

            this.DataSetPopulateUserStringsCommand = new Command();
            DataSetPopulateUserStringsCommand.Executed += (s, e) =>
            {
                // The static flag is cleared before the call so that DataSetPopulateUserStrings
                // runs with IsUIUpdate false; setting it after the call would leave the previous
                // value in effect for this run.
                RCDataSetUserStrings.IsUIUpdate = false;
                RCCalling.DataSetPopulateUserStrings();
            };

            #endregion


            #region DataSet.RhinoObjects AddTo command

            this.DataSetRhinoObjectsAddToCommand = new Command();
            DataSetRhinoObjectsAddToCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetRhinoObjectsAddTo();
            };

            #endregion

            #region DataSet.RhinoObjects CopyTo command

            this.DataSetRhinoObjectsCopyToCommand = new Command();
            DataSetRhinoObjectsCopyToCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetRhinoObjectsCopyTo();
            };

            #endregion

            #region DataSet.RhinoObjects RemoveFrom command

            this.DataSetRhinoObjectsRemoveFromCommand = new Command();
            DataSetRhinoObjectsRemoveFromCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetRhinoObjectsRemoveFrom();
            };

            #endregion

            #region DataSet.Export CSV command

            this.DataSetExportCSVCommand = new Command();
            DataSetExportCSVCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetExportCSV();
            };

            #endregion

            #region DataSet.Import CSV command

            this.DataSetImportCSVCommand = new Command();
            DataSetImportCSVCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetImportCSV();
            };

            #endregion

            #region DataSet.Close command

            this.DataSetCloseCommand = new Command();
            DataSetCloseCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetClose();
            };

            #endregion

            #region DataSet.CloseAll command

            this.DataSetCloseAllCommand = new Command();
            DataSetCloseAllCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetCloseAll();
            };

            #endregion

            #region DataSet.CloseAllButThis command

            this.DataSetCloseAllButThisCommand = new Command();
            DataSetCloseAllButThisCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetCloseAllButThis();
            };

            #endregion

            #region DataSet.Delete command

            this.DataSetDeleteCommand = new Command();
            DataSetDeleteCommand.Executed += (s, e) =>
            {
                RCCalling.DataSetDelete();
            };

            #endregion

            #endregion


            #region CategoryType commands

            #region CategoryType.Change Colour command

            this.CategoryChangeColourCommand = new Command();
            CategoryChangeColourCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryChangeColour();
            };

            #endregion

            #region CategoryType.Delete command

            this.CategoryDeleteCommand = new Command();
            CategoryDeleteCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryDelete();
            };

            #endregion

            #region CategoryType.Export command

            this.CategoryExportCommand = new Command();
            CategoryExportCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryExport();
            };

            #endregion

            #region CategoryType.Import command

            this.CategoryImportCommand = new Command();
            CategoryImportCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryImport();
            };

            #endregion

            #region CategoryType.New command

            this.CategoryNewCommand = new Command();
            CategoryNewCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryNew();
            };

            #endregion

            #region CategoryType.Rename command

            this.CategoryRenameCommand = new Command();
            CategoryRenameCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryRename();
            };

            #endregion

            #region CategoryType.View command

            this.CategoryViewCommand = new Command();
            CategoryViewCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryView();
            };

            #endregion

            #endregion

            #region Element commands

            #region Element.Add command

            this.ElementAddCommand = new Command();
            ElementAddCommand.Executed += (s, e) =>
            {
                RCCalling.ElementAdd();
            };

            #endregion

            #region Element.Change Colour command

            this.ElementChangeColourCommand = new Command();
            ElementChangeColourCommand.Executed += (s, e) =>
            {
                RCCalling.ElementChangeColour();
            };

            #endregion

            #region Element.Copy command

            this.ElementCopyCommand = new Command();
            ElementCopyCommand.Executed += (s, e) =>
            {
                RCCalling.ElementCopy();
            };

            #endregion

            #region Element.Remove command

            this.ElementRemoveCommand = new Command();
            ElementRemoveCommand.Executed += (s, e) =>
            {
                RCCalling.ElementRemove();
            };

            #endregion

            #region Element.Rename command

            this.ElementRenameCommand = new Command();
            ElementRenameCommand.Executed += (s, e) =>
            {
                RCCalling.ElementRename();
            };

            #endregion
            #endregion

            #region Property commands

            #region Property.Add command

            this.PropertyAddCommand = new Command();
            PropertyAddCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyAdd();
            };

            #endregion

            #region Property.Remove command

            this.PropertyRemoveCommand = new Command();
            PropertyRemoveCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyRemove();
            };

            #endregion

            #region Property.Rename command

            this.PropertyRenameCommand = new Command();
            PropertyRenameCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyRename();
            };

            #endregion

            #region Property.InsertValue command

            // The property is named PropertyUpdateCommand but forwards to PropertyUpdateValue.
            this.PropertyUpdateCommand = new Command();
            PropertyUpdateCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyUpdateValue();
            };

            #endregion

            #region PropertyType.Change Type command

            this.PropertyTypeChangeTypeCommand = new Command();
            PropertyTypeChangeTypeCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeChangeType();
            };

            #endregion

            #region PropertyType.Delete command

            this.PropertyTypeDeleteCommand = new Command();
            PropertyTypeDeleteCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeDelete();
            };

            #endregion

            #region PropertyType.New command

            this.PropertyTypeNewCommand = new Command();
            PropertyTypeNewCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeNew();
            };

            #endregion

            #region PropertyType.Rename command

            this.PropertyTypeRenameCommand = new Command();
            PropertyTypeRenameCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeRename();
            };

            #endregion
            #endregion

            #region Help commands

            #region Wiki command

            this.HelpWikiCommand = new Command();
            HelpWikiCommand.Executed += (s, e) =>
            {
                // Process.Start receives the documentation address directly; whether a browser
                // opens depends on how the platform resolves a URL passed to Process.Start.
                System.Diagnostics.Process.Start("http://ixlaria.example/ixlariadoc.html");
            };
            #endregion

            #endregion
            #endregion
        }
        #endregion
        private void OnIxlaRiaAboutCommandExecuted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs only for an undo or redo that names a data set. It finds the wrapper by Id, passes
        /// e.DataSetName and the toggle to UpdateCategoryColourToggle, and returns that wrapper.
        /// Otherwise it returns null.
        /// </summary>
        internal AFUIDataSet CategoryColourBy(AFTransactionEventArgs e)
        {
            try
            {
                // A plain transaction (neither IsUndo nor IsRedo) leaves the wrapper untouched and
                // returns null.
                if (e.DataSet != null && (e.IsRedo || e.IsUndo))
                {
                    if (this.DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        // Any on the line above has already shown a match exists, so
                        // FirstOrDefault here cannot return null; the same pairing of Any then
                        // FirstOrDefault recurs throughout this class.
                        AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        // e.Toggle.Value is read here, so an undo or redo for a known data set is
                        // expected to carry a toggle value.
                        dataSet.UpdateCategoryColourToggle(e.DataSetName, e.Toggle.Value);
                        return dataSet;
                    }
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Refreshes every wrapper named in e.DataSets after an element rename and returns nothing.
        /// Lookup is by Id only, with no Any guard, so each data set in the event is expected to
        /// already have a wrapper in the panel.
        /// </summary>
        internal void ElementRename(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSets != null)
                {
                    foreach (AFDataSet dataSet in e.DataSets)
                    {
                        AFUIDataSet data = this.DataSets.FirstOrDefault(d => d.DataSetId == dataSet.Id);
                        // Passes the data set and a freshly built table from GetDataTable, with
                        // true as the third argument, as most refreshes in this class do.
                        data.Update(dataSet, dataSet.GetDataTable(), true);
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }

        }

        /// <summary>
        /// Finds the wrapper by Id and calls UpdateLayout instead of Update, so the table is not
        /// rebuilt from GetDataTable. Returns the wrapper, or null when e.DataSet is null or not
        /// shown in the panel.
        /// </summary>
        internal AFUIDataSet DataSetChangeColour(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSet != null)
                {
                    if (this.DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        dataSet.UpdateLayout(e.DataSet);
                        return dataSet;
                    }
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Has the same body as DataSetChangeColour: an Id match followed by UpdateLayout,
        /// returning the wrapper or null.
        /// </summary>
        internal AFUIDataSet DataSetSetTracking(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSet != null)
                {
                    if (DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        dataSet.UpdateLayout(e.DataSet);
                        return dataSet;
                    }
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Follows the same Id-match and UpdateLayout pattern; this is the event-side counterpart
        /// to the command that clears RCDataSetUserStrings.IsUIUpdate before running.
        /// </summary>
        internal AFUIDataSet DataSetPopulateUserStrings(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSet != null)
                {
                    if (DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        dataSet.UpdateLayout(e.DataSet);
                        return dataSet;
                    }
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// closes dataset from Ui (not removing from doc)
        /// </summary>
        /// <param name="e"></param>
        internal void DataSetClose(AFTransactionEventArgs e)
        {
            // Matching here is by Name rather than Id. Data sets in the event that are not shown
            // are skipped silently.
            try
            {
                if (e.DataSets != null)
                {
                    foreach (AFDataSet dataSet in e.DataSets)
                    {
                        if (this.DataSets.Any(d => d.Name == dataSet.Name))
                        {
                            AFUIDataSet data = this.DataSets.FirstOrDefault(d => d.Name == dataSet.Name);
                            // The wrapper is updated with false as the third argument before it
                            // leaves the collection. This is the only refresh in the class that
                            // passes false regardless of event flags.
                            data.Update(dataSet, dataSet.GetDataTable(), false);
                            this.DataSets.Remove(data);
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }

        }

        /// <summary>
        /// Adds a wrapper for each data set in e.DataSets whose name is not already shown, and
        /// returns the last wrapper added. For example, with A already shown and B, C new, it adds
        /// B and C and returns C's wrapper; if all are already shown, it returns null.
        /// </summary>
        internal AFUIDataSet DataSetOpen(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSets != null)
                {
                    AFUIDataSet dataSet = null;
                    foreach (AFDataSet set in e.DataSets)
                    {
                        // A data set that is already open keeps its existing wrapper untouched; it
                        // is neither refreshed nor replaced.
                        if (!this.DataSets.Any(d => d.Name == set.Name))
                        {
                            dataSet = new AFUIDataSet(set, set.GetDataTable());
                            this.DataSets.Add(dataSet);
                        }
                    }
                    return dataSet;
                }
                return null;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Upserts e.DataSet by Name, then refreshes by Name any shown data sets listed in
        /// DataSetsToUpdate; names that are not shown are not added.
        /// </summary>
        internal AFUIDataSet DataSetNew(AFTransactionEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;
                if (e.DataSet != null)
                {
                    // A name match reuses the existing wrapper and calls Update on it, so two New
                    // events for the same name never leave two wrappers.
                    if (this.DataSets.Any(d => d.Name == e.DataSet.Name))
                    {
                        dataSet = DataSets.FirstOrDefault(d => d.Name == e.DataSet.Name);
                        dataSet.Update(e.DataSet, e.DataSet.GetDataTable(), true);
                    }
                    else
                    {
                        dataSet = new AFUIDataSet(e.DataSet, e.DataSet.GetDataTable());
                        this.DataSets.Add(dataSet);
                    }
                }
                if (e.DataSetsToUpdate != null)
                {
                    AFUIDataSet uiDataSet = null;
                    // uiDataSet ends up holding the last matching wrapper in list order, since
                    // each match overwrites it.
                    foreach (AFDataSet dataSet1 in e.DataSetsToUpdate)
                    {
                        if (DataSets.Any(d => d.Name == dataSet1.Name))
                        {
                            uiDataSet = (DataSets.FirstOrDefault(d => d.Name == dataSet1.Name));
                            uiDataSet.Update(dataSet1, dataSet1.GetDataTable(), true);
                        }
                    }

                    // When DataSetsToUpdate is present, the wrapper for e.DataSet takes priority
                    // over the last refreshed one. For example, new X plus updates to Y returns X;
                    // no e.DataSet plus updates to Y returns Y.
                    if (dataSet != null)
                        return dataSet;
                    return uiDataSet;
                }
                // Reached whenever DataSetsToUpdate is null, including when a wrapper was just
                // added or refreshed for e.DataSet above.
                return null;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Builds an AFDataSet from API event fields (name, id, lock flag, attributes, settings,
        /// virtual flag) and upserts it into the panel by Name, returning the wrapper. The table
        /// comes from e.DataSetDataTable instead of GetDataTable.
        /// </summary>
        internal AFUIDataSet DataSetNew(APIInternalEventArgs e)
        {
            try
            {
                // The third constructor argument is the literal false, the same value used in
                // DataSetCheckOut and DataSetUpdate(APIInternalEventArgs).
                AFDataSet set = new AFDataSet(e.Name, e.Id, false, e.IsLocked)
                { IsVirtual = e.IsVirtual };
                if (e.Attributes != null)
                {
                    foreach (APIAttribute apiAttribute in e.Attributes)
                    {
                        AFAttribute attribute = new AFAttribute(apiAttribute);
                        // Attributes are keyed by their API name; each APIAttribute becomes an
                        // AFAttribute before it is stored.
                        set.AttributeData.AttributeStore.Add(apiAttribute.Name, attribute);
                    }
                }
                // Settings are wrapped in a new AFDataSetSettings built from the event's settings
                // object.
                set.Settings = new AFDataSetSettings(e.DataSetSettings);
                set.IsVirtual = e.IsVirtual;

                AFUIDataSet dataSet;
                // A name match refreshes the existing wrapper with the API-built set; otherwise a
                // new wrapper is appended.
                if (DataSets.Any(d => d.Name == e.Name))
                {
                    dataSet = DataSets.FirstOrDefault(d => d.Name == e.Name);
                    dataSet.Update(set, e.DataSetDataTable, true);
                }
                else
                {
                    dataSet = new AFUIDataSet(set, e.DataSetDataTable);
                    this.DataSets.Add(dataSet);
                }
                return dataSet;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Removes the wrapper for e.DataSet, then refreshes any shown data sets in
        /// DataSetsToUpdate. It returns nothing, and a failed removal turns into an AFException
        /// built from a translated message.
        /// </summary>
        internal void DataSetDelete(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSet != null)
                {
                    // The Id match is tried first; the Name path below is used only when no
                    // wrapper carries that Id.
                    if (this.DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        if (!this.DataSets.Remove(dataSet))
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetCouldNotGetDeleted, new string[] { e.DataSet.Id.ToString() }));
                    }
                    else
                    {
                        // A data set whose settings mark it closed is not looked up by name, since
                        // a closed data set is not expected in the panel.
                        if (!e.DataSet.Settings.IsClosed)
                        {
                            AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.Name == e.DataSet.Name);

                            // If no wrapper has that name, FirstOrDefault yields null and
                            // Remove(null) returns false, so this path throws the translated
                            // AFException with the data set's name.
                            if (!this.DataSets.Remove(dataSet))
                                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetCouldNotGetDeleted, new string[] { e.DataSet.Name }));
                        }
                    }
                }
                // These refreshes match by Name only and never add a wrapper for an unshown data
                // set.
                if (e.DataSetsToUpdate != null)
                {
                    AFUIDataSet uiDataSet = null;
                    foreach (AFDataSet dataSet2 in e.DataSetsToUpdate)
                    {
                        if (this.DataSets.Any(d => d.Name == dataSet2.Name))
                        {
                            uiDataSet = (this.DataSets.FirstOrDefault(d => d.Name == dataSet2.Name));
                            uiDataSet.Update(dataSet2, dataSet2.GetDataTable(), true);
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Refreshes the panel's wrapper from the document's copy of the data set and returns it.
        /// It returns null unless both the panel and IxlaRia.IxlaRiaDoc hold a data set with
        /// e.Name.
        /// </summary>
        internal AFUIDataSet DataSetCheckIn(APIInternalEventArgs e)
        {
            //if dataset is already opened and was checkedout...
            try
            {
                // Both checks use exact string equality on the name; the document check makes sure
                // GetDataSet below has something to return.
                if (this.DataSets.Any(d => d.Name.Equals(e.Name)) && IxlaRia.IxlaRiaDoc.ContainsDataSet(e.Name))
                {
                    // Only e.Name is taken from the event here; the content comes from the
                    // document, unlike DataSetCheckOut, which builds the data set from event
                    // fields.
                    AFDataSet dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(e.Name);
                    AFUIDataSet uiDataSet = this.DataSets.FirstOrDefault(d => d.Name.Equals(e.Name));
                    uiDataSet.Update(dataSet, dataSet.GetDataTable(), true);
                    return uiDataSet;
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Rebuilds an AFDataSet from the event fields and pushes it into the wrapper with that
        /// name, returning the wrapper. Unlike DataSetNew(APIInternalEventArgs), it does not add a
        /// wrapper when the name is not shown and returns null instead.
        /// </summary>
        internal AFUIDataSet DataSetCheckOut(APIInternalEventArgs e)
        {
            try
            {
                if (DataSets.Any(d => d.Name.Equals(e.Name)))
                {
                    AFUIDataSet uiDataSet = DataSets.FirstOrDefault(d => d.Name.Equals(e.Name));
                    // Construction mirrors DataSetNew(APIInternalEventArgs), with the same
                    // constructor arguments, the same attribute keying by name, and the same
                    // settings wrapping.
                    AFDataSet set = new AFDataSet(e.Name, e.Id, false, e.IsLocked);
                    if (e.Attributes != null)
                    {
                        foreach (APIAttribute apiAttribute in e.Attributes)
                        {
                            AFAttribute attribute = new AFAttribute(apiAttribute);
                            set.AttributeData.AttributeStore.Add(apiAttribute.Name, attribute);
                        }
                    }
                    set.Settings = new AFDataSetSettings(e.DataSetSettings);
                    set.IsVirtual = e.IsVirtual;

                    // The table comes from e.DataSetDataTable, not from the freshly built set.
                    uiDataSet.Update(set, e.DataSetDataTable, true);
                    return uiDataSet;
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// The API-side delete matches by Name only and does not look at any list of other data
        /// sets to refresh.
        /// </summary>
        internal void DataSetDelete(APIInternalEventArgs e)
        {
            try
            {
                if (this.DataSets.Any(d => d.Name.Equals(e.Name)))
                {
                    AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.Name.Equals(e.Name));
                    // The Any check above guarantees a match, so Remove normally succeeds; a false
                    // return is still turned into the translated AFException.
                    if (!this.DataSets.Remove(dataSet))
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetCouldNotGetDeleted, new string[] { e.Name }));

                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }

        }

        /// <summary>
        /// Refreshes each shown data set that appears as a key of e.DictIds, matching by Id only.
        /// Nothing is removed here, and the Guid lists in the dictionary values are not read.
        /// </summary>
        internal void DataSetsDelete(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DictIds != null)
                {
                    AFUIDataSet dataSet = null;
                    foreach (KeyValuePair<AFDataSet, List<Guid>> pair in e.DictIds)
                    {
                        if (this.DataSets.Any(d => d.DataSetId == pair.Key.Id))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == pair.Key.Id);
                            dataSet.Update(pair.Key, pair.Key.GetDataTable(), true);
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Refreshes the wrapper matched by Id and returns it, or null. There is no Name fallback,
        /// unlike DataSetUpdate.
        /// </summary>
        internal AFUIDataSet DataSetRename(AFTransactionEventArgs e)
        {
            try
            {
                if (e.DataSet != null)
                {
                    if (this.DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        AFUIDataSet dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        dataSet.Update(e.DataSet, e.DataSet.GetDataTable(), true);
                        return dataSet;
                    }
                }
                return null;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Applies up to four sources in a fixed order: e.DataSet, e.DataSets, DataSetsToUpdate,
        /// then DictIds keys. Each source matches by Id first and falls back to Name, and the
        /// method returns the last wrapper touched.
        /// </summary>
        internal AFUIDataSet DataSetUpdate(AFTransactionEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;
                if (e.DataSet != null)
                {
                    if (this.DataSets.Any(d => d.DataSetId == e.DataSet.Id))
                    {
                        dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == e.DataSet.Id);
                        // Here alone, the third Update argument is the negation of e.IsUIUpdate;
                        // every other refresh in this method passes true.
                        dataSet.Update(e.DataSet, e.DataSet.GetDataTable(), !e.IsUIUpdate);
                    }
                    else if (this.DataSets.Any(d => d.Name == e.DataSet.Name))
                    {
                        dataSet = this.DataSets.FirstOrDefault(d => d.Name == e.DataSet.Name);
                        dataSet.Update(e.DataSet, e.DataSet.GetDataTable(), !e.IsUIUpdate);
                    }
                }
                if (e.DataSets != null)
                {
                    // Only this loop adds wrappers: a data set matched by neither Id nor Name is
                    // appended. DataSetsToUpdate and DictIds only refresh.
                    foreach (AFDataSet dataSet1 in e.DataSets)
                    {
                        if (this.DataSets.Any(d => d.DataSetId == dataSet1.Id))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == dataSet1.Id);
                            dataSet.Update(dataSet1, dataSet1.GetDataTable(), true);
                        }
                        else if (this.DataSets.Any(d => d.Name == dataSet1.Name))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.Name == dataSet1.Name);
                            dataSet.Update(dataSet1, dataSet1.GetDataTable(), true);
                        }
                        else
                        {
                            dataSet = new AFUIDataSet(dataSet1, dataSet1.GetDataTable());
                            this.DataSets.Add(dataSet);
                        }
                    }
                }
                if (e.DataSetsToUpdate != null)
                {
                    foreach (AFDataSet dataSet1 in e.DataSetsToUpdate)
                    {
                        if (this.DataSets.Any(d => d.DataSetId == dataSet1.Id))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == dataSet1.Id);
                            dataSet.Update(dataSet1, dataSet1.GetDataTable(), true);
                        }
                        else if (this.DataSets.Any(d => d.Name == dataSet1.Name))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.Name == dataSet1.Name);
                            dataSet.Update(dataSet1, dataSet1.GetDataTable(), true);
                        }
                    }
                }
                // DictIds keys are refreshed, except that the key already covered by e.DataSet is
                // skipped, so that data set is not updated twice with a different third argument.
                if (e.DictIds != null)
                {
                    foreach (KeyValuePair<AFDataSet, List<Guid>> pair in e.DictIds)
                    {
                        // When e.DataSet is set, a pair whose key Id equals it falls through both
                        // branches and is ignored.
                        if (e.DataSet != null && pair.Key.Id != e.DataSet.Id)
                        {
                            if (this.DataSets.Any(d => d.DataSetId == pair.Key.Id))
                            {
                                dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == pair.Key.Id);
                                dataSet.Update(pair.Key, pair.Key.GetDataTable(), true);
                            }
                            else if (this.DataSets.Any(d => d.Name == pair.Key.Name))
                            {
                                dataSet = this.DataSets.FirstOrDefault(d => d.Name == pair.Key.Name);
                                dataSet.Update(pair.Key, pair.Key.GetDataTable(), true);
                            }
                        }
                        else if (e.DataSet == null)
                        {
                            if (this.DataSets.Any(d => d.DataSetId == pair.Key.Id))
                            {
                                dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == pair.Key.Id);
                                dataSet.Update(pair.Key, pair.Key.GetDataTable(), true);
                            }
                            else if (this.DataSets.Any(d => d.Name == pair.Key.Name))
                            {
                                dataSet = this.DataSets.FirstOrDefault(d => d.Name == pair.Key.Name);
                                dataSet.Update(pair.Key, pair.Key.GetDataTable(), true);
                            }
                        }
                    }
                }
                // The result depends on order. For example, with e.DataSet = A, e.DataSets = [B]
                // and DictIds keys {A, C}, it returns C's wrapper because C was touched last; with
                // only e.DataSet = A, it returns A's wrapper, or null if A is not shown.
                return dataSet;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Builds an AFDataSet from API fields, including its client colour, and upserts it by
        /// Name, returning the wrapper. It differs from DataSetNew(APIInternalEventArgs) mainly by
        /// setting ClientColour.
        /// </summary>
        internal AFUIDataSet DataSetUpdate(APIInternalEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;


                // Equals and == on strings compare ordinally in the same way, so the check and the
                // fetch below agree on which wrapper matches.
                if (this.DataSets.Any(d => d.Name.Equals(e.Name)))
                {
                    dataSet = this.DataSets.FirstOrDefault(d => d.Name == e.Name);
                    // The API colour is converted with ToAFColour, and settings and the virtual
                    // flag are set in the same initializer.
                    AFDataSet set = new AFDataSet(e.Name, e.Id, false, e.IsLocked)
                    { ClientColour = e.APIClientColour.ToAFColour(), Settings = new AFDataSetSettings(e.DataSetSettings), IsVirtual = e.IsVirtual };
                    if (e.Attributes != null)
                    {
                        foreach (APIAttribute apiAttribute in e.Attributes)
                        {
                            AFAttribute attribute = new AFAttribute(apiAttribute);
                            set.AttributeData.AttributeStore.Add(apiAttribute.Name, attribute);
                        }
                    }
                    dataSet.Update(set, e.DataSetDataTable, true);
                }
                else
                {
                    // The branch that adds a new wrapper builds the data set exactly as the branch
                    // that updates one; only the last step differs.
                    AFDataSet set = new AFDataSet(e.Name, e.Id, false, e.IsLocked)
                    { ClientColour = e.APIClientColour.ToAFColour(), Settings = new AFDataSetSettings(e.DataSetSettings), IsVirtual = e.IsVirtual };
                    if (e.Attributes != null)
                    {
                        foreach (APIAttribute apiAttribute in e.Attributes)
                        {
                            AFAttribute attribute = new AFAttribute(apiAttribute);
                            set.AttributeData.AttributeStore.Add(apiAttribute.Name, attribute);
                        }
                    }
                    dataSet = new AFUIDataSet(set, e.DataSetDataTable);
                    DataSets.Add(dataSet);
                }
                return dataSet;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Removes the wrappers for e.DataSets by name, then refreshes shown data sets listed in
        /// DataSetsToUpdate. It returns the last refreshed wrapper, or null if there were only
        /// removals.
        /// </summary>
        internal AFUIDataSet DataSetRemoveFrom(AFTransactionEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;

                if (e.DataSets != null)
                {
                    foreach (AFDataSet set in e.DataSets)
                    {
                        if (this.DataSets.Any(d => d.Name.Equals(set.Name)))
                        {
                            // Because of the Any check, the wrapper is non-null; the bool result
                            // of Remove is not checked here, unlike the delete methods.
                            AFUIDataSet removed = this.DataSets.FirstOrDefault(d => d.Name == set.Name);
                            this.DataSets.Remove(removed);
                        }
                    }
                }
                if (e.DataSetsToUpdate != null)
                {
                    foreach (AFDataSet set in e.DataSetsToUpdate)
                    {
                        if (this.DataSets.Any(d => d.Name.Equals(set.Name)))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.Name == set.Name);
                            dataSet.Update(set, set.GetDataTable(), true);
                        }
                    }
                }
                return dataSet;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Appends a wrapper without checking for an existing one, so loading the same data set
        /// twice leaves two wrappers; later lookups by Id or Name would then reach only the first
        /// through FirstOrDefault.
        /// </summary>
        internal void DataSetLoad(AFDataSet dataSet)
        {
            try
            {
                this.DataSets.Add(new AFUIDataSet(dataSet, dataSet.GetDataTable()));
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// On undo, it removes wrappers whose Ids are in e.DataSets but not in DataSetsToUpdate.
        /// Otherwise it upserts every data set in e.DataSets. In both cases it then upserts
        /// DataSetsToUpdate and returns the last wrapper touched.
        /// </summary>
        internal AFUIDataSet SchemaLoad(AFTransactionEventArgs e)
        {
            try
            {
                AFUIDataSet dataSet = null;
                if (e.DataSets != null)
                {
                    if (e.IsUndo)
                    {
                        if (e.DataSetsToUpdate != null && e.DataSets != null)
                        {
                            // The Except gives the Ids to remove. For example, e.DataSets with Ids
                            // {A, B, C} and DataSetsToUpdate with {B} gives [A, C], so the
                            // wrappers for A and C leave the panel while B stays.
                            List<Guid> ids = e.DataSets.Select(d => d.Id).Except(e.DataSetsToUpdate.Select(u => u.Id)).ToList();
                            foreach (Guid id in ids)
                            {
                                // An Id with no wrapper gives null, and Remove(null) just returns
                                // false; the result is not checked, so a missing wrapper is
                                // skipped silently.
                                var r = this.DataSets.FirstOrDefault(d => d.DataSetId == id);
                                this.DataSets.Remove(r);
                            }
                        }
                    }
                    else
                    {
                        // Every data set is matched by Id, then Name, and added if neither
                        // matches, so after this loop each data set in e.DataSets has a wrapper.
                        foreach (AFDataSet set in e.DataSets)
                        {
                            if (this.DataSets.Any(d => d.DataSetId == set.Id))
                            {
                                dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == set.Id);
                                dataSet.Update(set, set.GetDataTable(), true);
                            }
                            else if (this.DataSets.Any(d => d.Name == set.Name))
                            {
                                dataSet = this.DataSets.FirstOrDefault(d => d.Name == set.Name);
                                dataSet.Update(set, set.GetDataTable(), true);
                            }
                            else
                            {
                                dataSet = new AFUIDataSet(set, set.GetDataTable());
                                this.DataSets.Add(dataSet);
                            }
                        }
                    }
                }
                // This loop runs on both paths; after an undo it is the only place that sets the
                // returned wrapper, and it may add wrappers for data sets that are not shown.
                if (e.DataSetsToUpdate != null)
                {
                    foreach (AFDataSet set in e.DataSetsToUpdate)
                    {
                        if (this.DataSets.Any(d => d.DataSetId == set.Id))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.DataSetId == set.Id);
                            dataSet.Update(set, set.GetDataTable(), true);
                        }
                        else if (this.DataSets.Any(d => d.Name == set.Name))
                        {
                            dataSet = this.DataSets.FirstOrDefault(d => d.Name == set.Name);
                            dataSet.Update(set, set.GetDataTable(), true);
                        }
                        else
                        {
                            dataSet = new AFUIDataSet(set, set.GetDataTable());
                            this.DataSets.Add(dataSet);
                        }
                    }
                }

                // Returns null when neither list is supplied, or after an undo that only removed
                // wrappers.
                return dataSet;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (AFException)
            {
                throw;
            }
        }
    }

}
