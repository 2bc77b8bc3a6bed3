/*
 * Keeps a concurrent map from Rhino object ids to the IAFObject wrapping each, so document code
 * can go from a RhinoObject to its IAFObject. Entries are keyed by the wrapped object's
 * Component.Id when added. Lookups, removals and membership checks use RhinoObject.Id or a raw
 * Guid, so they match only when those ids agree. Exceptions caught from the dictionary calls are
 * rethrown wrapped in AFException.
 */
using System;
using Rhino.DocObjects;
using System.Collections.Generic;
using IxlaRia.Kernel.Types.Exceptions;
using Concurrent = System.Collections.Concurrent;
using System.Collections;
using Rhino;
using IxlaRia.Kernel.Types.IxlaRiaObjects;

namespace IxlaRia.Kernel.IxlaRiaDocument.IxlaRiaObjects
{
    [Serializable()]
    class IxlaRiaRhinoObjectMappings : IEnumerable
    {
        /// <summary>
        /// The concurrent dictionary lets adds, removals and lookups run from different threads
        /// without outside locking.
        /// </summary>
        private Concurrent.ConcurrentDictionary<Guid, IAFObject> DocObjects;

        public IxlaRiaRhinoObjectMappings()
        {
            DocObjects = new Concurrent.ConcurrentDictionary<Guid, IAFObject>();
        }
        public IEnumerator GetEnumerator()
        {
            // Yields KeyValuePair<Guid, IAFObject> items typed as object, not bare IAFObject
            // values.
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
                // Returns false when the id is already mapped, and the existing entry is kept.
                return DocObjects.TryAdd(ixlariaObject.Component.Id, ixlariaObject);
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (OverflowException e)
            {
                throw new AFException(e);
            }
        }
        /// <summary>
        /// Get the corresponding AFObject of a Rhino Object in the Rhino Document
        /// </summary>
        public IAFObject TryGetIIxlaRiaObject(RhinoObject rhObj)
        {
            try
            {
                IAFObject value;
                if (DocObjects.TryGetValue(rhObj.Id, out value)) {
                        return value;
                }
                else
                {
                    var exMessage = $"The IxlaRia Document does not contain a Rhino Object '{rhObj.Name}' with id '{rhObj.Id.ToString()}'";
                    // This warning is thrown inside the try, so the catch below receives it and
                    // rethrows it wrapped in another AFException.
                    throw new AFException(AFExceptionCode.Warning,exMessage);
                }
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }
        /// <summary>
        /// Tries to remove the key-value mapped pair between an AFObject and a Rhino object
        /// </summary>
        public bool RemoveObject(RhinoObject rhObj)
        {
            try
            {
                // Returns false when the id is not mapped; the removed value is discarded.
                return DocObjects.TryRemove(rhObj.Id, out _);
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        public bool ContainsRhinoObject(RhinoObject rhObject)
        {
            try
            {
                return DocObjects.ContainsKey(rhObject.Id);
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }
        public bool ContainsRhinoObjectId(Guid id)
        {
            try
            {
                return (DocObjects.ContainsKey(id));
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }
    }
}
