/*
 * Builds a 20-pixel-high status bar: a 1-pixel border line on top, then a row of three labels
 * showing the counts of data sets, categories and property types. The labels are separated by
 * 1-pixel border-coloured panels, and an expanding spacer pushes a final divider to the right. The
 * labels bind through their DataContext, which this constructor does not set. Their text therefore
 * depends on an AFPanelViewModel context being given to them or inherited from a parent. Here the
 * ViewModel property only supplies the border colour.
 */
using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;
using Eto.Forms;
using System;

namespace IxlaRia.UI.Layouts
{
    internal class AFGlobalStatusBar : StackLayout
    {
        #region Properties

        internal AFPanelViewModel ViewModel { get; private set; }

        #endregion Properties

        internal AFGlobalStatusBar(AFPanelViewModel viewModel) : base()
        {
            ViewModel = viewModel;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BackgroundColor = Eto.Drawing.Colors.Transparent;

            Orientation = Orientation.Vertical;
            // The height of 20 is the 1-pixel top line plus the 19-pixel bottom bar below it.
            Height = 20;

            // Setting expand to false keeps the top line at its 1-pixel height instead of sharing
            // the spare vertical space.
            Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Height = 1 }, VerticalAlignment.Top, expand: false));

            var dataSetLabel = new Label()
            {
                ID = "DataSetLabel",
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                TextAlignment = TextAlignment.Center,
                Width = 120,
            };
            // The converter prefixes the count with a translated caption. For example,
            // NumberOfDataSets = 3 gives the caption followed by ": 3". The two bindings below
            // follow the same pattern for categories and property types.
            dataSetLabel.BindDataContext(
                c => c.Text,
                Binding.Property<AFPanelViewModel, int>(vm => vm.NumberOfDataSets)
                .Convert<string>(v => IxlaRia.GetTranslationString(AF_Lang_Constant.DataSets) + ": " + v.ToString()),
                DualBindingMode.OneWay);

            var categoryLabel = new Label()
            {
                ID = "CategoryLabel",
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                TextAlignment = TextAlignment.Center,
                Width = 120
            };
            categoryLabel.BindDataContext(
                c => c.Text,
                Binding.Property<AFPanelViewModel, int>(vm => vm.NumberOfCategories)
                .Convert<string>(v => IxlaRia.GetTranslationString(AF_Lang_Constant.CATEGORIES) + ": " + v.ToString()),
                DualBindingMode.OneWay);

            var propertyTypeLabel = new Label()
            {
                ID = "PropertyTypeLabel",
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                TextAlignment = TextAlignment.Center,
                Width = 120,
            };
            propertyTypeLabel.BindDataContext(
                c => c.Text,
                Binding.Property<AFPanelViewModel, int>(vm => vm.NumberOfPropertyTypes)
                .Convert<string>(v => IxlaRia.GetTranslationString(AF_Lang_Constant.PropertyTypes) + ": " + v.ToString()),
                DualBindingMode.OneWay);

            // An inner horizontal row holds the labels and dividers, and its items are centred
            // vertically in its 19-pixel height.
            StackLayout bottomBar = new StackLayout()
            {
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                Orientation = Orientation.Horizontal,
                Height = 19
            };
            bottomBar.Items.Add(new StackLayoutItem(dataSetLabel, HorizontalAlignment.Left));
            bottomBar.Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }));
            bottomBar.Items.Add(new StackLayoutItem(categoryLabel, HorizontalAlignment.Left));
            bottomBar.Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }));
            bottomBar.Items.Add(new StackLayoutItem(propertyTypeLabel, HorizontalAlignment.Left));
            bottomBar.Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }));
            // This transparent panel expands to take all leftover width, so the last divider sits
            // at the right edge.
            bottomBar.Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = Eto.Drawing.Colors.Transparent }, expand: true));
            bottomBar.Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }));
            // The bottom bar is aligned to the bottom and allowed to expand, so it fills the space
            // under the top line.
            Items.Add(new StackLayoutItem(bottomBar, VerticalAlignment.Bottom, true));
        }
    }
}
