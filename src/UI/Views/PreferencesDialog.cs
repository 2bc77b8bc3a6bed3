/*
 * Builds a resizable preferences dialog around a view model: a filter text box, a two-column grid
 * over the view model's Store, and a row of Default, Cancel and OK buttons. The buttons run view
 * model commands. The Executed handlers attached in the constructor make Cancel and OK set Result
 * and close the dialog, while Default does not close it here. A lazily created shared instance is
 * kept in a static field.
 */
using Eto.Forms;
using Eto.Drawing;
using Translation = IxlaRia.Lang.Enum.AF_Lang_Constant;
using TranslationInformation = IxlaRia.Lang.Enum.AF_Lang_Information;
using IxlaRia.UI.Controls;
using IxlaRia.UI.ViewModels;
using Rhino;
using System;
using IxlaRia.UI.Types;

namespace IxlaRia.UI.Views
{
  internal class PreferencesDialog : Dialog
  {
    private static PreferencesDialog instance;
    public static PreferencesDialog Instance
    {
      get
      {
        if(instance == null)
        {
          instance = new PreferencesDialog();
        }
        return instance;
      }
    }

    internal AFPreferencesDialogViewModel ViewModel { get; private set; }

    public PreferencesDialog()
    {
      //-- INITIATE --
      ViewModel = new AFPreferencesDialogViewModel();
      DataContext = ViewModel;

      Title = ViewModel.Title;
      ShowInTaskbar = false;
      Resizable = true;
      // With Resizable on, the grid can grow with the window but not shrink below 500 by 400.
      MinimumSize = new Size(500, 400);

      //-- EVENTS --
      ViewModel.CancelCommand.Executed += (s, e) =>
      {
        // This also runs for any other execution of CancelCommand, not only the button. Result is
        // set before Close so it can be read once the dialog has closed.
        ViewModel.Result = AFDialogResult.Cancel;
        Close();
      };
      ViewModel.OkCommand.Executed += (s, e) =>
      {
        ViewModel.Result = AFDialogResult.Ok;
        Close();
      };

      //-- LAYOUT --
      var layout = new StackLayout()
      {
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        BackgroundColor = Eto.Drawing.Colors.Transparent,
        Orientation = Orientation.Vertical,
        Padding = new Padding(10, 2, 10, 8)
      };

      //GRIDVIEW INTERNALS
      var textBoxFilter = new TextBox()
      {
        PlaceholderText = IxlaRia.GetTranslationString(TranslationInformation.TypeToFilter),
        Enabled = false
      };
      // The two-way binding keeps FilterText and the box in step. The box starts disabled, so the
      // user cannot type into it unless something enables it.
      textBoxFilter.BindDataContext((c) => c.Text, (AFPreferencesDialogViewModel vm) => vm.FilterText, DualBindingMode.TwoWay);
      textBoxFilter.TextChanged += new EventHandler<EventArgs>(OnFilterTextBoxTextChanged);

      // Rows come straight from ViewModel.Store. The Style name only takes effect where a style
      // with that name is registered.
      var listFilter = new GridView()
      {
        AllowColumnReordering = false,
        AllowMultipleSelection = false,
        Border = BorderType.Line,
        DataStore = ViewModel.Store,
        RowHeight = 24,
        Style = "AFPreferencesGridViewStyle",
        GridLines = GridLines.Both,
      };
      // Column IDs reuse the translated header text, so code that finds a column by ID must use
      // the same translation string.
      var nameColumn = new GridColumn()
      {
        Editable = false,
        HeaderTextAlignment = TextAlignment.Left,
        Width = 250,
        HeaderText = IxlaRia.GetTranslationString(Translation.Name),
        MinWidth = 100,
        MaxWidth = 1000,
        ID = IxlaRia.GetTranslationString(Translation.Name),
        Sortable = true,
        DataCell = new AFPreferencesNameCell()
      };
      // Only the value column is editable; the name column stays read-only.
      var valueColumn = new GridColumn()
      {
        Editable = true,
        HeaderTextAlignment = TextAlignment.Left,
        Width = 120,
        HeaderText = IxlaRia.GetTranslationString(Translation.Value),
        MinWidth = 100,
        MaxWidth = 1000,
        ID = IxlaRia.GetTranslationString(Translation.Value),
        Sortable = true,
        DataCell = new AFPreferencesValueCell()
      };
      listFilter.Columns.Add(nameColumn);
      listFilter.Columns.Add(valueColumn);

      var buttonField = new StackLayout()
      {
        HorizontalContentAlignment = HorizontalAlignment.Right,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        BackgroundColor = Eto.Drawing.Colors.Transparent,
        Orientation = Orientation.Horizontal,
        Spacing = 4,
        Padding = new Padding(0)
      };
      buttonField.Items.Add(new StackLayoutItem(new Button()
      {
        Width = 100,
        Height = 30,
        Text = IxlaRia.GetTranslationString(Translation.Default),
        Command = ViewModel.DefaultCommand
      }, HorizontalAlignment.Right, false));
      // The stretching empty panel pushes Cancel and OK to the right edge while Default stays at
      // the left.
      buttonField.Items.Add(new StackLayoutItem(new Panel(), HorizontalAlignment.Stretch, true));
      buttonField.Items.Add(new StackLayoutItem(new Button()
      {
        Width = 100,
        Height = 30,
        Text = IxlaRia.GetTranslationString(Translation.CANCEL),
        Command = ViewModel.CancelCommand
      }, HorizontalAlignment.Right, false));
      buttonField.Items.Add(new StackLayoutItem(new Button()
      {
        Width = 100,
        Height = 30,
        Text = IxlaRia.GetTranslationString(Translation.Ok),
        Command = ViewModel.OkCommand
      }, HorizontalAlignment.Right, false));

      //INIT NEW LAYOUT INTERNALS
      layout.Items.Add(new StackLayoutItem(textBoxFilter, false));
      // Fixed 8-pixel transparent spacers separate the filter, grid and buttons; only the grid
      // item expands with the dialog.
      layout.Items.Add(new StackLayoutItem(new Panel() { Height = 8, BackgroundColor = Eto.Drawing.Colors.Transparent }, false));
      layout.Items.Add(new StackLayoutItem(listFilter, true));
      layout.Items.Add(new StackLayoutItem(new Panel() { Height = 8, BackgroundColor = Eto.Drawing.Colors.Transparent }, false));
      layout.Items.Add(new StackLayoutItem(buttonField, false));

      Content = layout;
    }

    private void OnFilterTextBoxTextChanged(object sender, EventArgs e)
    {
    }
  }
}
