/*
 * Exposes a kernel AFCategory and its elements to one API client, keyed by element Guid, and also
 * supports virtual categories that have no backing Category. A category built from an AFCategory
 * starts unlocked. Editing follows a fixed order: CheckOut locks it and raises a CategoryUpdate
 * event. UpdateElements then marks each element's DataState by comparing element ids, and
 * CommitUIUpdate sends the Delete and Create sets through APIGlobals and raises another update
 * event. CheckIn finally unlocks, and can restore the elements saved at CheckOut.
 * ArgumentException and ArgumentNullException raised inside are rethrown wrapped in APIException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using IxlaRia.API.Events;
using IxlaRia.Kernel.Types.Categories;
using Eto.Drawing;


namespace IxlaRia.API
{
    [Serializable]
    public class APICategory
    {
        /// <summary>
        /// CheckIn restores Elements from this. CheckOut assigns it, and the virtual constructor
        /// sets it to an empty dictionary, so a backed category has it null until its first
        /// CheckOut.
        /// </summary>
        private Dictionary<Guid, APIElement> RollbackElements = null;
        /// <summary>
        /// True only while Rollback runs UpdateElements, so elements already held are marked Create
        /// instead of ToDate.
        /// </summary>
        private bool RollBack = false;
        
        public string Name { get; private set; }
        public Guid Id { get; private set; }
        public APIColour Colour { get; private set; }
        /// <summary>
        /// Null for virtual categories, which turns off the Category-dependent branches below.
        /// </summary>
        internal AFCategory Category;
        internal Dictionary<Guid, APIElement> Elements { get; private set; }
        internal bool IsLocked { get; private set; }
        internal Guid ClientId { get; private set; }
        internal bool IsVirtual { get; private set; } = false;
        internal APIColour DisplayBackgroundColour { get; private set; } 
        
        /// <summary>
        /// Mirrors an existing kernel category: copies name, id and colour, and wraps every element
        /// for this client. IsLocked stays false, so edits need CheckOut first.
        /// </summary>
        internal APICategory(Guid clientId, AFCategory category)
        {
            try
            {
                Name = category.Name;
                ClientId = clientId;
                Category = category;
                Id = category.Id;
                Colour = category.Colour.ToAPIColour();
                Elements = category.Elements.ToDictionary(e => e.Key, e => new APIElement(ClientId, e.Value));
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (ArgumentException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Builds a virtual category with a fresh Guid on each call. It starts locked, so
        /// UpdateElements and CommitUIUpdate work without CheckOut, and its background takes the
        /// owning client's colour.
        /// </summary>
        internal APICategory(Guid clientId, string name, APIColour colour)
        {
            try
            {
                ClientId = clientId;
                Name = name;
                Colour = colour;
                Id = Guid.NewGuid();
                Elements = new Dictionary<Guid, APIElement>();
                RollbackElements = new Dictionary<Guid, APIElement>();
                IsLocked = true;
                IsVirtual = true;
                DisplayBackgroundColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(ClientId).Colour.ToAPIColour();
            }
            catch (ArgumentException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Re-reads the owning client's colour, for use after that colour changes.
        /// </summary>
        public void UpdateDisplayBackgroundColour()
        {
            DisplayBackgroundColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(ClientId).Colour.ToAPIColour();
        }
        
        /// <summary>
        /// Changes only the API-side colour. Category keeps its own colour, and TryGetUpdate copies
        /// that back over this value.
        /// </summary>
        public void UpdateColour(APIColour colour)
        {
            Colour = colour;
        }

        /// <summary>
        /// Rebuilds Elements as new wrappers from Category, which discards any DataState marks set
        /// by UpdateElements. A virtual category is left unchanged.
        /// </summary>
        internal void TryGetUpdate()
        {
            try
            {
                if (Category is not null)
                {
                    Elements = Category.Elements.ToDictionary(e => e.Key, e => new APIElement(ClientId, e.Value));
                    Colour = Category.Colour.ToAPIColour();
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (ArgumentException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Runs only when unlocked and backed by a Category, so repeated calls while locked do
        /// nothing. It locks both sides, keeps Elements in RollbackElements and notifies the
        /// context.
        /// </summary>
        internal void CheckOut()
        {
            if (!IsLocked & Category is not null)
            {
                IsLocked = true;
                Category.Lock();
                RollbackElements = Elements;
                APIInternalEventArgs args = new APIInternalEventArgs()
                {
                    ClientId = ClientId,
                    Name = Name,
                    EventType = APIEventType.CategoryUpdate
                };
                IxlaRia.IxlaRiaDoc.APIManager.API_Context.APIDataEvent(this, args);
            }
        }

        /// <summary>
        /// Restores and unlocks only when locked, backed and rollback is true. The restore copies
        /// RollbackElements into a new dictionary, and both background colours become transparent.
        /// IsLocked is cleared in every case. CheckIn(false) therefore leaves Category's own lock
        /// untouched, and a virtual category stops accepting UpdateElements afterwards.
        /// </summary>
        internal void CheckIn(bool rollback = true)
        {
            try
            {
                if (IsLocked & Category is not null & rollback)
                {
                    Elements = new Dictionary<Guid, APIElement>(RollbackElements);
                    Category.UnLock();
                    DisplayBackgroundColour = new APIColour(Colors.Transparent);
                    Category.DisplayBackgroundColour = new Kernel.Types.Colour.AFColour(Colors.Transparent);
                }

                IsLocked = false;
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (ArgumentException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Returns a new list each call, in the dictionary's enumeration order.
        /// </summary>
        public List<APIElement> GetElements()
        {
            try
            {
                return Elements.Values.ToList();
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
        }

        public List<String> GetElementNames()
        {
            try
            {
                return Elements.Values.Select(e => e.Name).ToList();
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Feeds the current element set back through UpdateElements with RollBack raised. Every
        /// held id is then in the intersection and gets marked Create, so the next CommitUIUpdate
        /// re-adds them all. It does nothing unless locked and backed.
        /// </summary>
        public void Rollback()
        {
            try
            {
                if (Category is not null)
                {
                    RollBack = true;
                    UpdateElements(Elements.Values.ToList());
                    RollBack = false;
                }
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Ignored unless locked. Example: held {a,b}, incoming {b,c}. Element a is marked Delete
        /// but kept, c is inserted and marked Create, and b is marked ToDate.
        /// </summary>
        public void UpdateElements(List<APIElement> elements)
        {
            if (IsLocked)
            {
                try
                {
                    var heldElementIds = Elements.Keys.ToList();
                    var incomingElementIds = elements.Select(p => p.Id).ToList();
                    foreach (var elementId in heldElementIds.Except(incomingElementIds).ToList())
                    {
                        // Deleted entries stay in the dictionary so CommitUIUpdate can find them
                        // by state.
                        Elements[elementId].DataState = ContextDataState.Delete;
                    }
                    foreach (var elementId in incomingElementIds.Except(heldElementIds).ToList())
                    {
                        var element = elements.FirstOrDefault(p => p.Id == elementId);
                        // Replacement is by name. The first held element with the new element's
                        // name is removed outright, even one just marked Delete, so CommitUIUpdate
                        // will not report it as removed.
                        if (Elements.Any(e => e.Value.Name == element.Name))
                        {
                            var sameNameElement = Elements.FirstOrDefault(e => e.Value.Name == element.Name).Value;
                            Elements.Remove(sameNameElement.Id);
                        }
                        // The incoming object itself is stored, so setting DataState next also
                        // changes the caller's instance.
                        Elements.Add(element.Id, element);
                        element.DataState = ContextDataState.Create;
                    }
                    foreach (var elementId in heldElementIds.Intersect(incomingElementIds).ToList())
                    {
                        if (this.RollBack)
                        {
                            Elements[elementId].DataState = ContextDataState.Create;
                        }
                        else
                        {
                            Elements[elementId].DataState = ContextDataState.ToDate;
                        }

                    }
                }
                catch (ArgumentNullException e)
                {
                    throw new APIException(e);
                }
                catch (ArgumentException e)
                {
                    throw new APIException(e);
                }

            }
        }

        /// <summary>
        /// Does nothing unless locked. Removals are sent before additions, then the full category
        /// state and the client's current colour are published. DataState marks are not reset here.
        /// </summary>
        public void CommitUIUpdate()
        {
            if (IsLocked)
            {
                try
                {
                    List<APIElement> elements = Elements.Values.ToList();
                    List<APIElement> remove_elements = elements.FindAll(p => p.DataState == ContextDataState.Delete);
                    List<APIElement> add_elements = elements.FindAll(p => p.DataState == ContextDataState.Create);
                    if (remove_elements.Count > 0)
                    {
                        APIGlobals.ElementsRemove(this, remove_elements);
                    }

                    if (add_elements.Count > 0)
                    {
                        APIGlobals.ElementsAdd(this, add_elements);
                    }

                    APIInternalEventArgs args = new APIInternalEventArgs()
                    {
                        Id = Id,
                        ClientId = ClientId,
                        Name = Name,
                        IsVirtual = IsVirtual,
                        IsLocked = IsLocked,
                        Colour = Colour,
                        APIClientColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(ClientId).Colour.ToAPIColour(),
                        EventType = APIEventType.CategoryUpdate
                    };
                    IxlaRia.IxlaRiaDoc.APIManager.API_Context.APIDataEvent(this, args);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (ArgumentNullException e)
                {
                    throw new APIException(e);
                }
            }
        }

        public void Delete()
        {
            try
            {
                // Removal is left entirely to the API context.
                IxlaRia.IxlaRiaDoc.APIManager.API_Context.CategoryDeleteFromContext(this);
            }
            catch (APIException)
            {
                throw;
            }
        }
    }
}
