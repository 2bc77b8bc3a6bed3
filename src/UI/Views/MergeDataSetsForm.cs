/*
 * Builds a modal dialog that lists data set names from its view model and lets the user pick one
 * through a two-way selection binding. It records Ok or Cancel in the view model's Result before
 * closing. The message, list label, question and list are bound, so a caller can fill the view
 * model after construction. A lazily created shared instance is dropped on close, so the next
 * Instance access builds a fresh dialog with a fresh view model.
 */
using Eto.Forms;
using System;
using System.Linq.Expressions;
using Translation = IxlaRia.Lang.Enum.AF_Lang_Constant;
using IxlaRia.UI.ViewModels;
using IxlaRia.UI.Types;

namespace IxlaRia.UI.Views
{
  public class MergeDataSetsForm : Dialog
  {
    /// <summary>
    /// Set by Instance and cleared in OnClosed.
    /// </summary>
    private static MergeDataSetsForm instance;

    public static MergeDataSetsForm Instance
    {
      get
      {
        if (instance == null)
          instance = new MergeDataSetsForm();
        return instance;
      }
    }

    internal AFMergeDataSetsViewModel ViewModel { get; private set; }

    public MergeDataSetsForm()
    {
      ViewModel = new AFMergeDataSetsViewModel();
      DataContext = ViewModel;

      // The title and the button captions are read once here, so later changes to the view model
      // do not reach them.
      Title = ViewModel.Title;
      ShowInTaskbar = false;
      Resizable = false;

      var root = new StackLayout()
      {
        HorizontalContentAlignment = HorizontalAlignment.Stretch,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        BackgroundColor = Eto.Drawing.Colors.Transparent,
        Orientation = Orientation.Vertical
      };

      root.Items.Add(new StackLayoutItem(Bound(vm => vm.Message), VerticalAlignment.Top, false));
      root.Items.Add(new StackLayoutItem(Bound(vm => vm.ListBoxLabel), VerticalAlignment.Top, false));

      var listBox = new ListBox()
      {
        DataContext = ViewModel
      };
      // Bound, so the names a caller sets after the dialog is built are the ones listed.
      listBox.BindDataContext(l => l.DataStore, (AFMergeDataSetsViewModel vm) => vm.DataSetNames);
      // Two-way, so the chosen name lands in SelectedDataSetName for the caller to read after the
      // dialog closes.
      listBox.SelectedValueBinding.BindDataContext((AFMergeDataSetsViewModel vm) => vm.SelectedDataSetName, DualBindingMode.TwoWay);
      root.Items.Add(new StackLayoutItem(listBox, VerticalAlignment.Stretch, true));
      root.Items.Add(new StackLayoutItem(Bound(vm => vm.Question), VerticalAlignment.Center, false));

      var buttonLayout = new StackLayout()
      {
        HorizontalContentAlignment = HorizontalAlignment.Right,
        VerticalContentAlignment = VerticalAlignment.Stretch,
        BackgroundColor = Eto.Drawing.Colors.Transparent,
        Orientation = Orientation.Horizontal,
        Padding = new Eto.Drawing.Padding(4, 0, 0, 0)
      };
      var btn1 = new Button
      {
        Text = ViewModel.Button1Label,
        Size = new Eto.Drawing.Size(100, 30)
      };
      // The first button confirms and the second cancels. Both set Result before Close, so the
      // choice is in place once the dialog has closed.
      btn1.Click += (s, e) => OnButton1Click(s, e);
      var btn2 = new Button
      {
        Text = ViewModel.Button2Label,
        Size = new Eto.Drawing.Size(100, 30)
      };
      btn2.Click += (s, e) => OnButton2Click(s, e);
      buttonLayout.Items.Add(new StackLayoutItem(btn1, VerticalAlignment.Stretch, false));
      buttonLayout.Items.Add(new StackLayoutItem(btn2, VerticalAlignment.Stretch, false));
      root.Items.Add(new StackLayoutItem(buttonLayout, VerticalAlignment.Bottom, false));

      Content = root;
    }

    /// <summary>
    /// A label that shows a text of the view model, also when the text is set after the dialog is
    /// built.
    /// </summary>
    private static Label Bound(Expression<Func<AFMergeDataSetsViewModel, string>> text)
    {
      var label = new Label();
      label.TextBinding.BindDataContext(text);
      return label;
    }

    protected override void OnClosed(EventArgs e)
    {
      // Without this reset, Instance would keep handing out the closed dialog.
      instance = null;
      base.OnClosed(e);
    }

    private void OnButton1Click(object sender, EventArgs e)
    {
      ViewModel.Result = AFDialogResult.Ok;
      Close();
    }

    private void OnButton2Click(object sender, EventArgs e)
    {
      ViewModel.Result = AFDialogResult.Cancel;
      Close();
    }
  }
}
