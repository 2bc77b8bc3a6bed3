/*
 * Shows preference values in an Eto grid column as read-only text or colour swatches, and swaps in
 * a live editor while the mouse is over an editable cell. OnCreateCell gives each qualifying row a
 * transparent Panel whose Tag holds that row's (key, preference) pair. The mouse handlers, the
 * checkbox handler and PanelSetup all read the row only from that Tag. PanelSetup draws the
 * read-only view, and on hover it is replaced by a checkbox or numeric editor chosen by the
 * preference type. When the mouse leaves, PanelSetup rebuilds the read-only view from the same
 * Tag, so any value the editor stored there is shown.
 */
using System;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Rhino.UI.Controls;
using SWM = System.Windows.Media;
using Colors = Eto.Drawing.Colors;
using IxlaRia.Kernel.Types.Colour;
using static IxlaRia.IxlaRia;

namespace IxlaRia.UI.Controls
{
	internal class AFPreferencesValueCell : CustomCell
    {
        internal AFPreferencesValueCell()
        {
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
	        if (!args.IsEditing)
	        {
		        // The row must hold the key in column 0 and the preference in column 1; a row that
		        // lacks either gets no configuration in this branch.
		        if (args.Item is GridItem item
		        && item.GetValue(0) is AFPreferenceKey key
		        && item.GetValue(1) is AFPreference preference)
		        {
			        if (control is Panel panel)
			        {
				        // The mouse handlers read only the Tag, so resetting it here keeps them
				        // pointed at the row being configured.
				        panel.Tag = new Tuple<AFPreferenceKey, AFPreference>(key, preference);
				        PanelSetup(panel, (Tuple<AFPreferenceKey, AFPreference>)panel.Tag);
			        }
			        else
			        {
				        base.OnConfigureCell(args, control);
			        }
		        }
	        }
	        else
	        {
		        if (args.Item is GridItem item)
		        {
			        if (item.GetValue(1) is AFPreference preference)
			        {
				        if (control is Panel panel&& panel.Tag is Tuple<AFPreferenceKey, AFPreference> tuple)
				        {
					        // Copies the value held in the panel's tagged pair into the row's
					        // preference, then stores that preference back into column 1.
					        preference.SetValue(tuple.Item2.Value);
					        item.SetValue(1, preference);
				        }
				        else
				        {
					        base.OnConfigureCell(args, control);
				        }
			        }
		        }
	        }
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
	        // Only rows tagged with a string array and holding a key and preference get the custom
	        // panel; all other rows fall back to the base cell.
	        if (args.Item is GridItem item
	            && item.Tag is string[] strings
	            && item.GetValue(0) is AFPreferenceKey key
	            && item.GetValue(1) is AFPreference preference)
	        {
		        var panel = new Panel
		        {
			        BackgroundColor = Colors.Transparent, 
			        Tag = new Tuple<AFPreferenceKey, AFPreference>(key, preference)
		        };

		        // Hover editors are wired only for editable columns, so cells in read-only columns
		        // never leave the PanelSetup view.
		        if (args.GridColumn.Editable)
		        {
			        panel.MouseEnter += OnPanelMouseEnter;
			        panel.MouseLeave += OnPanelMouseLeave;
		        }

		        return panel;
	        }

	        return base.OnCreateCell(args);
        }

        /// <summary>
        /// Throws away any editor by rebuilding the read-only content, which reflects a value the
        /// checkbox handler already wrote into the tagged preference.
        /// </summary>
        private void OnPanelMouseLeave(object sender, MouseEventArgs e)
        {
	        if (sender is Panel panel
	            && panel.Tag is Tuple<AFPreferenceKey, AFPreference> tuple)
	        {
		        PanelSetup(panel, tuple);
	        }
        }

        private void OnPanelMouseEnter(object sender, MouseEventArgs e)
        {
	        if (sender is Panel panel
	            && panel.Tag is Tuple<AFPreferenceKey, AFPreference> tuple)
	        {
		        // Only Boolean, Integer and Double get an editor; for other types, hovering leaves
		        // the read-only view in place.
		        switch (tuple.Item2.Type)
		        {
			        case AFPreferenceType.Boolean:
			        {
				        // PanelSetup adds 4 pixels of side padding, and clearing it lets the
				        // editor use the full cell.
				        panel.Padding = new Padding(0);
				        var checkbox = new CheckBox();
				        if (tuple.Item2.Value is bool @bool)
				        {
					        checkbox.Checked = @bool;
				        }

				        checkbox.CheckedChanged += OnCheckboxCheckedChanged;
				        // The two expanding empty panels on either side keep the fixed-size
				        // checkbox centred horizontally.
				        StackLayout layout = new StackLayout()
				        {
					        BackgroundColor = Colors.Transparent,
					        HorizontalContentAlignment = HorizontalAlignment.Center,
					        VerticalContentAlignment = VerticalAlignment.Center,
					        Orientation = Orientation.Horizontal,
					        Items =
					        {
						        new StackLayoutItem(new Panel(), expand: true),
						        new StackLayoutItem(checkbox, expand: false),
						        new StackLayoutItem(new Panel(), expand: true)
					        }
				        };
				        panel.Content = layout;
				        break;
			        }
			        case AFPreferenceType.Integer or AFPreferenceType.Double:
			        {
				        panel.Padding = new Padding(0);
				        var numericUpDown = new NumericUpDownWithUnitParsing(true)
				        {
					        Increment = 1,
					        AutoSelectMode = AutoSelectMode.OnFocus,
					        TextAlignment = TextAlignment.Right
				        };
				        // The runtime type of the value, not the preference Type, picks the
				        // precision: a double 2.5 shows as 2.50, and an int 3 shows as 3 with no
				        // decimals. Any other value type leaves the editor at its default value.
				        if (tuple.Item2.Value is double @double)
				        {
					        numericUpDown.DecimalPlaces = 2;
					        numericUpDown.Value = @double;
				        }
				        else if (tuple.Item2.Value is float @float)
				        {
					        numericUpDown.DecimalPlaces = 2;
					        numericUpDown.Value = Convert.ToDouble(@float);
				        }
				        else if (tuple.Item2.Value is int integer)
				        {
					        numericUpDown.DecimalPlaces = 0;
					        numericUpDown.Value = Convert.ToDouble(integer);
				        }

				        numericUpDown.ValueChanged += OnNumericUpDownValueChanged;
				        panel.Content = numericUpDown;
				        break;
			        }
		        }
	        }
        }

        private void OnCheckboxCheckedChanged(object sender, EventArgs e)
        {
	        // Climbs from checkbox to StackLayout to Panel, mirroring the layout built on mouse
	        // enter; changing that nesting would stop this lookup from matching.
	        if (sender is CheckBox checkbox
	            && checkbox.Parent is StackLayout stackLayout
	            && stackLayout.Parent is Panel panel
	            && panel.Tag is Tuple<AFPreferenceKey, AFPreference> tuple)
	        {
		        // Checked is a nullable bool, so an indeterminate state writes nothing.
		        if (checkbox.Checked is not null)
		        {
			        // Writes to the document and to the tagged preference, so the label rebuilt on
			        // mouse leave shows the new value.
			        IxlaRiaDoc.SetPreferenceValue(tuple.Item1, checkbox.Checked.Value);
			        tuple.Item2.SetValue(checkbox.Checked.Value);
		        }
	        }
        }

        private void OnNumericUpDownValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Replaces the panel content with a read-only view chosen by the preference Type, after
        /// restoring the 4-pixel side padding.
        /// </summary>
        private void PanelSetup(Panel panel, Tuple<AFPreferenceKey, AFPreference> preference)
        {
	        panel.Padding = new Padding(left: 4, top: 0, right: 4, bottom: 0);
	        switch (preference.Item2.Type)
	        {
		        case AFPreferenceType.Boolean:
		        {
			        // A Boolean preference whose value is not a bool leaves the panel's previous
			        // content unchanged.
			        if (preference.Item2.Value is bool @bool)
			        {
				        var label = new Label 
				        {
					        TextAlignment = TextAlignment.Center,
					        VerticalAlignment = VerticalAlignment.Center,
					        Wrap = WrapMode.None,
					        Text = "false"
				        };

				        if (@bool)
					        label.Text = "true";

				        panel.Content = label;
			        }

			        break;
		        }

		        case AFPreferenceType.Char or AFPreferenceType.String:
		        {
			        var label = new Label 
			        {
				        TextAlignment = TextAlignment.Left, 
				        VerticalAlignment = VerticalAlignment.Center, 
				        Wrap = WrapMode.None,
				        Text = preference.Item2.Value.ToString()
			        };

			        panel.Content = label;
			        break;
		        }

		        // Numbers use the value's own ToString, so unlike the editor they are not forced
		        // to two decimals.
		        case AFPreferenceType.Double or AFPreferenceType.Integer:
		        {
			        var label = new Label 
			        {
				        TextAlignment = TextAlignment.Right, 
				        VerticalAlignment = VerticalAlignment.Center, 
				        Wrap = WrapMode.None,
				        Text = preference.Item2.Value.ToString()
			        };

			        panel.Content = label;
			        break;
		        }

		        case AFPreferenceType.Colour:
		        {
			        if (preference.Item2.Value is AFColour colour)
			        {
				        // Builds a 14-by-14 swatch, a 2-pixel spacer and the hex text side by
				        // side, centred vertically.
				        var left = new Panel
				        {
					        BackgroundColor = colour.ToEtoColor(),
					        Width = 14,
					        Height = 14
				        };

				        // The grey border is set on the underlying WPF control, so it only appears
				        // when the panel's handler is the WPF PanelHandler.
				        if (left.Handler is PanelHandler panelHandler)
				        {
					        panelHandler.Control.BorderThickness = new System.Windows.Thickness(1.0);
					        panelHandler.Control.BorderBrush = SWM.Brushes.Gray;
				        }

				        StackLayout layout = new StackLayout
				        {
					        BackgroundColor = Colors.Transparent,
					        Orientation = Orientation.Horizontal, 
					        VerticalContentAlignment = VerticalAlignment.Center,
					        Items =
					        {
						        new StackLayoutItem(left, expand: false),
						        new StackLayoutItem(new Panel { BackgroundColor = Colors.Transparent, Width = 2 }, expand: false),
						        new StackLayoutItem(new Label { Text = colour.ToHex() }, expand: false)
					        }
				        };
				        panel.Content = layout;
			        }
			        break;
		        }
	        }
        }
    }
}
