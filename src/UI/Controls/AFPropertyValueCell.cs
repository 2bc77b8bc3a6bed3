/*
 * Shows and edits one property value inside a tree grid: each cell is a panel whose Tag holds a
 * tuple of the property name, its AFPropertyType and an inner tuple of the current value and a
 * flag. OnCreateCell builds the panel, and OnConfigureCell fills it with a read-only label, or a
 * colour swatch, chosen by the type's BaseType. When the mouse enters a panel whose flag is false,
 * an editor for that type replaces the label; editor events set the editor's own Tag to true to
 * mark an edit, and on mouse leave the edit is compared with the stored value, committed and the
 * label restored. Every commit sets ViewModel.PropertyName and ViewModel.NewPropertyValue before
 * running PropertyUpdateValueCommand, so those two must be assigned first. After a commit the
 * panel Tag is replaced with a new tuple holding the new value, which later comparisons and Escape
 * read.
 */
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Linq;

namespace IxlaRia.UI.Controls
{
 internal class AFPropertyValueCell : CustomCell
 {
  /// <summary>
  /// Shared by every panel this cell creates; each handler writes PropertyName and NewPropertyValue
  /// on it just before Execute, so the values seen by the command are those of the last handler to
  /// run.
  /// </summary>
  public AFCategoryViewModel ViewModel { get; private set; }
  internal AFPropertyValueCell(AFCategoryViewModel viewModel) { this.ViewModel = viewModel; }
  /// <summary>
  /// Swaps the display label for an editor, and only when the inner flag is false. Each editor
  /// starts with Tag = false, meaning unedited; its change handler flips that to true, and
  /// OnPanelMouseLeave reads it to decide whether to commit. Padding drops to zero so the editor
  /// fills the cell.
  /// </summary>
  private void OnPanelMouseEnter(object sender, MouseEventArgs e)
  {
   Panel panel = sender as Panel;
   if (panel != null && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag && !tag.Item3.Item2)
   {
    switch (tag.Item2.BaseType)
    {
     case AFPropertyBaseType.Boolean:
      // Three-state and starting at null, so a missing or non-bool value shows as indeterminate
      // rather than as unchecked.
      CheckBox checkbox = new CheckBox()
      {
       ThreeState = true,
       Tag = false,
       Checked = null
      };

      if (tag.Item3.Item1 is bool val)
      {
       checkbox.Checked = val;
      }

      checkbox.CheckedChanged += this.OnBoolCheckBoxChanged;
      panel.Padding = new Padding(0);
      panel.Content = checkbox;
      break;

     case AFPropertyBaseType.Colour:
      // Colour has no hover editor; it is edited through the button OnConfigureCell places in the
      // swatch.
      break;

     case AFPropertyBaseType.DateTime:
      DateTimePicker dateTimePicker = new DateTimePicker()
      {
       Mode = DateTimePickerMode.DateTime,
       Tag = false
      };

      if (tag.Item3.Item1 is DateTime value)
      {
       dateTimePicker.Value = value;
      }

      dateTimePicker.ValueChanged += this.OnDateTimePickerValueChanged;
      panel.Padding = new Padding(0);
      panel.Content = dateTimePicker;
      break;

     case AFPropertyBaseType.Double:
      object doubleVal = null;

      // The box shows "<null>" as alternate text while no value is loaded.
      var doubleNUD = new NumericUpDownWithUnitParsing(true)
      {
       BackgroundColor = Color.FromArgb(245, 245, 245, 200),
       Increment = 1.0,
       MaximumDecimalPlaces = 100,
       TextAlignment = TextAlignment.Right,
       Tag = false,
       ShowStepper = false,
       AlternateText = "<null>",
       AlternateTextColor = Colors.DimGray,
       ShowBorder = true,
      };

      doubleNUD.ValueChanged += this.OnNumericUpDownValueChanged;
      doubleNUD.KeyUp += this.OnNumericUpDownDoubleKeyUp;

      if (tag.Item3.Item1 != null && !tag.Item3.Item1.Equals(DBNull.Value) && !string.IsNullOrEmpty(tag.Item3.Item1.ToString()))
      {
       double doubleProp = Convert.ToDouble(tag.Item3.Item1);
       doubleVal = doubleProp;
       doubleNUD.Value = doubleProp;
      }

      // doubleVal stays null when the guard above failed, so the alternate text shows exactly when
      // nothing was loaded.
      doubleNUD.IsAlternateTextVisible = doubleVal == null || doubleVal is DBNull;

      panel.Padding = new Padding(0);
      panel.Content = doubleNUD;
      break;

     case AFPropertyBaseType.Integer:
      object intVal = null;

      // Integers use the same double-based box; the int is read back on Enter by int.TryParse and
      // on leave by a cast.
      var intNUD = new NumericUpDownWithUnitParsing(true)
      {
       BackgroundColor = Color.FromArgb(245, 245, 245, 200),
       Increment = 1.0,
       MaximumDecimalPlaces = 100,
       TextAlignment = TextAlignment.Right,
       Tag = false,
       ShowStepper = false,
       AlternateText = "<null>",
       AlternateTextColor = Colors.DimGray,
       ShowBorder = true,
      };

      intNUD.ValueChanged += this.OnNumericUpDownValueChanged;
      intNUD.KeyUp += this.OnNumericUpDownIntegerKeyUp;

      if (tag.Item3.Item1 != null && !tag.Item3.Item1.Equals(DBNull.Value) && !string.IsNullOrEmpty(tag.Item3.Item1.ToString()))
      {
       // Converted to double because the box's Value is a double; a stored int 7 becomes 7.0.
       double intProp = Convert.ToDouble(tag.Item3.Item1);
       intVal = intProp;
       intNUD.Value = intProp;
      }

      intNUD.IsAlternateTextVisible = intVal == null || intVal is DBNull;

      panel.Padding = new Padding(0);
      panel.Content = intNUD;
      break;

     case AFPropertyBaseType.String:
      TextBox textbox = new TextBox()
      {
       BackgroundColor = Color.FromArgb(245, 245, 245, 200),
       TextAlignment = TextAlignment.Left,
       Tag = false,
      };

      // A value that is not a string leaves the box empty.
      if (tag.Item3.Item1 is string textVal)
      {
       textbox.Text = textVal;
      }

      textbox.TextChanged += this.OnStringTextBoxChanged;
      panel.Padding = new Padding(0);
      panel.Content = textbox;
      break;
    }
   }
  }
  /// <summary>
  /// Commits a pending edit and restores the read-only label, putting back the 4-pixel side padding
  /// from OnCreateCell. Each branch runs only when the panel's first child is the editor built on
  /// enter and carries a bool Tag, so a panel still showing a label only has its padding reset.
  /// </summary>
  private void OnPanelMouseLeave(object sender, MouseEventArgs e)
  {
   Panel panel = sender as Panel;
   if (panel != null && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag)
   {
    panel.Padding = new Padding(4, 0, 4, 0);
    switch (tag.Item2.BaseType)
    {
     case AFPropertyBaseType.Boolean:
      if (panel.Children.ElementAt(0) is CheckBox checkBox && checkBox.Tag is bool changed)
      {
       bool? val = null;
       if (tag.Item3.Item1 is bool value)
       {
        val = value;
       }

       if (changed)
       {
        // Commits when there was no stored bool or the box state differs; e.g. stored true with
        // the box unchecked sends false, while a stored null sends whatever the box shows, null
        // included.
        if (val == null || val != checkBox.Checked)
        {
         ViewModel.PropertyName = tag.Item1;
         ViewModel.NewPropertyValue = checkBox.Checked;
         ViewModel.PropertyUpdateValueCommand.Execute();
        }

        val = checkBox.Checked;
       }

       Label viewBoolLabel = new Label()
       {
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None
       };
       // A null state leaves the label text empty, unlike the "<null>" text OnConfigureCell
       // writes.
       if (val != null)
       {
        viewBoolLabel.Text = val.ToString();
       }

       // The tag is rebuilt with the shown value so the next enter starts the editor from it; the
       // inner flag is carried over unchanged.
       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       panel.Content = viewBoolLabel;
      }
      break;

     case AFPropertyBaseType.Colour:

      break;

     case AFPropertyBaseType.DateTime:
      // Skipped while the picker has focus, so leaving the cell with the picker focused keeps the
      // picker in place.
      if (panel.Children.ElementAt(0) is DateTimePicker dateTimePicker && !dateTimePicker.HasFocus && dateTimePicker.Tag is bool isChanged)
      {
       DateTime? val = null;
       if (tag.Item3.Item1 is DateTime value)
       {
        val = value;
       }

       if (isChanged)
       {
        if (val == null || val != dateTimePicker.Value)
        {
         ViewModel.PropertyName = tag.Item1;
         ViewModel.NewPropertyValue = dateTimePicker.Value;
         ViewModel.PropertyUpdateValueCommand.Execute();
        }

        val = dateTimePicker.Value;
       }

       Label viewDTLabel = new Label()
       {
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None
       };

       if (val != null)
       {
        // ToString here uses the current culture, whereas OnConfigureCell formats dates with
        // IxlaRia.CI.
        viewDTLabel.Text = val.ToString();
       }

       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       panel.Content = viewDTLabel;
      }
      break;

     case AFPropertyBaseType.Double:
      if (panel.Children.ElementAt(0) is NumericUpDownWithUnitParsing doubleNumericUpDown && doubleNumericUpDown.Tag is bool doubleIsChanged)
      {
       double? val = null;
       // Only a stored double counts; any other stored type gives null and is treated as no value.
       if (tag.Item3.Item1 is double value)
       {
        val = value;
       }

       // Nullable Equals against the boxed box value: a null val never equals it, so any edited
       // box commits, while stored 2.5 with the box at 2.5 sends nothing even if edited.
       if (doubleIsChanged && !val.Equals(doubleNumericUpDown.Value))
       {
        ViewModel.PropertyName = tag.Item1;

        // An emptied box commits null rather than the box's numeric Value.
        if (string.IsNullOrEmpty(doubleNumericUpDown.Text))
        {
         ViewModel.NewPropertyValue = null;
         val = null;
        }
        else
        {
         ViewModel.NewPropertyValue = doubleNumericUpDown.Value;
         val = doubleNumericUpDown.Value;
        }

        ViewModel.PropertyUpdateValueCommand.Execute();
       }

       Label val_eval_double = new Label()
       {
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None
       };
       if (val != null)
       {
        // Current-culture text, so 2.5 shows as 2,5 under a culture with a decimal comma.
        val_eval_double.Text = val.ToString();
       }

       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       panel.Content = val_eval_double;
      }
      break;

     case AFPropertyBaseType.Integer:
      if (panel.Children.ElementAt(0) is NumericUpDownWithUnitParsing intNumericUpDown && intNumericUpDown.Tag is bool intIsChanged)
      {
       int? val = null;
       // Only a boxed int counts; a stored long or double gives null, so any edit commits.
       if (tag.Item3.Item1 is int value)
       {
        val = value;
       }

       // Compares the int with the box's double Value, so stored 3 and a box showing 3.7 differ
       // and commit.
       if (intIsChanged && (val == null || val.Value != intNumericUpDown.Value))
       {
        ViewModel.PropertyName = tag.Item1;
        if (string.IsNullOrEmpty(intNumericUpDown.Text))
        {
         ViewModel.NewPropertyValue = null;
         val = null;
        }
        else
        {
         // The cast truncates: 3.7 in the box is stored in the tag and the view model as 3.
         int intVal = (int)intNumericUpDown.Value;
         // The view model receives the truncated int, as on Enter.
         ViewModel.NewPropertyValue = intVal;
         val = intVal;
        }

        ViewModel.PropertyUpdateValueCommand.Execute();
       }

       Label val_eval_int = new Label()
       {
        TextAlignment = TextAlignment.Right,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None
       };

       if (val != null)
       {
        val_eval_int.Text = val.ToString();
       }

       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       panel.Content = val_eval_int;
      }
      break;

     case AFPropertyBaseType.String:
      if (panel.Children.ElementAt(0) is TextBox textBox && textBox.Tag is bool textIsChanged)
      {
       string val = null;
       if (tag.Item3.Item1 is string value)
       {
        val = value;
       }

       if (textIsChanged)
       {
        if (val == null || !val.Equals(textBox.Text))
        {
         ViewModel.PropertyName = tag.Item1;
         ViewModel.NewPropertyValue = textBox.Text;
         ViewModel.PropertyUpdateValueCommand.Execute();
        }

        val = textBox.Text;
       }

       Label val_eval_string = new Label()
       {
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None
       };

       if (val != null)
       {
        val_eval_string.Text = val;
       }

       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       panel.Content = val_eval_string;
      }
      break;
    }
   }
  }
  /// <summary>
  /// Marks the text box as edited; the commit itself waits for OnPanelMouseLeave.
  /// </summary>
  private void OnStringTextBoxChanged(object sender, EventArgs e)
  {
   TextBox textBox = sender as TextBox;
   if (textBox != null)
   {
    textBox.Tag = true;
   }
  }
  /// <summary>
  /// Relies on the layout OnConfigureCell builds: the button sits in a StackLayout directly inside
  /// the cell panel, with the hex label as its second item. A confirmed dialog commits at once and
  /// updates the swatch and hex text in place; cancelling changes nothing.
  /// </summary>
  private void OnColourButtonClick(object sender, EventArgs e)
  {
   Button button = sender as Button;
   if (button != null && button.Parent is StackLayout stackLayout && stackLayout.Parent is Panel panel && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag && stackLayout.Children.ElementAt(1) is Label label)
   {
    // The default Color4f is the starting colour when the stored value is not an AFColour.
    Rhino.Display.Color4f color = new Rhino.Display.Color4f();
    if (tag.Item3.Item1 is AFColour currentColour)
    {
     color = new Rhino.Display.Color4f(currentColour.ToDrawingColor());
    }

    if (Dialogs.ShowColorDialog(ref color, true))
    {
     AFColour newColour = new AFColour(color.AsSystemColor());
     ViewModel.PropertyName = tag.Item1;
     ViewModel.NewPropertyValue = newColour;

     ViewModel.PropertyUpdateValueCommand.Execute();

     button.BackgroundColor = newColour.ToEtoColor();
     label.Text = newColour.ToHex();
    }
   }
  }
  /// <summary>
  /// Marks the check box as edited; OnPanelMouseLeave decides whether to commit.
  /// </summary>
  private void OnBoolCheckBoxChanged(object sender, EventArgs e)
  {
   CheckBox check_box = sender as CheckBox;
   if (check_box != null)
   {
    check_box.Tag = true;
   }
  }
  /// <summary>
  /// Unlike the other editors, a picker change commits immediately: it compares with the stored
  /// value, sends the new value, rewrites the panel tag and replaces the picker with a label, so
  /// OnPanelMouseLeave finds no picker afterwards.
  /// </summary>
  private void OnDateTimePickerValueChanged(object sender, EventArgs e)
  {
   DateTimePicker date_time_picker = sender as DateTimePicker;
   if (date_time_picker != null && date_time_picker.Parent is Panel panel && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag)
   {
    DateTime? val = null;
    if (tag.Item3.Item1 is DateTime dateTimeVal)
    {
     val = dateTimeVal;
    }

    if (val == null || val != date_time_picker.Value)
    {
     ViewModel.PropertyName = tag.Item1;
     ViewModel.NewPropertyValue = date_time_picker.Value;
     ViewModel.PropertyUpdateValueCommand.Execute();
    }

    val = date_time_picker.Value;

    Label val_eval = new Label()
    {
     TextAlignment = TextAlignment.Right,
     VerticalAlignment = VerticalAlignment.Center,
     Wrap = WrapMode.None
    };

    if (val != null)
    {
     val_eval.Text = val.ToString();
    }

    panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
    panel.Content = val_eval;
   }
  }
  /// <summary>
  /// Shared by the Double and Integer boxes; it only marks the box as edited.
  /// </summary>
  private void OnNumericUpDownValueChanged(object sender, EventArgs e)
  {
   NumericUpDownWithUnitParsing nud = sender as NumericUpDownWithUnitParsing;
   if (nud != null)
   {
    nud.Tag = true;
   }
  }
  /// <summary>
  /// Key handling for Double boxes. Enter commits the parsed text and stores it in the panel tag,
  /// so the later mouse leave sees an equal value and does not send it again. Backspace or Delete
  /// commit null only once the text is empty. Escape, when the box was edited, re-sends the stored
  /// value and resets the box and its flag.
  /// </summary>
  private void OnNumericUpDownDoubleKeyUp(object sender, KeyEventArgs e)
  {
   // Runs only while the box sits directly in a cell panel and both tags have the expected types.
   if (sender is NumericUpDownWithUnitParsing nud && nud.Parent is Panel panel && nud.Tag is bool isChanged && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag)
   {
    switch (e.Key)
    {
     case Keys.Enter:
      ViewModel.PropertyName = tag.Item1;
      if (string.IsNullOrEmpty(nud.Text))
      {
       ViewModel.NewPropertyValue = null;
       ViewModel.PropertyUpdateValueCommand.Execute();
       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(null, tag.Item3.Item2));
      }
      else
      {
       // double.TryParse uses the current culture; text that does not parse sends nothing and
       // leaves the tag as it was, though PropertyName has already been set.
       if (double.TryParse(nud.Text, out double val))
       {
        ViewModel.NewPropertyValue = val;
        ViewModel.PropertyUpdateValueCommand.Execute();
        panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       }
      }
      break;

     // Typing a zero sets the edited flag by itself, without waiting for ValueChanged.
     case Keys.D0:
     case Keys.Keypad0:
      nud.Tag = true;
      break;

     case Keys.Backspace:
     case Keys.Delete:
      ViewModel.PropertyName = tag.Item1;
      if (string.IsNullOrEmpty(nud.Text))
      {
       ViewModel.NewPropertyValue = null;
       ViewModel.PropertyUpdateValueCommand.Execute();
       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(null, tag.Item3.Item2));
      }
      break;

     case Keys.Escape:
      if (isChanged)
      {
       ViewModel.PropertyName = tag.Item1;
       // Re-sends the value held in the panel tag, which may be null; the box is only reset when
       // that value is a double, so with a null original the typed text stays in the box.
       ViewModel.NewPropertyValue = tag.Item3.Item1;
       ViewModel.PropertyUpdateValueCommand.Execute();
       if (tag.Item3.Item1 is double original)
       {
        nud.Value = original;
       }
       // Clearing the flag stops the following mouse leave from committing the typed value.
       nud.Tag = false;
      }
      break;
    }
   }
  }
  /// <summary>
  /// Same key handling as the Double handler, but Enter parses with int.TryParse, so text such as
  /// 3.5 sends nothing, and Escape restores the box only from a stored int.
  /// </summary>
  private void OnNumericUpDownIntegerKeyUp(object sender, KeyEventArgs e)
  {
   if (sender is NumericUpDownWithUnitParsing nud && nud.Parent is Panel panel && nud.Tag is bool isChanged && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag)
   {
    switch (e.Key)
    {
     case Keys.Enter:
      ViewModel.PropertyName = tag.Item1;
      if (string.IsNullOrEmpty(nud.Text))
      {
       ViewModel.NewPropertyValue = null;
       ViewModel.PropertyUpdateValueCommand.Execute();
       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(null, tag.Item3.Item2));
      }
      else
      {
       if (int.TryParse(nud.Text, out int val))
       {
        ViewModel.NewPropertyValue = val;
        ViewModel.PropertyUpdateValueCommand.Execute();
        panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(val, tag.Item3.Item2));
       }
      }
      break;

     case Keys.D0:
     case Keys.Keypad0:
      nud.Tag = true;
      break;

     case Keys.Backspace:
     case Keys.Delete:
      ViewModel.PropertyName = tag.Item1;
      if (string.IsNullOrEmpty(nud.Text))
      {
       ViewModel.NewPropertyValue = null;
       ViewModel.PropertyUpdateValueCommand.Execute();
       panel.Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(tag.Item1, tag.Item2, new Tuple<object, bool>(null, tag.Item3.Item2));
      }
      break;

     case Keys.Escape:
      if (isChanged)
      {
       ViewModel.PropertyName = tag.Item1;
       ViewModel.NewPropertyValue = tag.Item3.Item1;
       ViewModel.PropertyUpdateValueCommand.Execute();
       if (tag.Item3.Item1 is int original)
       {
        nud.Value = original;
       }
       nud.Tag = false;
      }
      break;
    }
   }
  }
  /// <summary>
  /// Builds the read-only view for a panel when the grid is not editing. A fresh label replaces the
  /// content for every type except Colour, whose swatch is only built while the panel has no
  /// content and is kept afterwards. Boolean shows "&lt;null&gt;" for a missing value, while
  /// DateTime, numbers and strings leave the label empty.
  /// </summary>
  protected override void OnConfigureCell(CellEventArgs args, Control control)
  {
   if (!args.IsEditing)
   {
    Panel panel = control as Panel;
    if (panel != null && panel.Tag is Tuple<string, AFPropertyType, Tuple<object, bool>> tag)
    {
     Label label = new Label()
     {
      VerticalAlignment = VerticalAlignment.Center,
      Wrap = WrapMode.None,
     };

     switch (tag.Item2.BaseType)
     {
      case AFPropertyBaseType.Boolean:
       label.TextAlignment = TextAlignment.Center;
       var boolObj = tag.Item3.Item1;
       if (boolObj is bool boolRes)
       {
        label.Text = boolRes.ToString();
       }
       else
       {
        label.Text = "<null>";
       }
       panel.Content = label;
       break;

      case AFPropertyBaseType.Colour:
       // Built once per panel; later configure calls leave the swatch and its button as they are.
       if (panel.Content == null)
       {
        StackLayout horizontalLayout = new StackLayout()
        {
         BackgroundColor = Colors.Transparent,
         HorizontalContentAlignment = HorizontalAlignment.Stretch,
         VerticalContentAlignment = VerticalAlignment.Center,
         Orientation = Orientation.Horizontal,
         Spacing = 4,
        };

        label.TextAlignment = TextAlignment.Left;

        Color abstractedColour;
        var colObj = tag.Item3.Item1;
        if (colObj is AFColour colVal)
        {
         abstractedColour = colVal.ToEtoColor();
         label.Text = colVal.ToHex();
        }
        else
        {
         abstractedColour = Colors.Transparent;
         label.Text = "<null>";
        }

        // With the flag false the swatch is a 14-pixel button that opens the colour dialog; with
        // it true it is a plain 12-pixel coloured label.
        if (!tag.Item3.Item2)
        {
         Button button = new Button()
         {
          Width = 14,
          Height = 14,
          ToolTip = IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Information.ChangeColourToolTip),
          BackgroundColor = abstractedColour,
         };
         button.Click += this.OnColourButtonClick;
         // The swatch goes in first so OnColourButtonClick finds the hex label at index 1.
         horizontalLayout.Items.Add(new StackLayoutItem(button, false));
        }
        else
        {
         Label colorLabel = new Label()
         {
          Height = 12,
          Width = 12,
          BackgroundColor = abstractedColour,
         };
         horizontalLayout.Items.Add(new StackLayoutItem(colorLabel, false));
        }

        horizontalLayout.Items.Add(new StackLayoutItem(label, true));
        panel.Content = horizontalLayout;
       }
       break;

      case AFPropertyBaseType.DateTime:
       label.TextAlignment = TextAlignment.Right;
       var dateObj = tag.Item3.Item1;
       if (dateObj is DateTime dateTimeRes)
       {
        // Formatted with IxlaRia.CI so the text does not follow the current thread culture.
        label.Text = dateTimeRes.ToString(IxlaRia.CI);
       }
       panel.Content = label;
       break;

      case AFPropertyBaseType.Double:
      case AFPropertyBaseType.Integer:
       label.TextAlignment = TextAlignment.Right;
       var num = tag.Item3.Item1;

       // Double and Integer properties share this branch, so the boxed type actually stored
       // decides the formatting; a stored long or float leaves the label empty.
       if (num is double val)
       {
        label.Text = val.ToString(IxlaRia.CI);
       }
       else if (num is int intVal)
       {
        label.Text = intVal.ToString(IxlaRia.CI);
       }
       panel.Content = label;
       break;

      case AFPropertyBaseType.String:
       label.TextAlignment = TextAlignment.Left;

       var obj = tag.Item3.Item1;
       if (obj is string strVal)
       {
        label.Text = strVal;
       }
       panel.Content = label;
       break;
     }
    }
   }
  }
  /// <summary>
  /// Reads three adjacent grid columns: the name two to the left of this column, the AFPropertyType
  /// one to the left, and the Tuple&lt;object, bool&gt; value in this column; e.g. with the value
  /// in column 4 the name comes from column 2. If any is missing or of another type, the base cell
  /// is returned without hover editing.
  /// </summary>
  protected override Control OnCreateCell(CellEventArgs args)
  {
   if (args.Item is TreeGridItem item && item.GetValue(args.Column - 2) is string name && item.GetValue(args.Column - 1) is AFPropertyType propertyType && item.GetValue(args.Column) is Tuple<object, bool> value)
   {
    Panel panel = new Panel()
    {
     BackgroundColor = Colors.Transparent,
     Padding = new Padding(4, 0, 4, 0),
     Tag = new Tuple<string, AFPropertyType, Tuple<object, bool>>(name, propertyType, value),
    };

    // These two handlers drive the whole hover edit cycle; nothing is attached to the label
    // content itself.
    panel.MouseEnter += this.OnPanelMouseEnter;
    panel.MouseLeave += this.OnPanelMouseLeave;

    return panel;
   }

   return base.OnCreateCell(args);
  }
 }
}
