/*
 * Gives an API client an editable copy of a property type. It either wraps an existing kernel
 * AFPropertyType or describes a new virtual one that exists only in memory until it is committed.
 * Name and base type are saved as rollback values at construction, and Rollback restores them.
 * CheckOut locks the kernel object and sets IsLocked, and CheckIn unlocks it only when rollback is
 * requested. CommitUIUpdate raises an update event through the shared API context, but only while
 * the type is locked. TryGetUpdate refreshes the local values from the kernel object, and Delete
 * hands this instance to the context for removal.
 */
using IxlaRia.API.Events;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using System;

namespace IxlaRia.API
{
    [Serializable]
    public class APIPropertyType
    {
        /// <summary>
        /// These are set only in the constructors and are never changed afterwards, so Rollback
        /// always returns to the state at construction.
        /// </summary>
        private APIPropertyBaseType RollBackBaseType;
        private string RollBackName;
        /// <summary>
        /// True only for types built from a name and base type. Those have no kernel PropertyType
        /// behind them.
        /// </summary>
        internal bool IsVirtual { get; private set; } = false;
        public string Name { get; private set; }
        public Guid Id { get; private set; }
        public APIPropertyBaseType BaseType { get; internal set; }
        internal bool IsLocked { get; private set; }
        internal Guid ClientId { get; private set; }
        /// <summary>
        /// For virtual types this is set from the owning client's colour, and UpdateDisplayColour
        /// also sets it. The wrapping constructor leaves it unset.
        /// </summary>
        internal APIColour DisplayBackgroundColour { get; private set; }
        /// <summary>
        /// Null for virtual types, which is why CheckOut, CheckIn and TryGetUpdate check it before
        /// use.
        /// </summary>
        internal AFPropertyType PropertyType;

        #region Constructors

        /// <summary>
        /// A null kernel type becomes an APIException that wraps an ArgumentNullException with a
        /// translated message. A wrapped type starts unlocked and not virtual.
        /// </summary>
        internal APIPropertyType(Guid clientId, AFPropertyType propertyType)
        {
            try
            {
                ClientId = clientId;
                if(propertyType != null)
                {
                    Name = propertyType.Name;
                    Id = propertyType.Id;
                    PropertyType = propertyType;
                    BaseType = propertyType.BaseType.ToAPIPropertyBaseType();
                    RollBackBaseType = propertyType.BaseType.ToAPIPropertyBaseType();
                    RollBackName = propertyType.Name;
                }
                else
                {
                    throw new APIException(exception: new ArgumentNullException(nameof(propertyType), IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.ArgumentNullException)));
                }
                
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// A virtual type starts locked, so it counts as checked out from creation and
        /// CommitUIUpdate raises events for it at once.
        /// </summary>
        internal APIPropertyType(Guid clientId, string name, APIPropertyBaseType baseType)
        {
            try
            {
                ClientId = clientId;
                Id = Guid.NewGuid();
                Name = name;
                RollBackName = name;
                BaseType = baseType;
                RollBackBaseType = baseType;
                IsLocked = true;
                IsVirtual = true;
                // Requires the client to be registered already; otherwise GetIxlaRiaClient throws
                // and construction fails.
                DisplayBackgroundColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(ClientId).Colour.ToAPIColour();
            }
            catch (APIException)
            {
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Checks out the propertyType
        /// </summary>
        internal void CheckOut()
        {
            try
            {
                // Virtual types have no kernel object to lock, but IsLocked is still set below.
                if(PropertyType != null)
                {
                    PropertyType.Lock();
                }

                IsLocked = true;
            }
            catch(APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks in the propertyType
        /// </summary>
        internal void CheckIn(bool rollback = true)
        {
            // The kernel object is unlocked only when this instance holds the lock, a kernel
            // object exists and rollback is true. APISchema.Commit passes false, so the kernel
            // lock is left as it is. IsLocked is cleared in every case.
            if (IsLocked && PropertyType != null & rollback)
            {
                PropertyType.UnLock(); 
            }

            IsLocked = false;
        }

        /// <summary>
        /// Sends an update to the AF_Doc tree control so the visual display is updated
        /// </summary>
        public void CommitUIUpdate()
        {
            // An unlocked instance raises nothing. The client colour is read when the event is
            // raised, so an unregistered client makes GetIxlaRiaClient throw here.
            if(IsLocked)
            {
                APIInternalEventArgs args = new APIInternalEventArgs()
                {
                    APIClientColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(ClientId).Colour.ToAPIColour(),
                    ClientId = ClientId,
                    Id = Id,
                    IsLocked = IsLocked,
                    IsVirtual = IsVirtual,
                    Name = Name,
                    EventType = Events.APIEventType.PropertyTypeUpdate
                };

                IxlaRia.IxlaRiaDoc.APIManager.API_Context.APIDataEvent(this, args);
            }
        }

        /// <summary>
        /// Rolls back all changes to the properyType
        /// </summary>
        public void Rollback()
        {
            try
            {
                // Only the local values change back; the kernel object is not touched.
                Name = RollBackName;
                BaseType = RollBackBaseType;
            }
            catch(APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the updated property type
        /// </summary>
        internal void TryGetUpdate()
        {
            try
            {
                // Virtual types have nothing to refresh from, so they keep their local values.
                if(PropertyType != null)
                {
                    Name = PropertyType.Name;
                    BaseType = PropertyType.BaseType.ToAPIPropertyBaseType();
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Updates the propertyType's base type
        /// </summary>
        /// <param name="baseType">New base type</param>
        public void UpdateBaseType(APIPropertyBaseType baseType)
        {
            // This changes only the local value. It reaches the kernel when PropertyTypeCommit
            // sends BaseType in its command arguments.
            BaseType = baseType;
        }

        public void UpdateDisplayColour()
        {
            // Reads the registered client's current colour, for example after
            // TryChangeClientColour. GetIxlaRiaClient throws if the client is no longer
            // registered.
            DisplayBackgroundColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(ClientId).Colour.ToAPIColour();
        }

        /// <summary>
        /// Permanently removes this propertyType
        /// </summary>
        public void Delete()
        {
            try
            {
                // The shared API context does the removal and receives this instance.
                IxlaRia.IxlaRiaDoc.APIManager.API_Context.PropertyTypeDeleteFromContext(this);
            }
            catch(APIException)
            {
                throw;
            }
        }
    }
}
