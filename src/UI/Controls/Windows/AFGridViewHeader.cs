/*
 * Builds the header cell for one attribute column of a data-set grid: a one-letter type code, an
 * optional colour-by-category toggle and the attribute name, laid out in a four-column grid. The
 * constructor wraps the data set and attribute in an AFGridViewHeaderViewModel that serves as
 * DataContext and tool-tip source. For a category attribute of a data set that is neither locked
 * nor virtual, it creates the toggle and subscribes OnColourByCategoryClick, which writes the
 * toggle state into the attribute and runs the view model's ColourByCategoryCommand.
 * AttachCategoryClick and DetachCategoryClick let callers drop and restore that subscription. The
 * toggle's look comes from styles built in code: a bare template plus triggers that swap an
 * ellipse path for each checked and hover state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls.Windows
{
    /// <summary>
    /// A WPF UserControl whose whole content is built in code by the two-argument constructor.
    /// </summary>
    internal class AFGridViewHeader : UserControl
    {
        #region Properties

        /// <summary>
        /// Null unless the attribute is a Category attribute in an editable data set; check it
        /// before calling AttachCategoryClick or DetachCategoryClick.
        /// </summary>
        internal ToggleButton CategoryToggleButton { get; private set; }

        /// <summary>
        /// Stays null after the parameterless constructor, which also builds no content.
        /// </summary>
        internal AFGridViewHeaderViewModel ViewModel { get; private set; }

        #endregion

        #region Constructor

        internal AFGridViewHeader() { }

        /// <summary>
        /// The attribute is dereferenced for its type and name, and the data set for its flags when
        /// the attribute is a category, so neither may be null.
        /// </summary>
        internal AFGridViewHeader(AFDataSet dataSet, AFAttribute attribute)
        {
            ViewModel = new AFGridViewHeaderViewModel
            {
                DataSet = dataSet,
                Attribute = attribute
            };

            DataContext = ViewModel;

            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Background = Brushes.Transparent;
            HorizontalAlignment = HorizontalAlignment.Stretch;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            // Read once here, not bound, so later changes to ViewModel.ToolTip do not reach the
            // control.
            ToolTip = ViewModel.ToolTip;

            // A margin of -2 pulls the grid 2 px past the control's edge on every side, and the
            // grid is fixed at 22 px tall.
            var grid = new Grid
            {
                Margin = new Thickness(-2),
                ShowGridLines = false,
                Name = "GridHeader",
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Height = 22,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        // Columns: 0 is a 10 px strip for the type letter, 1 sizes to the toggle
                        // panel, 2 is a 4 px gap, and 3 sizes to the name.
                        Width = new GridLength(10, GridUnitType.Pixel)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(4, GridUnitType.Pixel)
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto
                    }
                },
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    }
                }
            };

            // A small letter pinned to the top with 10 px of bottom padding, so it sits higher
            // than the centred name.
            var type = new TextBlock
            {
                Name = "AttributeTypeTextBlock",
                VerticalAlignment = VerticalAlignment.Top,
                Padding = new Thickness(0, 0, 0, 10),
                FontSize = 8
            };

            // Holds the category toggle when there is one; otherwise it stays empty, and its Auto
            // column shrinks to the panel's 1 px right margin.
            var stackPanel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 1, 0),
                Orientation = Orientation.Horizontal,
                Background = Brushes.Transparent
            };

            // Each handled type maps to one letter, for example Double to "D" and ObjectProperty
            // to "P"; a type with no case leaves the letter empty.
            switch (ViewModel.Attribute.AttributeType)
            {
                case AFAttributeType.Boolean:
                    type.Text = "B";
                    break;
                case AFAttributeType.Category:
                    type.Text = "C";
                    // Locked or virtual data sets still show the "C" but get no toggle, so
                    // CategoryToggleButton stays null for them.
                    if (!ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
                    {
                        CategoryToggleButton = CategoryButton();
                        // The toggle starts in the attribute's current ColourObjects state;
                        // setting IsChecked in code does not raise Click, so this does not run the
                        // command.
                        CategoryToggleButton.IsChecked = attribute.ColourObjects;
                        AttachCategoryClick();
                        stackPanel.Children.Add(CategoryToggleButton);
                    }
                    break;
                case AFAttributeType.DateTime:
                    type.Text = "T";
                    break;
                case AFAttributeType.Double:
                    type.Text = "D";
                    break;
                case AFAttributeType.Float:
                    type.Text = "F";
                    break;
                case AFAttributeType.ObjectProperty:
                    type.Text = "P";
                    break;
                case AFAttributeType.Integer:
                    type.Text = "I";
                    break;
                case AFAttributeType.String:
                    type.Text = "S";
                    break;
            }

            // MinWidth 60 keeps the name column at least 60 px wide even for short names, and the
            // padding leaves 10 px after the text.
            var name = new TextBlock
            {
                Name = "AttributeNameTextBlock",
                Text = ViewModel.Attribute.Name,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                MinWidth = 60,
                Padding = new Thickness(0, 0, 10, 0)
            };

            // Column 2 gets no child, so it remains a blank 4 px gap between the toggle panel and
            // the name.
            Grid.SetColumn(type, 0);
            Grid.SetColumn(stackPanel, 1);
            Grid.SetColumn(name, 3);

            grid.Children.Add(type);
            grid.Children.Add(stackPanel);
            grid.Children.Add(name);

            this.Content = grid;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call adds another subscription, so calling it twice without DetachCategoryClick
        /// makes one click run the handler twice; CategoryToggleButton must not be null.
        /// </summary>
        internal void AttachCategoryClick()
        {
            CategoryToggleButton.Click +=
                OnColourByCategoryClick;
        }

        /// <summary>
        /// Removes one subscription added by AttachCategoryClick; removing when none is attached
        /// does nothing, but a null CategoryToggleButton throws NullReferenceException.
        /// </summary>
        internal void DetachCategoryClick()
        {
            CategoryToggleButton.Click -=
                OnColourByCategoryClick;
        }

        /// <summary>
        /// The flag is written into the attribute before ColourByCategoryCommand executes, so the
        /// command sees the new state; IsChecked.Value expects the button not to be in the null,
        /// indeterminate state.
        /// </summary>
        void OnColourByCategoryClick(object sender, RoutedEventArgs e)
        {
            // An AFException passes through unchanged, and any other exception is wrapped in one,
            // so callers only ever see AFException.
            try
            {
                if (ViewModel.Attribute != null &&
                    sender is ToggleButton toggleButton)
                {
                    ViewModel.Attribute.ColourObjects = toggleButton.IsChecked.Value;
                    ViewModel.ColourByCategoryCommand.Execute();
                }
            }
            catch (AFException) { throw; }
            catch (Exception e1) { throw new AFException(e1); }
        }

        #endregion

        #region Private Methods

        #region Cosmetic

        /// <summary>
        /// Returns a Template setter that replaces ToggleButton's standard chrome with a
        /// transparent Border around a ContentPresenter, so only the Content chosen by the style is
        /// drawn and no built-in hover or checked background appears.
        /// </summary>
        static Setter BaseSetter()
        {
            var border = new FrameworkElementFactory(typeof(Border))
            {
                Name = "Border"
            };
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            // The ContentPresenter displays the button's Content, which CategoryButton's style
            // sets to an ellipse Path.
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var template = new ControlTemplate(typeof(ToggleButton))
            {
                VisualTree = border,
                Triggers =
                {
                    new Trigger
                    {
                        // Keeps the border transparent when checked, so the checked look comes
                        // only from the Content swap in CategoryButton's triggers.
                        Property = ToggleButton.IsCheckedProperty,
                        Value = true,
                        Setters =
                        {
                            new Setter
                            {
                                TargetName = "Border",
                                Property = Border.BackgroundProperty,
                                Value = Brushes.Transparent
                            }
                        }
                    }
                }
            };

            return new Setter
            {
                Property = TemplateProperty,
                Value = template
            };
        }

        /// <summary>
        /// Create a toggle button to control displaying
        /// objects by category. 
        /// </summary>
        static ToggleButton CategoryButton()
        {
            // A new Style and new Path objects are built on every call, so no Path is shared
            // between buttons, since a WPF element can have only one visual parent. The ellipse
            // centred at (10,10) with radius 6 has a 12 by 12 box, and Stretch.Fill scales it to
            // the space the 20 by 20 button gives its content. Unchecked and not hovered, it shows
            // a slate-gray outline with no fill.
            var toggleButton = new ToggleButton
            {
                Width = 20,
                Height = 20,
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.ToggleToColourByCategory),
                Style = new Style
                {
                    Setters =
                    {
                        BaseSetter(),
                        new Setter
                        {
                            Property = ContentProperty,
                            Value = new Path()
                            {
                                Stroke = Brushes.SlateGray,
                                Fill = Brushes.Transparent,
                                StrokeThickness = 1,
                                Stretch = Stretch.Fill,
                                Data = new EllipseGeometry
                                {
                                    Center = new Point(10, 10),
                                    RadiusX = 6,
                                    RadiusY = 6
                                }
                            }
                        }
                    },
                    Triggers =
                    {
                        new Trigger
                        {
                            // When checked, it shows a black outline with a slate-gray fill.
                            Property = ToggleButton.IsCheckedProperty,
                            Value = true,
                            Setters =
                            {
                                new Setter
                                {
                                    Property = ContentProperty,
                                    Value = new Path()
                                    {
                                        Stroke = Brushes.Black,
                                        Fill = Brushes.SlateGray,
                                        StrokeThickness = 1,
                                        Stretch = Stretch.Fill,
                                        Data = new EllipseGeometry
                                        {
                                            Center = new Point(10, 10),
                                            RadiusX = 6,
                                            RadiusY = 6
                                        }
                                    }
                                }
                            }
                        },
                        new MultiTrigger
                        {
                            Conditions =
                            {
                                new Condition
                                {
                                    // Hovering while unchecked darkens only the outline to black,
                                    // and the fill stays transparent.
                                    Property = IsMouseOverProperty,
                                    Value = true
                                },
                                new Condition
                                {
                                    Property = ToggleButton.IsCheckedProperty,
                                    Value = false
                                }
                            },
                            Setters =
                            {
                                new Setter
                                {
                                    Property = ContentProperty,
                                    Value = new Path()
                                    {
                                        Stroke = Brushes.Black,
                                        Fill = Brushes.Transparent,
                                        StrokeThickness = 1,
                                        Stretch = Stretch.Fill,
                                        Data = new EllipseGeometry
                                        {
                                            Center = new Point(10, 10),
                                            RadiusX = 6,
                                            RadiusY = 6
                                        }
                                    }
                                }
                            }
                        },
                        new MultiTrigger
                        {
                            Conditions =
                            {
                                new Condition
                                {
                                    // When several triggers set Content, the later one in the
                                    // collection wins, so this hover-and-checked MultiTrigger
                                    // overrides the plain checked trigger with a lighter outline
                                    // over the same fill.
                                    Property = IsMouseOverProperty,
                                    Value = true
                                },
                                new Condition
                                {
                                    Property = ToggleButton.IsCheckedProperty,
                                    Value = true
                                }
                            },
                            Setters =
                            {
                                new Setter
                                {
                                    Property = ContentProperty,
                                    Value = new Path()
                                    {
                                        Stroke = Brushes.LightSlateGray,
                                        Fill = Brushes.SlateGray,
                                        StrokeThickness = 1,
                                        Stretch = Stretch.Fill,
                                        Data = new EllipseGeometry
                                        {
                                            Center = new Point(10, 10),
                                            RadiusX = 6,
                                            RadiusY = 6
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            return toggleButton;
        }
        #endregion

        #endregion

    }

}
