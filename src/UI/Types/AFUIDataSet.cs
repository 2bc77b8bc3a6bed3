/*
 * Represents one data set as a tab page. The tab shows a shortened name and a drawn icon, and its
 * content is an AFTabPageLayout built from the data set and its DataTable. Update refreshes the
 * name, icon and the layout's view model in place, and the smaller helpers forward a new data set
 * or a category colour toggle to the layout. Changes to Name and DataSetId raise PropertyChanged
 * for binding.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Properties;
using IxlaRia.UI.Layouts;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Runtime;
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace IxlaRia.UI.Types
{
    public class AFUIDataSet : TabPage, INotifyPropertyChanged
    {

        #region Notify Property Changed Event ==================================
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties =====================================================
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                // Only the tab label is shortened, through Truncate with a limit of 10 and an
                // ellipsis marker; Name keeps the full text.
                Text = name.Truncate(10, "…");
                NotifyPropertyChanged("Name");
                NotifyPropertyChanged("Name");
            }
        }

        private Guid dataSetId;
        public Guid DataSetId
        {
            get
            {
                return dataSetId;
            }
            set
            {
                dataSetId = value;
                NotifyPropertyChanged("DataSetId");
                NotifyPropertyChanged("DataSetId");
            }
        }
        #endregion

        #region Constructors ====================================================
        public AFUIDataSet()
        {
        }

        public AFUIDataSet(AFDataSet dataSet, DataTable dataTable)
        {
            try
            {
                Name = dataSet.Name;
                DataSetId = dataSet.Id;
                // The widget ID mirrors the data set name rather than its Guid.
                ID = dataSet.Name;
                DrawImage(dataSet);
                
                // On WPF the native control is a TabItem whose header is a StackPanel. On other
                // platforms the cast fails and the width step is skipped.
                var tabItem = ControlObject as TabItem;
                if (tabItem != null && tabItem.Header is StackPanel stackPanel)
                {
                    stackPanel.MinWidth = 42;
                }

                Content = new AFTabPageLayout(dataSet, dataTable);
            }
            catch (AFException)
            {
                throw;
            }
        }

        #endregion

        #region Update IxlaRia UI Dataset ======================================
        internal void Update(AFDataSet dataSet, DataTable dataTable, bool updateUI = true)
        {
            try
            {
                Name = dataSet.Name;
                ID = dataSet.Name;
                DrawImage(dataSet);

                if (Content is AFTabPageLayout layout)
                {
                    // Clearing to null first means the view model's setter sees a changed value
                    // even when the same data set instance is passed again. DataSetId is not
                    // reassigned here.
                    layout.ViewModel.DataSet = null;
                    layout.ViewModel.DataSet = dataSet;
                    layout.ViewModel.DataTable = dataTable;
                    // Callers can pass false to update the data without redrawing the layout.
                    if (updateUI)
                    {
                        layout.Update();
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Swaps only the layout's data set; the table and the display are left as they are.
        /// </summary>
        internal void UpdateLayout(AFDataSet dataSet)
        {
            if (Content is AFTabPageLayout layout)
            {
                layout.ViewModel.DataSet = dataSet;
            }
        }

        internal void UpdateCategoryColourToggle(string name, bool toggle)
        {
            if (Content is AFTabPageLayout layout)
            {
                layout.UpdateCategoryColourToggle(name, toggle);
            }
        }
        #endregion

        #region Image Drawing ===================================================
        private void DrawImage(AFDataSet dataSet)
        {
            // The canvas is 40 by 26. The 24 by 24 database icon sits at (1,1), and the optional
            // badge circle spans x 18 to 32 and y 0 to 14, overlapping the icon's upper right.
            Bitmap img = new Bitmap(new Size(40, 26), PixelFormat.Format32bppRgba);
            Graphics g = new Graphics(img)
            {
                AntiAlias = false
            };
            g.Clear(Brushes.Transparent);

            Eto.Drawing.Image dataBaseIcon = PlatformServiceProvider.Service.ToEto(Resources.Database);
            g.DrawImage(dataBaseIcon, 1, 1, 24, 24);

            // The badge is filled with the data set's client colour and outlined in black, and it
            // appears only for locked or virtual data sets.
            if (dataSet.IsLocked || dataSet.IsVirtual)
            {
                Color c = dataSet.ClientColour.ToEtoColor();
                g.FillEllipse(c, new Eto.Drawing.Rectangle(18, 0, 14, 14));
                g.DrawEllipse(Pens.Black, new Eto.Drawing.Rectangle(18, 0, 14, 14));
            }
            
            // The Graphics is disposed before the bitmap is assigned, which ends drawing on it.
            g.Dispose();
            Image = img;
        }
        #endregion
    }
}
