/*
 * Keeps an in-memory UI mirror of categories, their elements and properties, and of property
 * types, in step with the document. The constructor wires Eto commands, each forwarding to an
 * RCCalling routine; some first copy the current selection or edited value into static fields on
 * RCAbstract and the RC command classes, because the routines take no arguments. After a change, a
 * matching handler takes the event arguments, reads the changed object from the document by id,
 * finds the UI item through the GetUI lookups, and updates, adds or removes it. CategoriesUpdate
 * and PropertyTypesUpdate instead rebuild a whole list from the document and restore the selection
 * by id. Lookups throw AFException when nothing matches, and every handler rethrows AFException
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;

using Rhino.DocObjects;

using IxlaRia.API.Events;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Types;

namespace IxlaRia.UI.ViewModels
{
    /// <summary>
    /// Holds two lists: category items, with element and property items nested under Children, and
    /// property-type items. It also holds the current selections and the property edit fields; each
    /// setter raises a change notification under its own property name.
    /// </summary>
    public class AFCategoryViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Starts as the translated plain heading, the same text the SelectedCEPItem setter falls
        /// back to when no element is selected.
        /// </summary>
        private string propertyLabel = IxlaRia.GetTranslationString(AF_Lang_Constant.Properties);
        private List<AFUICEPItem> categories;
        private List<AFUIPTItem> propertyTypes;
        private TreeGridItemCollection propertyTreeGridItems;
        /// <summary>
        /// May hold a category, an element or a property item; the commands and the label logic
        /// branch on its Type.
        /// </summary>
        private AFUICEPItem selectedCEPItem;
        private int selectedCEPRowIndex;
        private AFUIPTItem selectedPTItem;
        /// <summary>
        /// Untyped on purpose of storage only: it is handed unchanged to
        /// RCPropertyUpdateValue.NewValue, whatever the bound editor put in it.
        /// </summary>
        private object newPropertyValue;
        private string propertyName;
        #endregion

        #region Constructors & Destructor
        public AFCategoryViewModel()
        {
            // Starting with empty lists means lookups made before the first rebuild end in the
            // not-found AFException rather than an ArgumentNullException from LINQ on a null
            // source.
            Categories = new List<AFUICEPItem>();
            PropertyTypes = new List<AFUIPTItem>();
            PropertyTreeGridItems = new TreeGridItemCollection();

            #region Commands

            // Only the two colour commands and the value update publish selection data before
            // calling; the rest forward straight to RCCalling.
            CategoryChangeColourCommand = new Command();
            CategoryChangeColourCommand.Executed += (s, e) =>
            {
                // SelectedCEPItem may be null here. If the selection is null or is neither a
                // category nor an element, no name is set and
                // IsUIUpdate stays as it was.
                if (SelectedCEPItem?.Type == AFUIType.Category)
                {
                    // For a category selection, the category's own name is published.
                    RCAbstract.SelectedCategoryName = SelectedCEPItem.Name;
                    RCCategoryChangeColour.IsUIUpdate = true;
                }
                else if (SelectedCEPItem?.Type == AFUIType.Element)
                {
                    // For an element selection, the parent category's name is published, so the
                    // colour change targets the category containing the element.
                    RCAbstract.SelectedCategoryName = SelectedCEPItem.Parent.Name;
                    RCCategoryChangeColour.IsUIUpdate = true;
                }
                // Runs even when neither branch matched; RCAbstract.SelectedCategoryName then
                // still holds whatever an earlier command left in it.
                RCCalling.CategoryChangeColour();
            };

            // These commands publish nothing first, so any selection they need must already be in
            // the static fields or be obtained by the routine itself.
            CategoryDeleteCommand = new Command();
            CategoryDeleteCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryDelete();
            };

            CategoryNewCommand = new Command();
            CategoryNewCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryNew();
            };

            CategoryRenameCommand = new Command();
            CategoryRenameCommand.Executed += (s, e) =>
            {
                RCCalling.CategoryRename();
            };

            ElementAddCommand = new Command();
            ElementAddCommand.Executed += (s, e) =>
            {
                RCCalling.ElementAdd();
            };

            ElementChangeColourCommand = new Command();
            ElementChangeColourCommand.Executed += (s, e) =>
            {
                // Names are published only for an element; for a category, a property or no
                // selection, the category and element names keep their earlier values and
                // IsUIUpdate is not set here.
                if (SelectedCEPItem?.Type == AFUIType.Element)
                {
                    RCAbstract.SelectedCategoryName = SelectedCEPItem.Parent.Name;
                    RCAbstract.SelectedElementName = SelectedCEPItem.Name;
                    RCElementChangeColour.IsUIUpdate = true;
                }
                RCCalling.ElementChangeColour();
            };

            ElementCopyCommand = new Command();
            ElementCopyCommand.Executed += (s, e) =>
            {
                RCCalling.ElementCopy();
            };

            ElementRenameCommand = new Command();
            ElementRenameCommand.Executed += (s, e) =>
            {
                RCCalling.ElementRename();
            };

            ElementRemoveCommand = new Command();
            ElementRemoveCommand.Executed += (s, e) =>
            {
                RCCalling.ElementRemove();
            };

            PropertyAddCommand = new Command();
            PropertyAddCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyAdd();
            };

            PropertyRemoveCommand = new Command();
            PropertyRemoveCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyRemove();
            };

            PropertyRenameCommand = new Command();
            PropertyRenameCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyRename();
            };

            PropertyUpdateValueCommand = new Command();
            PropertyUpdateValueCommand.Executed += (s, e) =>
            {
                // When the selection is not an element (for example, a property row), only the
                // property name and value below are refreshed, and the category and element names
                // remain from the last element command.
                if (SelectedCEPItem?.Type == AFUIType.Element)
                {
                    RCAbstract.SelectedCategoryName = SelectedCEPItem.Parent.Name;
                    RCAbstract.SelectedElementName = SelectedCEPItem.Name;
                }
                // All four static values must be in place before the call, because
                // RCCalling.PropertyUpdateValue receives no arguments. Here the property name
                // comes from the bound PropertyName field, not from the selected item.
                RCAbstract.SelectedPropertyName = PropertyName;
                RCPropertyUpdateValue.NewValue = NewPropertyValue;
                RCPropertyUpdateValue.IsUIUpdate = true;
                RCCalling.PropertyUpdateValue();
            };

            PropertyTypeChangeTypeCommand = new Command();
            PropertyTypeChangeTypeCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeChangeType();
            };

            PropertyTypeDeleteCommand = new Command();
            PropertyTypeDeleteCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeDelete();
            };

            PropertyTypeNewCommand = new Command();
            PropertyTypeNewCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeNew();
            };

            PropertyTypeRenameCommand = new Command();
            PropertyTypeRenameCommand.Executed += (s, e) =>
            {
                RCCalling.PropertyTypeRename();
            };

            #endregion Commands
        }
        #endregion

        #region Properties
        #region Properties - Commands
        /// <summary>
        /// Get-only and created once in the constructor, so a binding made at any time sees the
        /// same command instance.
        /// </summary>
        public Command CategoryChangeColourCommand { get; }
        public Command CategoryDeleteCommand { get; }
        public Command CategoryNewCommand { get; }
        public Command CategoryRenameCommand { get; }
        public Command ElementAddCommand { get; }
        public Command ElementChangeColourCommand { get; }
        public Command ElementCopyCommand { get; }
        public Command ElementRemoveCommand { get; }
        public Command ElementRenameCommand { get; }
        public Command PropertyAddCommand { get; }
        public Command PropertyUpdateValueCommand { get; }
        public Command PropertyRemoveCommand { get; }
        public Command PropertyRenameCommand { get; }
        public Command PropertyTypeChangeTypeCommand { get; }
        public Command PropertyTypeDeleteCommand { get; }
        public Command PropertyTypeNewCommand { get; }
        public Command PropertyTypeRenameCommand { get; }
        #endregion

        /// <summary>
        /// Top-level list only. Handlers below change it in place with Add, Remove and Clear, which
        /// raise no notification through this setter; only assigning a new list does.
        /// </summary>
        internal List<AFUICEPItem> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                NotifyPropertyChanged(nameof(Categories));
                NotifyPropertyChanged(nameof(Categories));
            }
        }

        internal List<AFUIPTItem> PropertyTypes
        {
            get { return propertyTypes; }
            set
            {
                propertyTypes = value;
                NotifyPropertyChanged(nameof(PropertyTypes));
                NotifyPropertyChanged(nameof(PropertyTypes));
            }
        }

        /// <summary>
        /// Created empty in the constructor and otherwise only replaced through this setter; none
        /// of the methods in this class fill it.
        /// </summary>
        public TreeGridItemCollection PropertyTreeGridItems
        {
            get { return propertyTreeGridItems; }
            set
            {
                propertyTreeGridItems = value;
                NotifyPropertyChanged(nameof(PropertyTreeGridItems));
                NotifyPropertyChanged(nameof(PropertyTreeGridItems));
            }
        }
        public AFUICEPItem SelectedCEPItem
        {
            get { return selectedCEPItem; }
            set
            {
                // The label is rebuilt after the field is stored, so the condition below reads the
                // new value.
                selectedCEPItem = value;
                NotifyPropertyChanged(nameof(SelectedCEPItem));
                NotifyPropertyChanged(nameof(SelectedCEPItem));

                // An element label needs SelectedCEPItem.Parent to be set. Selecting element Door
                // in category Walls gives the translated words for Properties, of, Element, in and
                // CATEGORY around the names: Properties of Element [Door] in CATEGORY [Walls]:,
                // each word in its translated form.
                if (SelectedCEPItem != null && SelectedCEPItem.Type == AFUIType.Element)
                {
                    PropertyLabel = IxlaRia.GetTranslationString(AF_Lang_Constant.Properties)
                        + " "
                        + IxlaRia.GetTranslationString(AF_Lang_Constant.of)
                        + " "
                        + IxlaRia.GetTranslationString(AF_Lang_Constant.Element)
                        + " ["
                        + SelectedCEPItem.Name
                        + "] "
                        + IxlaRia.GetTranslationString(AF_Lang_Constant.in_)
                        + " "
                        + IxlaRia.GetTranslationString(AF_Lang_Constant.CATEGORY)
                        + " ["
                        + SelectedCEPItem.Parent.Name
                        + "]:";
                }
                else
                {
                    // Categories, property rows and a null selection all get the plain translated
                    // heading.
                    PropertyLabel = IxlaRia.GetTranslationString(AF_Lang_Constant.Properties);
                }
            }
        }

        /// <summary>
        /// Stored and announced only; no method in this class reads it.
        /// </summary>
        public int SelectedCEPRowIndex
        {
            get { return selectedCEPRowIndex; }
            set
            {
                selectedCEPRowIndex = value;
                NotifyPropertyChanged(nameof(SelectedCEPRowIndex));
                NotifyPropertyChanged(nameof(SelectedCEPRowIndex));
            }
        }

        public AFUIPTItem SelectedPTItem
        {
            get { return selectedPTItem; }
            set
            {
                selectedPTItem = value;
                NotifyPropertyChanged(nameof(SelectedPTItem));
                NotifyPropertyChanged(nameof(SelectedPTItem));
            }
        }

        public string PropertyLabel
        {
            get { return propertyLabel; }
            set
            {
                propertyLabel = value;
                NotifyPropertyChanged(nameof(PropertyLabel));
                NotifyPropertyChanged(nameof(PropertyLabel));
            }
        }

        public object NewPropertyValue
        {
            get { return newPropertyValue; }
            set
            {
                newPropertyValue = value;
                NotifyPropertyChanged(nameof(NewPropertyValue));
                NotifyPropertyChanged(nameof(NewPropertyValue));
            }
        }

        public string PropertyName
        {
            get { return propertyName; }
            set
            {
                propertyName = value;
                NotifyPropertyChanged(nameof(PropertyName));
                NotifyPropertyChanged(nameof(PropertyName));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Any is checked before FirstOrDefault, so a missing id ends in an AFException carrying
        /// the id in its message instead of a null return. ArgumentNullException, raised when
        /// Categories is null, is wrapped as AFException.
        /// </summary>
        internal AFUICEPItem GetUICategory(Guid id)
        {
            try
            {
                if (Categories.Any(c => c.Id == id))
                {
                    return Categories.FirstOrDefault(c => c.Id == id);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, id.ToString()));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the == string operator, an exact case-sensitive match; with duplicate names the
        /// first item in list order is returned.
        /// </summary>
        internal AFUICEPItem GetUICategory(string name)
        {
            try
            {
                if (Categories.Any(c => c.Name == name))
                {
                    return Categories.FirstOrDefault(c => c.Name == name);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryNameDoesNotExist, name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// The UI lookup runs first, so a category missing from the UI list throws before the
        /// document is read. The colour is then copied from the document category with the same id.
        /// </summary>
        internal AFUICEPItem CategoryChangeColour(AFTransactionEventArgs e)
        {
            try
            {
                AFUICEPItem item = GetUICategory(e.Id1);
                item.Colour = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1).Colour;
                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// A missing id already throws in GetUICategory. Remove can only return false if the found
        /// item is no longer in the list, and that case throws as well.
        /// </summary>
        internal void CategoryDelete(AFTransactionEventArgs e)
        {
            try
            {
                AFUICEPItem item = GetUICategory(e.Id1);

                if (!Categories.Remove(item))
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryCouldNotGetDeleted, item.Name));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the id-based overload, a name with no matching item is silently ignored, so a
        /// repeated delete from the API does not throw.
        /// </summary>
        internal void CategoryDelete(APIInternalEventArgs e)
        {
            try
            {
                if (Categories.Any(c => c.Name == e.Name))
                {
                    AFUICEPItem item = GetUICategory(e.Name);

                    if (!Categories.Remove(item))
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryCouldNotGetDeleted, e.Name));
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Duplicates are rejected by exact name, not by id. A category whose name is already shown
        /// throws, and the list is left unchanged.
        /// </summary>
        internal AFUICEPItem CategoryNew(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);

                if (!Categories.Any(c => c.Name == category.Name))
                {
                    AFUICEPItem item = new AFUICEPItem(category);

                    Categories.Add(item);

                    return item;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryNameAlreadyExist, e.DataSetName));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The name check uses e.Name, but the category is fetched from the full document listing
        /// by e.Id.
        /// </summary>
        internal AFUICEPItem APICategoryNew(APIInternalEventArgs e)
        {
            try
            {
                if (!Categories.Any(c => c.Name == e.Name))
                {
                    AFCategory category = IxlaRia.IxlaRiaDoc.ListAllCategories().FirstOrDefault(c => c.Id == e.Id);
                    AFUICEPItem item = new AFUICEPItem(category);

                    Categories.Add(item);

                    return item;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryNameAlreadyExist, e.Name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Upserts one category. The document is searched by name, ignoring case under the current
        /// culture. The UI item is then matched by id first and by exact name second; if neither
        /// matches, a new item is appended. Example: e.Name Walls with an id not in the UI, but a
        /// UI item named Walls, updates that item. The method returns null, changing nothing, when
        /// the document has no category of that name.
        /// </summary>
        internal AFUICEPItem CategoryUpdate(APIInternalEventArgs e)
        {
            try
            {
                List<AFCategory> findCategories = IxlaRia.IxlaRiaDoc.ListAllCategories();
                AFUICEPItem item = null;

                if (findCategories.Any(c => c.Name.Equals(e.Name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    AFCategory findCategory = findCategories.FirstOrDefault(c => c.Name.Equals(e.Name, StringComparison.CurrentCultureIgnoreCase));

                    if (Categories.Any(c => c.Id == e.Id))
                    {
                        item = GetUICategory(e.Id);
                        item.UpdateCategory(findCategory);
                    }
                    else if (Categories.Any(c => c.Name.Equals(e.Name)))
                    {
                        item = GetUICategory(e.Name);
                        item.UpdateCategory(findCategory);
                    }
                    else
                    {
                        item = new AFUICEPItem(findCategory);

                        Categories.Add(item);
                    }
                }
                return item;
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The item is found by id, so the rename works even though the UI still shows the old
        /// name.
        /// </summary>
        internal AFUICEPItem CategoryRename(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem item = GetUICategory(e.Id1);
                item.Name = category.Name;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears and rebuilds Categories from the document. Expansion state and the selection
        /// survive the rebuild; all other per-item UI state is rebuilt from the document.
        /// </summary>
        internal AFUICEPItem CategoriesUpdate()
        {
            AFUICEPItem focusedItem;

            try
            {
                focusedItem = SelectedCEPItem;

                // The selection is captured and cleared before the list is emptied. The setter
                // also resets PropertyLabel to the plain heading until the final assignment sets
                // it again.
                SelectedCEPItem = null;

                // The copy must be made before Clear, because Categories and the categories field
                // are the same list instance. The copy is used only to carry IsExpanded across by
                // name, ignoring case under the invariant culture: an expanded old walls makes a
                // new Walls expanded.
                List<AFUICEPItem> storedCategories = new List<AFUICEPItem>(categories);
                Categories.Clear();

                foreach (AFCategory c in IxlaRia.IxlaRiaDoc.ListAllCategories())
                {
                    AFUICEPItem _category = new AFUICEPItem(c);

                    if (storedCategories.Any(cat => cat.Name.Equals(_category.Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        AFUICEPItem findCategory = storedCategories.FirstOrDefault(cat => cat.Name.Equals(_category.Name, StringComparison.InvariantCultureIgnoreCase));
                        _category.IsExpanded = findCategory.IsExpanded;
                    }

                    Categories.Add(_category);
                }

                // The old selection is swapped for its rebuilt counterpart. The first category is
                // chosen when nothing was selected before or the counterpart is gone.
                if (focusedItem != null)
                {
                    Guid focusedId = focusedItem.Id;
                    // The selection is matched by id among categories, then among their direct
                    // children (elements). A selected property item is one level deeper and is not
                    // found, so it falls through to the first category.
                    focusedItem = Categories.FirstOrDefault(c => c.Id == focusedId)
                        ?? Categories.SelectMany(c => c.Children).FirstOrDefault(c => c.Id == focusedId);
                }

                if (focusedItem == null && Categories.Count > 0)
                {
                    focusedItem = Categories[0];
                }

                // Assigning here fires the notifications and rebuilds PropertyLabel for the
                // restored item; the value is null only when the document has no categories.
                SelectedCEPItem = focusedItem;

                return SelectedCEPItem;
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads from the document category rather than the UI tree, and turns a failed
        /// TryGetElement into an AFException naming the id and the category.
        /// </summary>
        private AFElement GetElement(AFCategory category, Guid id)
        {
            try
            {
                if (category.TryGetElement(id, out AFElement element))
                {
                    return element;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithIdNotInCategory, id.ToString(), category.Name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Works at either level of the tree, category to element or element to property, since it
        /// only searches parent.Children by id.
        /// </summary>
        internal AFUICEPItem GetUIChild(AFUICEPItem parent, Guid id)
        {
            try
            {
                if (parent.Children.Any(c => c.Id == id))
                {
                    return parent.Children.FirstOrDefault(c => c.Id == id);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithIdNotInCategory, id.ToString(), parent.Name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; property items are found this way because the
        /// transaction arguments carry property names, not ids.
        /// </summary>
        internal AFUICEPItem GetUIChild(AFUICEPItem parent, string name)
        {
            try
            {
                if (parent.Children.Any(c => c.Name == name))
                {
                    return parent.Children.FirstOrDefault(c => c.Name == name);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameNotInCategory, name, parent.Name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The new UI item is built from the document element and attached under its category item.
        /// Both the UI item and the document category are marked expanded so the new element is
        /// visible. No check is made for an element item already present.
        /// </summary>
        internal AFUICEPItem ElementAdd(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parent = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);

                AFUICEPItem item = new AFUICEPItem(element, parent);
                parent.Children.Add(item);

                parent.IsExpanded = true;
                category.IsExpanded = true;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal AFUICEPItem ElementChangeColour(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parent = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);

                AFUICEPItem item = GetUIChild(parent, e.Id2);
                item.Colour = element.Colour;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as ElementAdd, but only the UI parent is expanded. e.Id2 must name an element
        /// already present in the document category, or GetElement throws.
        /// </summary>
        internal AFUICEPItem ElementCopy(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parent = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);

                AFUICEPItem item = new AFUICEPItem(element, parent);
                parent.Children.Add(item);

                parent.IsExpanded = true;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the UI tree is consulted, so this does not depend on the element still existing in
        /// the document.
        /// </summary>
        internal void ElementRemove(AFTransactionEventArgs e)
        {
            try
            {
                AFUICEPItem parent = GetUICategory(e.Id1);

                AFUICEPItem item = GetUIChild(parent, e.Id2);

                if (!parent.Children.Remove(item))
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementCouldNotBeRemovedFromCategory, item.Name, parent.Name));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Both lookups use e.Id2. The document element supplies the new name, and the UI item
        /// found by that id receives it.
        /// </summary>
        internal AFUICEPItem ElementRename(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parent = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);

                AFUICEPItem item = GetUIChild(parent, e.Id2);
                item.Name = element.Name;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// ContainsProperty is checked first, so an unknown name throws an AFException naming the
        /// property and the element instead of relying on GetProperty's own behaviour.
        /// </summary>
        internal AFProperty GetProperty(AFElement element, string name)
        {
            try
            {
                if (element.ContainsProperty(name))
                {
                    return element.GetProperty(name);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyNameDoesNotExistInElement, name, element.Name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Walks category then element by id, then looks up the property by e.DataSetName. An item
        /// with that name already under the element throws, and the element is left unchanged. On
        /// success the element item is returned, not the new property item.
        /// </summary>
        internal AFUICEPItem PropertyAdd(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parentCategory = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);
                AFUICEPItem parentElement = GetUIChild(parentCategory, e.Id2);

                if (!parentElement.Children.Any(c => c.Name == e.DataSetName))
                {
                    AFProperty property = GetProperty(element, e.DataSetName);
                    parentElement.Children.Add(new AFUICEPItem(property, parentElement));

                    return parentElement;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyNameDoesNotExistInElement, e.DataSetName, element.Name));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The document element is fetched so that a missing element throws and its name is
        /// available for the message. The property item is located by name through GetUIChild.
        /// </summary>
        internal AFUICEPItem PropertyRemove(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parentCategory = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);
                AFUICEPItem parentElement = GetUIChild(parentCategory, e.Id2);

                AFUICEPItem item = GetUIChild(parentElement, e.DataSetName);

                if (!parentElement.Children.Remove(item))
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyCouldNotBeRemovedFromElement, e.DataSetName, element.Name));
                }

                return parentElement;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The new name in e.DataSetName is read from the document, and the UI item is found under
        /// the old name in e.DataSetNameOld. The rename therefore fails if the UI already shows the
        /// new name.
        /// </summary>
        internal AFUICEPItem PropertyRename(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parentCategory = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);
                AFUICEPItem parentElement = GetUIChild(parentCategory, e.Id2);

                AFProperty property = GetProperty(element, e.DataSetName);
                AFUICEPItem item = GetUIChild(parentElement, e.DataSetNameOld);

                item.Name = property.Name;

                return parentElement;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The same name is used on both sides. The property value is copied from the document into
        /// the UI item, and the parent element item is returned.
        /// </summary>
        internal AFUICEPItem PropertyUpdateValue(AFTransactionEventArgs e)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(e.Id1);
                AFUICEPItem parentCategory = GetUICategory(e.Id1);

                AFElement element = GetElement(category, e.Id2);
                AFUICEPItem parentElement = GetUIChild(parentCategory, e.Id2);

                AFProperty property = GetProperty(element, e.DataSetName);
                AFUICEPItem item = GetUIChild(parentElement, e.DataSetName);

                item.PropertyValue = property.Value;

                return parentElement;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the type name; the first of any duplicates is returned.
        /// </summary>
        internal AFUIPTItem GetUIPropertyType(string name)
        {
            try
            {
                if (PropertyTypes.Any(c => c.Name == name))
                {
                    return PropertyTypes.FirstOrDefault(c => c.Name == name);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeNameDoesNotExist, name));
                }
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Same not-found rule as the name overload, keyed on the property type's id.
        /// </summary>
        internal AFUIPTItem GetUIPropertyType(Guid id)
        {
            {
                try
                {
                    if (PropertyTypes.Any(c => c.Id == id))
                    {
                        return PropertyTypes.FirstOrDefault(c => c.Id == id);
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeIdDoesNotExist, id.ToString()));
                    }
                }
                catch (ArgumentNullException aNull)
                {
                    throw new AFException(aNull);
                }
                catch (AFException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies only BaseType from the document; the name and all other fields of the UI item are
        /// left as they were.
        /// </summary>
        internal AFUIPTItem PropertyTypeChangeType(AFTransactionEventArgs e)
        {
            try
            {
                AFPropertyType propertyType = IxlaRia.IxlaRiaDoc.GetPropertyType(e.Id1);
                AFUIPTItem item = GetUIPropertyType(e.Id1);
                item.BaseType = propertyType.BaseType;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// A missing id throws in GetUIPropertyType before Remove is attempted.
        /// </summary>
        internal void PropertyTypeDelete(AFTransactionEventArgs e)
        {
            try
            {
                AFUIPTItem item = GetUIPropertyType(e.Id1);

                if (!PropertyTypes.Remove(item))
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeCouldNotGetDeleted, item.Name));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Rejects a type whose exact name is already listed, leaving PropertyTypes unchanged, and
        /// appends a new item otherwise.
        /// </summary>
        internal AFUIPTItem PropertyTypeNew(AFTransactionEventArgs e)
        {
            try
            {
                AFPropertyType propertyType = IxlaRia.IxlaRiaDoc.GetPropertyType(e.Id1);
                if (!PropertyTypes.Any(c => c.Name == propertyType.Name))
                {
                    AFUIPTItem item = new AFUIPTItem(propertyType);

                    PropertyTypes.Add(item);

                    return item;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeNameDoesNotExist, e.DataSetName));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Found by id, then given the document's current name, mirroring CategoryRename.
        /// </summary>
        internal AFUIPTItem PropertyTypeRename(AFTransactionEventArgs e)
        {
            try
            {
                AFPropertyType propertyType = IxlaRia.IxlaRiaDoc.GetPropertyType(e.Id1);
                AFUIPTItem item = GetUIPropertyType(e.Id1);
                item.Name = propertyType.Name;

                return item;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Upserts one property type. The document is searched by name, ignoring case under the
        /// current culture. The UI item is then matched by id, then by exact name; if neither
        /// matches, a new item is appended. The method returns null without changes when the
        /// document has no type of that name.
        /// </summary>
        internal AFUIPTItem PropertyTypeUpdate(APIInternalEventArgs e)
        {
            try
            {
                List<AFPropertyType> findPropertyTypes = IxlaRia.IxlaRiaDoc.ListAllPropertyTypes();
                AFUIPTItem item = null;

                if (findPropertyTypes.Any(p => p.Name.Equals(e.Name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    AFPropertyType findPropertyType = findPropertyTypes.FirstOrDefault(p => p.Name.Equals(e.Name, StringComparison.CurrentCultureIgnoreCase));

                    if (PropertyTypes.Any(p => p.Id == e.Id))
                    {
                        item = GetUIPropertyType(e.Id);
                        item.Update(findPropertyType);
                    }
                    else if (PropertyTypes.Any(p => p.Name.Equals(e.Name)))
                    {
                        item = GetUIPropertyType(e.Name);
                        item.Update(findPropertyType);
                    }
                    else
                    {
                        item = new AFUIPTItem(findPropertyType);

                        PropertyTypes.Add(item);
                    }
                }
                return item;
            }
            catch (ArgumentNullException aNull)
            {
                throw new AFException(aNull);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Full rebuild of PropertyTypes from the document. Unlike CategoriesUpdate, no per-item
        /// state is carried over; only the selection is restored, by id.
        /// </summary>
        internal AFUIPTItem PropertyTypesUpdate()
        {
            try
            {
                // Captured before clearing; setting SelectedPTItem to null first keeps the
                // selection from referring to an item of the emptied list while the new list is
                // filled.
                AFUIPTItem focusedItem = SelectedPTItem;

                SelectedPTItem = null;

                PropertyTypes.Clear();

                foreach (AFPropertyType p in IxlaRia.IxlaRiaDoc.ListAllPropertyTypes())
                {
                    PropertyTypes.Add(new AFUIPTItem(p));
                }

                // The previous selection is swapped for its rebuilt counterpart. The first type is
                // used when nothing matches, and an empty document leaves the selection null.
                if (focusedItem != null)
                {
                    Guid focusedId = focusedItem.Id;
                    focusedItem = PropertyTypes.FirstOrDefault(p => p.Id == focusedId);
                }

                if (focusedItem == null && PropertyTypes.Count > 0)
                {
                    focusedItem = PropertyTypes[0];
                }

                // Fires the selection notifications once, with the restored item, the first type,
                // or null when the document has no property types.
                SelectedPTItem = focusedItem;

                return SelectedPTItem;
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion Methods
    }
}
