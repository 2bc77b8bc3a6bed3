/*
 * Builds a horizontal menu bar from five single-item SegmentedButtons (IxlaRia, data set,
 * category, property type, help), each opening a ContextMenu of ButtonMenuItems. Everything is
 * built once inside the constructor. Each item's label comes from IxlaRia.GetTranslationString
 * with an AF_Lang_Menu key, and its action comes from a command property on the view model passed
 * in. The view model must be fully set up before construction because every command property is
 * read here. The finished buttons are added to the stack left to right, so the order of the
 * Items.Add calls at the end is the on-screen order.
 */
using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;

namespace IxlaRia.UI.Layouts
{
    /// <summary>
    /// The panel's menu bar: a horizontal row of five drop-down buttons (IxlaRia, data set,
    /// category, property type, help). Every item takes its command from the view model given to
    /// the constructor.
    /// </summary>
    internal class AFMenuLayout : StackLayout
    {
        /// <summary>
        /// Holds the view model whose commands back every menu item. The private setter means only
        /// the constructor assigns it. Replacing a command property on the view model later does
        /// not rewire the menus, because each ButtonMenuItem keeps the command instance it was
        /// given here.
        /// </summary>
        internal AFPanelViewModel ViewModel { get; private set; }

        /// <summary>
        /// A null viewModel is not checked for. It fails with a NullReferenceException at the first
        /// command read inside the IxlaRia menu initializer, before any control is added to the
        /// layout.
        /// </summary>
        internal AFMenuLayout(AFPanelViewModel viewModel)
        {
            // Assigned before any menu is built because every initializer below reads its commands
            // through this property.
            ViewModel = viewModel;
            // In a horizontal StackLayout, the vertical content alignment decides how each child
            // fits the row height. Stretch lets the buttons fill the bar's height.
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BackgroundColor = Colors.Transparent;
            // Horizontal orientation places the five buttons side by side. Spacing and Padding
            // then apply along that row.
            Orientation = Orientation.Horizontal;
            // Leaves two pixels between neighbouring buttons. The Padding below adds two pixels on
            // the left edge only, since Eto's Padding takes left, top, right, bottom in that
            // order.
            Spacing = 2;
            Padding = new Padding(2, 0, 0, 0);

            // Each top-level menu gets its own SegmentedButton with a single item, so the five
            // buttons are independent controls. The "nofocusnoborder" string is a style name. It
            // only changes the look if a style is registered under exactly that name.
            SegmentedButton afMenu = new SegmentedButton { Style = "nofocusnoborder" };
            // A MenuSegmentedItem opens its Menu when clicked, so this item's Text is the bar
            // caption and the ContextMenu holds the entries. Separators split the entries into
            // groups: About, then Preferences, then the Import and Export submenus, then Close.
            MenuSegmentedItem afMenuMenu = new MenuSegmentedItem
            {
                Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia),
                Menu = new ContextMenu
                {
                    Items =
                    {
                        new ButtonMenuItem
                        {
                            // Every label is fetched once, at construction, as a plain string. A
                            // language change after the bar exists does not relabel these items
                            // unless the layout is built again.
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_About),
                            Command = ViewModel.IxlaRiaAboutCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Preferences),
                            Command = ViewModel.IxlaRiaPreferencesCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Import),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // Import is a submenu rather than a command item, so it has no
                                    // Command of its own. Its two children carry the schema and
                                    // GML import commands.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Import_Schema),
                                    Command = ViewModel.IxlaRiaImportSchemaCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Import_GML),
                                    Command = ViewModel.IxlaRiaImportGMLCommand
                                }
                            }
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Export),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // In the SQLite export entry below, the object initializer
                                    // assigns Enabled = false after Command. That item therefore
                                    // starts disabled even though it carries a command, while the
                                    // schema export beside it stays at its default state.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Export_Schema),
                                    Command = ViewModel.IxlaRiaExportSchemaCommand
                                },
                                new ButtonMenuItem {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Export_SQLite),
                                    Command = ViewModel.IxlaRiaExportSQLiteCommand,
                                    Enabled = false
                                }
                            }
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_IxlaRia_Close),
                            Command = ViewModel.IxlaRiaCloseCommand
                        }
                    }
                }
            };
            // The menu item must be added to the SegmentedButton's Items before the button can
            // show it. Adding the button to the layout alone does not attach the menu.
            afMenu.Items.Add(afMenuMenu);

            // The second button uses the same style name and the same one-item pattern as the
            // first. Only the caption key and the commands differ.
            SegmentedButton dataSet = new SegmentedButton { Style = "nofocusnoborder" };
            MenuSegmentedItem dataSetMenu = new MenuSegmentedItem
            {
                Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet),
                Menu = new ContextMenu
                {
                    Items =
                    {
                        new ButtonMenuItem
                        {
                            // The first group, New, Open and Rename, acts on data sets directly. A
                            // Settings submenu follows with colour and user-string commands, and a
                            // separator comes before the attribute submenu.
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_New),
                            Command = ViewModel.DataSetNewCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Open),
                            Command = ViewModel.DataSetOpenCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Rename),
                            Command = ViewModel.DataSetRenameCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Settings),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // These two commands sit one level down under Settings. Moving
                                    // them would change the menu path only, since each item binds
                                    // its own command regardless of where it sits.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_ChangeColour),
                                    Command = ViewModel.DataSetChangeColourCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_PopulateUserStrings),
                                    Command = ViewModel.DataSetPopulateUserStringsCommand
                                }
                            }
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Attribute),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // Attribute commands are nested inside the data set menu
                                    // rather than given a top-level button. Remove is placed after
                                    // a separator, apart from Add, Rename and Categorize.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Attribute_Add),
                                    Command = ViewModel.AttributeAddCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Attribute_Rename),
                                    Command = ViewModel.AttributeRenameCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Attribute_Categorize),
                                    Command = ViewModel.AttributeCategorizeCommand
                                },
                                new SeparatorMenuItem(),
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Attribute_Remove),
                                    Command = ViewModel.AttributeRemoveCommand
                                }
                            }
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_RhinoObjects),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // The Rhino objects submenu has three entries. The second is
                                    // labelled with the MoveCopyTo translation key and bound to
                                    // DataSetRhinoObjectsCopyToCommand. Remove-from stands alone
                                    // after a separator.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_RhinoObjects_AddTo),
                                    Command = ViewModel.DataSetRhinoObjectsAddToCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_RhinoObjects_MoveCopyTo),
                                    Command = ViewModel.DataSetRhinoObjectsCopyToCommand
                                },
                                new SeparatorMenuItem(),
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_RhinoObjects_RemoveFrom),
                                    Command = ViewModel.DataSetRhinoObjectsRemoveFromCommand
                                }
                            }
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Close),
                            Command = ViewModel.DataSetCloseCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_CloseAll),
                            Command = ViewModel.DataSetCloseAllCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_CloseAllButThis),
                            Command = ViewModel.DataSetCloseAllButThisCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Export),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // The CSV export and CSV import submenus each hold a single
                                    // entry. They still form submenus, so their parent items carry
                                    // no command.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Export_CSV),
                                    Command = ViewModel.DataSetExportCSVCommand
                                }
                            }
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Import),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // Delete follows this group after another separator, at the
                                    // bottom of the data set menu.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Import_CSV),
                                    Command = ViewModel.DataSetImportCSVCommand
                                }
                            }
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_DataSet_Delete),
                            Command = ViewModel.DataSetDeleteCommand
                        }
                    }
                }
            };
            // This attaches the data set ContextMenu to its button, in the same way as the IxlaRia
            // menu above.
            dataSet.Items.Add(dataSetMenu);

            // The third button holds the category menu. Its nesting goes deepest, with element
            // commands inside it and property commands inside the element submenu.
            SegmentedButton category = new SegmentedButton { Style = "nofocusnoborder" };
            MenuSegmentedItem categoryMenu = new MenuSegmentedItem
            {
                Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category),
                Menu = new ContextMenu
                {
                    Items =
                    {
                        new ButtonMenuItem
                        {
                            // New, Rename and ChangeColour act on categories. Import, Export,
                            // Delete and View follow the element submenu, with separators between
                            // the groups.
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_New),
                            Command = ViewModel.CategoryNewCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_Rename),
                            Command = ViewModel.CategoryRenameCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_ChangeColour),
                            Command = ViewModel.CategoryChangeColourCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Element),
                            Items =
                            {
                                new ButtonMenuItem
                                {
                                    // The element submenu holds Add, Copy, Rename and
                                    // ChangeColour, then the property submenu, then Remove, each
                                    // group set off by a separator.
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Element_Add),
                                    Command = ViewModel.ElementAddCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Element_Copy),
                                    Command = ViewModel.ElementCopyCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Element_Rename),
                                    Command = ViewModel.ElementRenameCommand
                                },
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Element_ChangeColour),
                                    Command = ViewModel.ElementChangeColourCommand
                                },
                                new SeparatorMenuItem(),
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Property),
                                    Items =
                                    {
                                        new ButtonMenuItem
                                        {
                                            // Property commands sit three levels deep: category,
                                            // then element, then property. Like every other entry,
                                            // they are bound to view model commands read at
                                            // construction.
                                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Property_Add),
                                            Command = ViewModel.PropertyAddCommand
                                        },
                                        new ButtonMenuItem
                                        {
                                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Property_Rename),
                                            Command = ViewModel.PropertyRenameCommand
                                        },
                                        new ButtonMenuItem
                                        {
                                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Property_Update),
                                            Command = ViewModel.PropertyUpdateCommand
                                        },
                                        new SeparatorMenuItem(),
                                        new ButtonMenuItem
                                        {
                                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Property_Remove),
                                            Command = ViewModel.PropertyRemoveCommand
                                        }
                                    }
                                },
                                new SeparatorMenuItem(),
                                new ButtonMenuItem
                                {
                                    Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Element_Remove),
                                    Command = ViewModel.ElementRemoveCommand
                                }
                            }
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_Import),
                            Command = ViewModel.CategoryImportCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_Export),
                            Command = ViewModel.CategoryExportCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_Delete),
                            Command = ViewModel.CategoryDeleteCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_View),
                            Command = ViewModel.CategoryViewCommand
                        }
                    }
                }
            };
            // This attaches the category ContextMenu to its button before the button is placed in
            // the layout.
            category.Items.Add(categoryMenu);

            // The property type menu ends with the same CategoryViewCommand instance that the
            // category menu uses. Both entries show the same translated label and run the same
            // command object.
            SegmentedButton propertyType = new SegmentedButton { Style = "nofocusnoborder" };
            MenuSegmentedItem propertyTypeMenu = new MenuSegmentedItem
            {
                Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_PropertyType),
                Menu = new ContextMenu
                {
                    Items =
                    {
                        new ButtonMenuItem
                        {
                            // Further down, ChangeType is given Command and then Enabled = false
                            // in that order, so it starts disabled. New, Rename and Delete are
                            // left at their default enabled state.
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_PropertyType_New),
                            Command = ViewModel.PropertyTypeNewCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_PropertyType_Rename),
                            Command = ViewModel.PropertyTypeRenameCommand
                        },
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_PropertyType_ChangeType),
                            Command = ViewModel.PropertyTypeChangeTypeCommand,
                            Enabled = false
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_PropertyType_Delete),
                            Command = ViewModel.PropertyTypeDeleteCommand
                        },
                        new SeparatorMenuItem(),
                        new ButtonMenuItem
                        {
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Category_View),
                            Command = ViewModel.CategoryViewCommand
                        }
                    }
                }
            };
            // This attaches the property type ContextMenu to its button.
            propertyType.Items.Add(propertyTypeMenu);

            // The last button holds the help menu, which has a single entry.
            SegmentedButton help = new SegmentedButton { Style = "nofocusnoborder" };
            MenuSegmentedItem helpMenu = new MenuSegmentedItem
            {
                Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Help),
                Menu = new ContextMenu
                {
                    Items =
                    {
                        new ButtonMenuItem
                        {
                            // The help menu has no separators and no submenus. Its one item binds
                            // HelpWikiCommand.
                            Text = IxlaRia.GetTranslationString(AF_Lang_Menu.AFMenu_Help_Wiki),
                            Command = ViewModel.HelpWikiCommand
                        }
                    }
                }
            };
            // This attaches the help ContextMenu to its button.
            help.Items.Add(helpMenu);

            // The five buttons are added in order, IxlaRia, data set, category, property type,
            // help, and that is their left-to-right order in the bar. With expand set to false,
            // each keeps its natural width instead of sharing spare row space.
            Items.Add(new StackLayoutItem(afMenu, HorizontalAlignment.Center, expand: false));
            Items.Add(new StackLayoutItem(dataSet, HorizontalAlignment.Center, expand: false));
            Items.Add(new StackLayoutItem(category, HorizontalAlignment.Center, expand: false));
            Items.Add(new StackLayoutItem(propertyType, HorizontalAlignment.Center, expand: false));
            Items.Add(new StackLayoutItem(help, HorizontalAlignment.Center, expand: false));
        }
    }
}
