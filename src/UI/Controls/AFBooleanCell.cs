/*
 * Shows a boolean tree grid value as a centered label and, in editable columns, swaps it for a
 * three-state checkbox while the pointer is over the cell. OnCreateCell tags each cell panel with
 * a Tuple of the row's Guid and its bool? value, and the mouse handlers read and rewrite that tag
 * as their shared state. Entering builds the checkbox, clicks cycle its state, CheckedChanged
 * marks it as changed, and leaving sends a changed value to the view model and restores the label.
 */
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IxlaRia.UI.Controls
{
  internal class AFBooleanCell : CustomCell
  {
    /// <summary>
    /// Receives the edited value in NewValues, keyed by the row Guid, just before
    /// AttributeUpdateValueCommand runs.
    /// </summary>
    public AFCellViewModel ViewModel { get; private set; }

    internal AFBooleanCell()
    {
      ViewModel = new AFCellViewModel();
    }

    #region EVENTS

    #region EVENT MOUSE ENTER LEAVE CHECKBOX PANEL
    /// <summary>
    /// Ends a hover edit. The checkbox Tag flag, set by OnCheckedChanged, decides whether anything
    /// is sent; the panel then shows a label again, and its tag keeps the latest value so the next
    /// hover starts from it.
    /// </summary>
    private void OnPanelMouseLeave(object sender, MouseEventArgs e)
    {
      var panel = sender as StackLayout;
      if (panel is not null && panel.Tag is Tuple<Guid, object> tuple && panel.Children.ElementAt(0) is CheckBox checkbox && checkbox.Tag is bool hasChangedValue)
      {
        bool? newValue = default;
        if (tuple.Item2 is bool value)
          newValue = value;

        if (hasChangedValue)
        {
          // A null stored value commits whenever the box was touched, even if it ends back at
          // null. Otherwise a round trip to the start value sends nothing, for example false to
          // true to null to false.
          if (!newValue.HasValue || newValue != checkbox.Checked)
          {
            ViewModel.NewValues = new Dictionary<Guid, object> { { tuple.Item1, checkbox.Checked } };
            ViewModel.AttributeUpdateValueCommand.Execute();
          }
          newValue = checkbox.Checked;
        }
        var label = new Label()
        {
          TextAlignment = TextAlignment.Center,
          VerticalAlignment = VerticalAlignment.Center,
          Wrap = WrapMode.None
        };
        if (newValue.HasValue)
          label.Text = newValue.ToString();

        panel.Items.Clear();
        panel.Padding = new Padding(4, 0, 4, 0);
        panel.Items.Add(new StackLayoutItem(label, HorizontalAlignment.Center, true));
        panel.Tag = new Tuple<Guid, object>(tuple.Item1, newValue);
      }
    }

    /// <summary>
    /// Starts a hover edit by replacing the panel content with a three-state checkbox whose Tag
    /// starts false and serves as the changed flag.
    /// </summary>
    private void OnPanelMouseEnter(object sender, MouseEventArgs e)
    {
      var panel = sender as StackLayout;
      if (panel is not null && panel.Tag is Tuple<Guid, object> tuple)
      {
        var checkbox = new CheckBox()
        {
          BackgroundColor = Colors.Transparent,
          Tag = false,
          ThreeState = true
        };

        // Null, DBNull and values with empty text become the indeterminate state and are stored as
        // null; anything else goes through Convert.ToBoolean, so the tag then holds a bool or
        // null.
        if (tuple.Item2 == null || tuple.Item2 == DBNull.Value || string.IsNullOrEmpty(tuple.Item2.ToString()))
        {
          checkbox.Checked = default;
          panel.Tag = new Tuple<Guid, object>(tuple.Item1, null);
        }
        else
        {
          var value = Convert.ToBoolean(tuple.Item2);
          checkbox.Checked = value;
          panel.Tag = new Tuple<Guid, object>(tuple.Item1, value);
        }

        // Subscribed after the initial Checked is set, so loading the value does not mark the box
        // as changed.
        checkbox.CheckedChanged += new EventHandler<EventArgs>(OnCheckedChanged);

        panel.Items.Clear();
        panel.Padding = new Padding(0);
        panel.Items.Add(new StackLayoutItem(checkbox, HorizontalAlignment.Center, true));
      }
    }

    /// <summary>
    /// Clicks cycle false to true, true to indeterminate and indeterminate to false; each
    /// assignment raises CheckedChanged and so sets the changed flag.
    /// </summary>
    private void OnMouseUp(object sender, MouseEventArgs e)
    {
      var panel = sender as StackLayout;
      if (panel is not null && panel.Children is not null && panel.Children.ElementAt(0) is CheckBox checkbox)
      {
        switch (checkbox.Checked)
        {
          case true:
            checkbox.Checked = default;
            break;
          case false:
            checkbox.Checked = true;
            break;
          case null:
            checkbox.Checked = false;
            break;
        }
      }
    }

    private void OnCheckedChanged(object sender, EventArgs e)
    {
      var checkbox = sender as CheckBox;
      if (checkbox is not null)
      {
        checkbox.Tag = true;
      }
    }
    #endregion

    #endregion

    protected override void OnConfigureCell(CellEventArgs args, Control control)
    {
      // Runs only outside edit mode; rows that are not TreeGridItem or have a null value go to the
      // base cell.
      if (!args.IsEditing)
      {
        if (args.Item is TreeGridItem item && item.Values[args.Column] is object value && value != null)
        {
          // A panel is reset to a label built from its tag rather than the row value, so a value
          // committed on mouse leave stays shown. A plain label converts the row value instead,
          // and DBNull leaves it as it was.
          if (control is StackLayout panel && panel.Tag is Tuple<Guid, object> oldvaluetuple)
          {
            var label = new Label()
            {
              TextAlignment = TextAlignment.Center,
              VerticalAlignment = VerticalAlignment.Center,
              Wrap = WrapMode.None
            };
            bool? newvalue = default;

            if (oldvaluetuple.Item2 is bool oldvalue)
            {
              newvalue = oldvalue;
              label.Text = newvalue.ToString();
            }
            panel.Items.Clear();
            panel.Items.Add(new StackLayoutItem(label, HorizontalAlignment.Center, true));
            panel.Tag = new Tuple<Guid, object>(oldvaluetuple.Item1, newvalue);
          }
          else if (control is Label newlabel)
          {
            if (value != DBNull.Value)
            {
              var boolvalue = Convert.ToBoolean(value);
              newlabel.Tag = boolvalue.ToString();
              newlabel.Text = boolvalue.ToString();
            }
          }
        }
        else
        {
          base.OnConfigureCell(args, control);
        }
      }
    }

    /// <summary>
    /// Finds the id column by looking up the translated ID name among the column names in the row's
    /// Tag, and parses that cell as the Guid that keys updates; DBNull becomes a null value.
    /// </summary>
    protected override Control OnCreateCell(CellEventArgs args)
    {
      if (args.Item is TreeGridItem item && item.Tag is string[] columnnames)
      {
        var name = IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Constant.ID);
        int index = Array.IndexOf(columnnames, name);
        var value = item.GetValue(args.Column);
        bool? oldValueBool = default;
        if (value != DBNull.Value)
        {
          oldValueBool = Convert.ToBoolean(value);
        }
        var panel = new StackLayout()
        {
          HorizontalContentAlignment = HorizontalAlignment.Stretch,
          VerticalContentAlignment = VerticalAlignment.Center,

          Tag = new Tuple<Guid, object>(Guid.Parse(item.Values[index].ToString()), oldValueBool)
        };

        // Read-only columns get no handlers, so they never swap to the checkbox.
        if (args.GridColumn.Editable)
        {
          panel.MouseEnter += new EventHandler<MouseEventArgs>(OnPanelMouseEnter);
          panel.MouseLeave += new EventHandler<MouseEventArgs>(OnPanelMouseLeave);
          panel.MouseUp += new EventHandler<MouseEventArgs>(OnMouseUp);
        }
        return panel;
      }
      else 
      {
        return base.OnCreateCell(args);
      }
    }
  }
}
