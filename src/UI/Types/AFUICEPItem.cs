/*
 * Mirrors a category, its elements and their properties as a three-level tree of observable nodes
 * for the UI. The category constructor builds the whole tree at once. It constructs element nodes,
 * which in turn construct property nodes, and each child gets its parent node. Later,
 * UpdateCategory refreshes the existing tree in place from a changed category: it matches nodes by
 * Id or name, adds new ones and drops element nodes whose element has gone. Every property setter
 * raises PropertyChanged, so bound views follow each change.
 */
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxlaRia.UI.Types
{
    public class AFUICEPItem : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Each setter raises PropertyChanged twice with the same name. The first call gets the
        /// name from CallerMemberName, and the second passes it explicitly.
        /// </summary>
        internal string Name { get { return name; } set { name = value; NotifyPropertyChanged(); NotifyPropertyChanged("Name"); } }

        internal Guid Id { get { return id; } set { id = value; NotifyPropertyChanged(); NotifyPropertyChanged("Id"); } }

        internal Color Colour { get { return colour; } set { colour = value; NotifyPropertyChanged(); NotifyPropertyChanged("Colour"); } }

        internal Color DisplayBackgroundColour { get { return displayBackgroundColour; } set { displayBackgroundColour = value; NotifyPropertyChanged(); NotifyPropertyChanged("DisplayBackgroundColour"); } }

        internal FilterCollection<AFUICEPItem> Children { get { return children; } set { children = value; NotifyPropertyChanged(); NotifyPropertyChanged("Children"); } }

        internal AFUICEPItem Parent { get { return parent; } set { parent = value; NotifyPropertyChanged(); NotifyPropertyChanged("Parent"); } }

        internal bool IsLocked { get { return isLocked; } set { isLocked = value; NotifyPropertyChanged(); NotifyPropertyChanged("IsLocked"); } }

        public bool IsExpanded { get { return isExpanded; } set { isExpanded = value; NotifyPropertyChanged(); NotifyPropertyChanged("IsExpanded"); } }
        internal AFUIType Type { get { return type; } set { type = value; NotifyPropertyChanged(); NotifyPropertyChanged("Type"); } }
        internal object PropertyValue { get { return propertyValue; } set { propertyValue = value; NotifyPropertyChanged(); NotifyPropertyChanged("PropertyValue"); } }
        internal AFPropertyType PropertyType { get { return propertyType; } set { propertyType = value; NotifyPropertyChanged(); NotifyPropertyChanged("PropertyType"); } }
        #endregion Properties

        #region Variables

        private string name;
        private Guid id;
        private Color colour;
        private Color displayBackgroundColour;
        private FilterCollection<AFUICEPItem> children;
        private AFUICEPItem parent;
        private bool isLocked;
        private bool isExpanded;
        private AFUIType type;
        private object propertyValue;
        private AFPropertyType propertyType;
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Create an <see cref="AFUICEPItem"/> from an <see cref="AFCategory"/>
        /// </summary>
        /// <param name="category">An <see cref="AFCategory"/>.</param>
        internal AFUICEPItem(AFCategory category)
        {
            try
            {
                Name = category.Name;
                Id = category.Id;
                IsLocked = category.IsLocked;
                Colour = (Color)category.Colour;
                IsExpanded = category.IsExpanded;
                DisplayBackgroundColour = (Color)category.DisplayBackgroundColour;
                // Eto's FilterCollection copies the sequence when it is constructed, so each
                // element node is built here. The element node copies IsLocked and
                // DisplayBackgroundColour from this node, which is why both are assigned above.
                // Building Children earlier would give the children default values.
                Children = new FilterCollection<AFUICEPItem>(category.Elements.Values.Select(e => new AFUICEPItem(e, this)));
                Type = AFUIType.Category;
                // A null Parent marks the root of the tree.
                Parent = null;
            }
            catch (ArgumentNullException e)
            {
                // An ArgumentNullException is wrapped so that callers deal with AFException only;
                // other exception types pass through unwrapped.
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Element nodes take IsLocked and DisplayBackgroundColour from the parent node rather than
        /// from the element, so the parent must already have both set. A null parent causes a
        /// NullReferenceException, which this catch does not wrap.
        /// </summary>
        internal AFUICEPItem(AFElement element, AFUICEPItem parent)
        {
            try
            {
                Name = element.Name;
                Id = element.Id;
                IsLocked = parent.IsLocked;
                DisplayBackgroundColour = parent.DisplayBackgroundColour;
                Colour = (Color)element.Colour;
                Children = new FilterCollection<AFUICEPItem>(element.Properties.Values.Select(p => new AFUICEPItem(p, this)));
                Type = AFUIType.Element;
                Parent = parent;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Property nodes are leaves: Children is never assigned here, so it stays null, and Colour
        /// is left at its default until UpdateProperties sets it. There is no try block, so any
        /// exception propagates unwrapped.
        /// </summary>
        internal AFUICEPItem(AFProperty property, AFUICEPItem parent)
        {
            Name = property.Name;
            Id = property.Id;
            IsLocked = parent.IsLocked;
            Type = AFUIType.Property;
            Parent = parent;
            PropertyValue = property.Value;
            PropertyType = property.PropertyType;
            DisplayBackgroundColour = parent.DisplayBackgroundColour;
        }
        #endregion Constructors

        #region Updaters

        /// <summary>
        /// Refreshes this category node and then its element subtree. IsExpanded is not read from
        /// the category, so the node keeps its current expansion state. The catch rethrows
        /// unchanged, so an AFException from UpdateElements reaches the caller as is.
        /// </summary>
        internal void UpdateCategory(AFCategory category)
        {
            try
            {
                Colour = (Color)category.Colour;
                Name = category.Name;
                Id = category.Id;
                DisplayBackgroundColour = (Color)category.DisplayBackgroundColour;
                IsLocked = category.IsLocked;
                UpdateElements(category, this);
                return;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Reconciles parent.Children with category.Elements. For each element it looks for a node
        /// by Id, then by name (case-insensitive, current culture), and otherwise creates and
        /// appends a new one. Example: children "Wall" (Id A) and "Roof" (Id B), elements "wall"
        /// (Id C) and "Door" (Id D). "Wall" is reused by name and renamed "wall", "Door" is added,
        /// and "Roof" is removed after the loop. A node reused by name keeps its old Id.
        /// </summary>
        internal void UpdateElements(AFCategory category, AFUICEPItem parent)
        {
            try
            {
                List<AFUICEPItem> kept = new List<AFUICEPItem>();
                foreach (AFElement element in category.Elements.Values)
                {
                    // Just in case the user renames the Elements we need to test again
                    AFUICEPItem item;
                    if (parent.Children.Any(c => c.Id == element.Id))
                    {
                        item = parent.Children.FirstOrDefault(c => c.Id == element.Id);
                    }
                    else if (parent.Children.Any(c => c.Name.Equals(element.Name, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        item = parent.Children.FirstOrDefault(c => c.Name.Equals(element.Name, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else
                    {
                        // A node created here is added to parent.Children; nodes for removed
                        // elements are taken out after the loop.
                        item = new AFUICEPItem(element, parent);
                        parent.Children.Add(item);
                    }

                    // Unlike in the constructor, IsLocked and DisplayBackgroundColour here come
                    // from the element itself. They overwrite whatever a new node copied from its
                    // parent.
                    item.Name = element.Name;
                    item.Colour = (Color)element.Colour;
                    item.IsLocked = element.IsLocked;
                    item.DisplayBackgroundColour = (Color)element.DisplayBackgroundColour;
                    UpdateProperties(element, item);
                    // Kept nodes are compared by reference in the removal step below; every child
                    // not recorded here is removed.
                    kept.Add(item);
                }

                // ToList takes a snapshot, so removing from parent.Children does not disturb an
                // enumeration over that same collection.
                foreach (AFUICEPItem stale in parent.Children.Where(c => !kept.Contains(c)).ToList())
                {
                    parent.Children.Remove(stale);
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (ArgumentException e)
            {
                // This catch must follow the ArgumentNullException catch, because
                // ArgumentNullException derives from ArgumentException. Both end up wrapped in
                // AFException.
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Applies the same Id-then-name matching as UpdateElements to an element node's property
        /// children. It does not remove nodes whose property no longer exists, so such nodes stay
        /// in parent.Children.
        /// </summary>
        internal void UpdateProperties(AFElement element, AFUICEPItem parent)
        {
            try
            {
                foreach (AFProperty property in element.Properties.Values)
                {
                    // Just in case the user renames the Properties we need to test again
                    AFUICEPItem item;
                    if (parent.Children.Any(c => c.Id == property.Id))
                    {
                        item = parent.Children.FirstOrDefault(c => c.Id == property.Id);
                    }
                    else if (parent.Children.Any(c => c.Name.Equals(property.Name, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        item = parent.Children.FirstOrDefault(c => c.Name.Equals(property.Name, StringComparison.CurrentCultureIgnoreCase));
                    }
                    else
                    {
                        item = new AFUICEPItem(property, parent);
                        parent.Children.Add(item);
                    }

                    item.Name = property.Name;
                    item.Colour = (Color)property.Colour;
                    item.IsLocked = property.IsLocked;
                    item.DisplayBackgroundColour = (Color)property.DisplayBackgroundColour;
                    item.PropertyType = property.PropertyType;
                    item.PropertyValue = property.Value;
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
        }

        #endregion Updaters

        #region Event Handlers


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null, and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion Event Handlers
    }
}
