/*
 * Indexes IAFObject instances by the Id of the Rhino model component each one carries. Entries go
 * in through ObjectTryAdd and out through RemoveComponent or Clear. Lookups accept either a
 * ModelComponent or a bare Guid, and enumeration walks the live dictionary.
 */
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IxlaRia.Kernel.IxlaRiaDocument.IxlaRiaObjects
{
    /// <summary>
    /// Maps a Rhino model component id to its IxlaRia object; the concurrent dictionary allows
    /// access from several threads.
    /// </summary>
    [Serializable]
    internal class IxlaRiaModelComponentMappings : IEnumerable
    {
        #region Fields

        /// <summary>
        /// Keyed by IAFObject.Component.Id, so each id holds at most one object.
        /// </summary>
        private ConcurrentDictionary<Guid, IAFObject> DocObjects;

        #endregion Fields

        #region Constructors

        public IxlaRiaModelComponentMappings()
        {
             DocObjects = new ConcurrentDictionary<Guid, IAFObject>();
        }

        #endregion Constructors

        #region Methods

        public IEnumerator GetEnumerator()
        {
            // Yields KeyValuePair<Guid, IAFObject> items rather than bare IAFObject values. The
            // ConcurrentDictionary enumerator takes no lock, so it may see adds and removes made
            // while it runs.
            return DocObjects.GetEnumerator();
        }

        internal void Clear()
        {
            DocObjects.Clear();
        }

        internal bool ObjectTryAdd(IAFObject ixlariaObject)
        {
            try
            {
                // An object whose component id is already present is refused: TryAdd returns false
                // and the first object stays mapped.
                return DocObjects.TryAdd(ixlariaObject.Component.Id, ixlariaObject);
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
            catch (OverflowException exception)
            {
                throw new AFException(exception);
            }
        }

        public IAFObject TryGetIIxlaRiaObject(Rhino.DocObjects.ModelComponent component)
        {
            try
            {
                // An absent id throws an AFException with the Warning code instead of returning
                // null; ContainsComponent tests presence without the exception.
                if(DocObjects.TryGetValue(component.Id, out IAFObject af))
                {
                    return af;
                }
                var message = $"The IxlaRia Document does not contain a Rhino Object '{component.Name}' with id '{component.Id}'";
                throw new AFException(AFExceptionCode.Warning, message);
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
        }

        public bool RemoveComponent(Rhino.DocObjects.ModelComponent component)
        {
            try
            {
                // Returns false when the id was not mapped, and the removed object is discarded.
                return DocObjects.TryRemove(component.Id, out IAFObject _);
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
        }

        public bool ContainsComponent(Rhino.DocObjects.ModelComponent component)
        {
            try
            {
                return DocObjects.ContainsKey(component.Id);
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
        }

        public bool ContainsComponentId(Guid id)
        {
            try
            {
                return DocObjects.ContainsKey(id);
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
        }
        #endregion Methods
    }
}
