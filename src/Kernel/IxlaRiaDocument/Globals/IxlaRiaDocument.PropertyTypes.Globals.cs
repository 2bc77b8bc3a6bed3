/*
 * Keeps the document's property types in a dictionary keyed by Guid, alongside a rollback store of
 * removed types that can be put back per category. The New overloads add a type only when no
 * existing type already has that name. Delete refuses types still in use and moves removed ones
 * into the rollback store, and RollBack returns those whose CreatedByCategoryId matches a
 * category's Id or MergeId. Save stamps CreatedByCategoryId from the active categories' elements
 * before serializing the dictionary. Load merges a serialized dictionary into the current one,
 * settling clashes of name and id. Most methods wrap framework exceptions in AFException and
 * rethrow an AFException unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.IxlaRiaDocument.Globals
{
    internal class AFDocumentPropertyTypes
    {
        /// <summary>
        /// Each entry's key is the type's own Id. Callers get the live dictionary, so changes they
        /// make bypass the name check in New.
        /// </summary>
        internal Dictionary<Guid, AFPropertyType> PropertyTypes { get; private set; }

        /// <summary>
        /// Holds types taken out by Delete or handed to SaveToRollBack, keyed by Id. Writes use the
        /// indexer, so a second entry for the same Id replaces the first.
        /// </summary>
        private Dictionary<Guid, AFPropertyType> RollBackPropertyTypes;

        public AFDocumentPropertyTypes()
        {
            PropertyTypes = new Dictionary<Guid, AFPropertyType>();
            RollBackPropertyTypes = new Dictionary<Guid, AFPropertyType>();
        }

        /// <exception cref="AFException"></exception>
        internal AFPropertyType New(AFPropertyType propertyType)
        {
            try
            {
                // Only the name is checked, using a culture-sensitive, case-sensitive comparison
                // through Contains(string). A clashing Id makes Dictionary.Add throw
                // ArgumentException, which the general catch below wraps in AFException.
                if (!Contains(propertyType.Name))
                {
                    PropertyTypes.Add(propertyType.Id, propertyType);
                    return propertyType;
                }
                else
                {
                    string info = "The property type '" + propertyType.Name + "' already exists.";
                    throw new AFException(AFExceptionCode.Information, info);
                }
            }
            catch (AFException)
            {
                // Rethrowing here keeps the duplicate-name AFException from being wrapped a second
                // time by the catch-all that follows.
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        internal AFPropertyType New(string name, AFPropertyBaseType type)
        {
            try
            {
                AFPropertyType afPropertyType = null;
                if (!Contains(name))
                {
                    afPropertyType = new AFPropertyType(name, type);
                    PropertyTypes.Add(afPropertyType.Id, afPropertyType);
                    return afPropertyType;
                }
                else
                {
                    string info = "The property type '" + name + "' already exists.";
                    throw new AFException(AFExceptionCode.Information, info);
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Unlike the other overloads, the caller chooses the Id. A key that already exists makes
        /// Add throw, and that error reaches the caller wrapped in AFException.
        /// </summary>
        internal AFPropertyType New(string name, Guid id, AFPropertyBaseType type)
        {
            try
            {
                AFPropertyType afPropertyType = null;
                if (!Contains(name))
                {
                    afPropertyType = new AFPropertyType(name, id, type);
                    PropertyTypes.Add(afPropertyType.Id, afPropertyType);
                    return afPropertyType;
                }
                else
                {
                    string info = "The property type '" + name + "' already exists.";
                    throw new AFException(AFExceptionCode.Information, info);
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Only the id's presence is checked here. Any rule on the new name is left to
        /// AFPropertyType.Rename.
        /// </summary>
        internal void Rename(Guid id, string name)
        {
            try
            {
                if (PropertyTypes.ContainsKey(id))
                {
                    PropertyTypes[id].Rename(name);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeIdDoesNotExist, new string[] {id.ToString()}));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// An unknown id fails with code Failed, and a type whose CheckIfUsed returns true fails
        /// with code Information. Otherwise the type leaves PropertyTypes and is parked in the
        /// rollback store, where RollBack can find it.
        /// </summary>
        internal void Delete(Guid id)
        {
            try
            {
                if (PropertyTypes.ContainsKey(id))
                {                    
                    AFPropertyType afPropertyType = PropertyTypes[id];
                    if (!afPropertyType.CheckIfUsed())
                    {                        
                        if (PropertyTypes.Remove(id))
                        {
                            // The indexer is used rather than Add, so deleting an id that is
                            // already parked replaces the older entry instead of throwing.
                            RollBackPropertyTypes[id] = afPropertyType;
                        }
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Information.PropertyTypeIsInUseCantDelete, new string[] {afPropertyType.Name}));
                    }                    
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.PropertyTypeIdDoesNotExist, new string[] {id.ToString()}));
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new AFException(e);
            }
            catch (AFException)
            {
                throw;
            }            
        }

        /// <summary>
        /// Nothing is removed from PropertyTypes here. If the type is still present when RollBack
        /// matches it, Dictionary.Add throws ArgumentException, which RollBack wraps in
        /// AFException.
        /// </summary>
        internal void SaveToRollBack(AFPropertyType propertyType)
        {
            RollBackPropertyTypes[propertyType.Id] = propertyType;
        }

        internal void RollBack(AFCategory category)
        {
            try
            {
                // Types match when they were created by the category itself or by the category it
                // is merged with. For a category with Id A and MergeId B, parked types stamped A
                // or B are restored.
                if (RollBackPropertyTypes.Any(r=>r.Value.CreatedByCategoryId == category.Id 
                || r.Value.CreatedByCategoryId == category.MergeId))
                {
                    // ToList takes a snapshot, because removing entries while enumerating
                    // RollBackPropertyTypes.Values directly would throw InvalidOperationException.
                    foreach (AFPropertyType propertyType in RollBackPropertyTypes.Values.ToList())
                    {
                        if (propertyType.CreatedByCategoryId == category.Id 
                        || propertyType.CreatedByCategoryId == category.MergeId)
                        {
                            // Add is used, so a restored id that is already present in
                            // PropertyTypes throws, and it is wrapped by the ArgumentException
                            // catch below.
                            PropertyTypes.Add(propertyType.Id, propertyType);
                            RollBackPropertyTypes.Remove(propertyType.Id);
                        }
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// The lookup is a linear scan with a culture-sensitive, case-sensitive comparison, so
        /// "width" and "Width" count as different names. A null name matches nothing and returns
        /// false.
        /// </summary>
        internal bool Contains(string name)
        {
            try
            {
                return PropertyTypes.Any(p=>p.Value.Name.Equals(name, StringComparison.CurrentCulture));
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

        internal bool Contains(Guid id)
        {
            try
            {
                return PropertyTypes.ContainsKey(id);
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// FirstOrDefault yields a default KeyValuePair when no name matches, so this returns null.
        /// Get(Guid) instead fails with an AFException that wraps KeyNotFoundException.
        /// </summary>
        internal AFPropertyType Get(string name)
        {
            try
            {
                var result = PropertyTypes.FirstOrDefault(p=>p.Value.Name.Equals(name, StringComparison.CurrentCulture));
                return result.Value;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (NotSupportedException e)
            {
                throw new AFException(e);
            }
        }

        internal AFPropertyType Get(Guid id)
        {
            try
            {
                return PropertyTypes[id];
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// This uses the same test as Contains(string), expressed through string.Compare. When
        /// nothing matches, it returns the default Guid rather than throwing.
        /// </summary>
        internal Guid GetTypeId(string name)
        {
            try
            {
                var result = PropertyTypes.FirstOrDefault(p=>string.Compare(p.Value.Name, name, StringComparison.CurrentCulture) == 0);
                return result.Key;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (NotSupportedException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Before serializing, each type's CreatedByCategoryId is set to a category whose elements
        /// use it. The cost grows with types times categories times elements times properties. A
        /// type that no active element uses keeps its previous stamp.
        /// </summary>
        internal byte[] Save()
        {
            try
            {
                foreach (KeyValuePair<Guid, AFPropertyType> pair in PropertyTypes)
                {
                    foreach (AFCategory category in IxlaRia.IxlaRiaDoc.ListAllActiveCategories())
                    {
                        foreach (AFElement element in category.Elements.Values)
                        {
                            if (element.Properties.Any(p=>p.Value.PropertyType.Id == pair.Value.Id))
                            {
                                // The loop does not break on a match, so when several categories
                                // use a type, the last category visited wins.
                                pair.Value.CreatedByCategoryId = category.Id;
                            }
                        }
                    }
                }
                // The stamps set above travel with the serialized types. Load copies them onto
                // renamed clones, and RollBack matches categories against them.
                return IxlaRiaUtilities.ConverToByteArray(PropertyTypes);
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new AFException(e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Each incoming pair is handled in one of five ways. An entry with the same key and the
        /// same name is skipped. An entry whose key already exists under another name is also
        /// skipped, and the local type is kept. A new key whose name matches a local type of the
        /// same BaseType sets that type's MergeId to the incoming key. A new key whose name matches
        /// a local type of a different BaseType is added as a starred copy. Any other entry is
        /// added as it is.
        /// </summary>
        internal void Load(byte[] values)
        {
            try
            {
                Dictionary<Guid, AFPropertyType> loadPropertyTypes = IxlaRiaUtilities.ConvertByteArrayToType<Dictionary<Guid, AFPropertyType>>(values);
                foreach (KeyValuePair<Guid, AFPropertyType> pair in loadPropertyTypes)
                {
                    // Names are compared here with ==, which is ordinal. New and Contains compare
                    // with the current culture instead.
                    if (!PropertyTypes.Any(p=>p.Key == pair.Key && p.Value.Name == pair.Value.Name))
                    {
                        if (!PropertyTypes.ContainsKey(pair.Key))
                        {
                            if (PropertyTypes.Any(p=>p.Value.Name == pair.Value.Name))
                            {
                                AFPropertyType checkPropertyType = PropertyTypes.FirstOrDefault(p=>p.Value.Name == pair.Value.Name).Value;
                                // Example: local {G1: "Width", Number} and incoming {G2: "Width",
                                // Number} leave G1 in place with MergeId G2. If the incoming base
                                // type were Text, a new type "Width*" would be added under key G2.
                                if (checkPropertyType.BaseType == pair.Value.BaseType)
                                {
                                    checkPropertyType.MergeId = pair.Key;
                                    PropertyTypes[checkPropertyType.Id] = checkPropertyType;
                                }
                                else
                                {
                                    // The copy keeps the incoming key and CreatedByCategoryId, so
                                    // RollBack and the MergeId links still resolve against it.
                                    AFPropertyType newPropertyType = new AFPropertyType(pair.Value.Name + "*", pair.Key, pair.Value.BaseType)
                                    {
                                        CreatedByCategoryId = pair.Value.CreatedByCategoryId
                                    };
                                    PropertyTypes.Add(newPropertyType.Id, newPropertyType);
                                }
                            }
                            else
                            {
                                // The deserialized object itself is stored, so it is shared with
                                // loadPropertyTypes and no copy is made.
                                PropertyTypes.Add(pair.Key, pair.Value);    
                            }            
                        }
                    }                    
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (ArgumentOutOfRangeException e)
            {
                throw new AFException(e);
            }
            catch (NotSupportedException e)
            {
                throw new AFException(e);
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
            catch (System.IO.IOException e)
            {
                throw new AFException(e);
            }
            catch (ObjectDisposedException e)
            {
                throw new AFException(e);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new AFException(e);
            }
            catch (System.Security.SecurityException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// This lists every name, locked or not, in dictionary enumeration order.
        /// </summary>
        internal List<string> ListNames()
        {
            try
            {
                return PropertyTypes.Select(p=>p.Value.Name).ToList();
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Active means IsLocked is false. ListAllActive applies the same filter but returns the
        /// type objects instead of their names.
        /// </summary>
        internal List<string> ListActiveNames()
        {
            try
            {
                return PropertyTypes.Values.Where(p=>p.IsLocked == false).Select(p=>p.Name).ToList();
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        internal List<AFPropertyType> ListAllActive()
        {
            try
            {
                return PropertyTypes.Values.Where(p=>p.IsLocked == false).ToList();
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// A new list is returned, so adding to it or removing from it leaves the registry
        /// unchanged, but its items are the stored objects themselves.
        /// </summary>
        internal List<AFPropertyType> ListAll()
        {
            try
            {
                return PropertyTypes.Values.ToList();
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }
    }
}
