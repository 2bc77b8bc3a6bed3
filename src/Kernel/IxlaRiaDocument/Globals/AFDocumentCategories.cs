/*
 * Keeps a document's categories in memory, keyed by category Id, and finds them by Id or by name
 * ignoring case. Calling SaveToRollBack, or deleting a category, stores a snapshot in a second
 * dictionary, and Rollback later puts that snapshot back into the live set. Save writes
 * back-references onto every element and property, then serializes the live dictionary. Load reads
 * such bytes and merges each category into the live set, matching categories, then elements, then
 * properties by Id and by name. Property merging binds loaded properties to the document's active
 * property types, so those types must already be present when Load runs.
 */
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxlaRia.Kernel.IxlaRiaDocument.Globals
{
    internal class AFDocumentCategories
    {
        /// <summary>
        /// Live categories keyed by their own Id; every lookup, list, save and merge reads this
        /// dictionary.
        /// </summary>
        private Dictionary<Guid, AFCategory> Categories;
        /// <summary>
        /// Snapshots keyed by category Id, written by SaveToRollBack and Delete and used by
        /// Rollback; it holds at most one snapshot per Id, the latest one written.
        /// </summary>
        private Dictionary<Guid, AFCategory> RollBackCategories;
        #region Constructors
        /// <summary>
        /// Both dictionaries start empty; Load merges into whatever is already here instead of
        /// replacing it.
        /// </summary>
        public AFDocumentCategories()
        {
            Categories = new Dictionary<Guid, AFCategory>();
            RollBackCategories = new Dictionary<Guid, AFCategory>();
        }
        #endregion
        #region Functions

        #region Functions for getting Data
        /// <summary>
        /// Creates a category only when no live category has the same name, ignoring case under the
        /// current culture. With "Pumps" present, New("pumps", c) throws an Information-coded
        /// AFException. An AFException passes through unchanged, and any other exception is wrapped
        /// in one.
        /// </summary>
        internal AFCategory New(string name, AFColour colour)
        {
            try
            {
                if (!Contains(name))
                {
                    var properties = new AFCategory(name, colour);
                    Categories.Add(properties.Id, properties);
                    return properties;
                }
                else
                    throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Information.CategoryNameAlreadyExists, name));
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Follows the same name rule as the other overload, but the caller supplies the Id and a
        /// name clash is reported with a Failed code. Add throws ArgumentException if the Id is
        /// already a key, and that is wrapped in AFException.
        /// </summary>
        internal AFCategory New(string name, Guid id, AFColour colour)
        {
            try
            {
                if (!Contains(name))
                {
                    var category = new AFCategory(name, id, colour);
                    Categories.Add(category.Id, category);
                    return category;
                }
                else
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryNameAlreadyExist, name));
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// When a snapshot exists, the document first rolls back the category's property type. The
        /// snapshot then replaces or re-adds the live entry and is removed, so a second call for
        /// the same Id just returns the live category. With no snapshot, an existing live category
        /// is returned unchanged, and an Id found in neither dictionary throws.
        /// </summary>
        internal AFCategory Rollback(Guid categoryId)
        {
            try
            {
                if (RollBackCategories.ContainsKey(categoryId))
                {
                    AFCategory category = RollBackCategories[categoryId];
                    IxlaRia.IxlaRiaDoc.RollBackPropertyType(category);
                    Categories[category.Id] = category;
                    RollBackCategories.Remove(category.Id);
                    return category;
                }
                else if (Categories.ContainsKey(categoryId))
                {
                    return Categories[categoryId];
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryIdDoesNotExist, categoryId.ToString()));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AFException(ex);
            }
        }
        #endregion

        #region Functions to update
        /// <summary>
        /// Overwrites any earlier snapshot for this Id with a new AFCategory built from the
        /// category with false as the second argument. Rollback therefore returns to the state at
        /// the latest call.
        /// </summary>
        internal void SaveToRollBack(AFCategory category)
        {
            RollBackCategories[category.Id] = new AFCategory(category, false);
        }
        #endregion

        #region Functions for list categories
        /// <summary>
        /// Returns the names of unlocked categories in the dictionary's enumeration order, building
        /// a new list on each call.
        /// </summary>
        internal List<string> ListActiveNames()
        {
            try
            {
                return Categories.Values.Where(c => !c.IsLocked).Select(n => n.Name).ToList();
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// The returned list is new, so adding or removing items in it leaves the dictionary
        /// unchanged; the categories inside it are the live objects.
        /// </summary>
        internal List<AFCategory> ListAll()
        {
            try
            {
                return Categories.Values.ToList();
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Uses the same unlocked filter as ListActiveNames but returns the category objects
        /// themselves.
        /// </summary>
        internal List<AFCategory> ListAllActive()
        {
            try
            {
                var categories = (from c in Categories.Values
                                  where c.IsLocked == false
                                  select c).ToList();
                return categories;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        #endregion

        #region Functions to Get Category
        /// <summary>
        /// Checks the key first so that a missing Id produces a translated CategoryIdDoesNotExist
        /// message instead of a bare KeyNotFoundException.
        /// </summary>
        internal AFCategory Get(Guid id)
        {
            try
            {
                if (Categories.ContainsKey(id))
                {
                    return Categories[id];
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryIdDoesNotExist, id.ToString()));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Contains runs the same case-insensitive comparison first, so FirstOrDefault always finds
        /// a match and never yields null here. If two names differ only in case, the first one in
        /// enumeration order is returned.
        /// </summary>
        internal AFCategory Get(string name)
        {
            try
            {
                AFCategory Category;
                if (Contains(name))
                {
                    Category = Categories.Values.FirstOrDefault(c => c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryNameDoesNotExist, name));
                }
                return Category;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AFException(ex);
            }
        }
        #endregion

        #region Manage Dataset keys for a category
        /// <summary>
        /// There is no existence check here. An unknown categoryId makes the indexer throw
        /// KeyNotFoundException, which is wrapped in AFException, while an AFException from
        /// AddDataSet passes through.
        /// </summary>
        internal void AddDataSetKey(Guid categoryId, Types.DataSets.AFDataSet dataSet)
        {
            try
            {
                Categories[categoryId].AddDataSet(dataSet);
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AFException(ex);
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// Mirrors AddDataSetKey, and an unknown Id is reported the same way.
        /// </summary>
        internal void RemoveDataSetKey(Guid categoryId, Types.DataSets.AFDataSet dataSet)
        {
            try
            {
                Categories[categoryId].RemoveDataSet(dataSet);
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AFException(ex);
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion

        #region Functions for get details
        /// <summary>
        /// Finds the category by name the same way as Get(string) and returns its ListElementNames
        /// result. An unknown name throws CategoryNameDoesNotExist.
        /// </summary>
        internal List<string> GetElementNames(string name)
        {
            try
            {
                List<string> par;
                if (Contains(name))
                {
                    par = Categories.Values.FirstOrDefault(p => p.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)).ListElementNames();
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryNameDoesNotExist, name));
                }
                return par;
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }
        #endregion

        #region Load Save
        /// <summary>
        /// Before serializing, writes the owning category key into every element and the owning
        /// element key into every property. This changes the live objects, and it means the bytes
        /// carry the back-references that the merge code copies into rebuilt elements and
        /// properties on Load.
        /// </summary>
        internal byte[] Save()
        {
            try
            {
                foreach (var category in Categories)
                {
                    foreach (var element in category.Value.Elements)
                    {
                        element.Value.CreatedByCategoryId = category.Key;
                        foreach (var property in element.Value.Properties)
                        {
                            property.Value.CreatedByElementId = element.Key;
                        }
                    }
                }
                // Only the live dictionary is serialized; rollback snapshots are not included.
                return IxlaRiaUtilities.ConverToByteArray(Categories);
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// Each loaded category is handled by the first case that matches: same Id and same name,
        /// same Id with another name, same name under another Id, or new. Name tests here use
        /// ordinal ==, unlike Contains. Categories added earlier in the loop are visible to the
        /// tests for later ones. If an exception is thrown midway, the categories already merged
        /// stay merged.
        /// </summary>
        internal void Load(byte[] values)
        {
            try
            {

                Dictionary<Guid, AFCategory> data = IxlaRiaUtilities.ConvertByteArrayToType<Dictionary<Guid, AFCategory>>(values);
                foreach (var pair in data)
                {
                    if (Categories.Any(c => c.Key == pair.Key && c.Value.Name == pair.Value.Name))
                    {
                        // merge without id changing
                        Categories[pair.Key] = MergeElements(pair.Value, Categories[pair.Key]);
                    }
                    else if (Categories.ContainsKey(pair.Key))
                    {
                        //same id but different name, add category with property id changes only
                        AFCategory category = new AFCategory(pair.Value.Name, pair.Value.Colour) { MergeId = pair.Key };
                        // The list may be null here, so it is created before any ids are added to
                        // it.
                        if (category.CreatedByDataSet == null)
                        {
                            category.CreatedByDataSet = new List<Guid>();
                        }

                        // Records each loaded dataset id in CreatedByDataSet, skipping ids that
                        // are already listed.
                        foreach (Guid dataSetId in pair.Value.DataSetMapper.Keys)
                        {
                            if (!category.CreatedByDataSet.Contains(dataSetId))
                            {
                                category.CreatedByDataSet.Add(dataSetId);
                            }
                        }
                        category = MergeElements(pair.Value, category);
                        // Adds the category under the Id its constructor assigned. MergeId keeps
                        // the loaded key, so TryGetCategoryIdByMergeId can map the loaded Id to
                        // this category.
                        Categories.Add(category.Id, category);
                    }
                    else if (Categories.Any(c => c.Value.Name == pair.Value.Name))
                    {
                        // The existing category keeps its own Id, and the loaded Id is stored as
                        // its MergeId so that later lookups by the loaded Id can be mapped to it.
                        AFCategory category = Get(pair.Value.Name);
                        category.MergeId = pair.Value.Id;
                        Categories[category.Id] = MergeElements(pair.Value, category);
                    }
                    else
                    {
                        // A new category is built under the loaded Id. MergeElements then rebuilds
                        // each loaded element into it, so every property is rebound to a local
                        // property type.
                        AFCategory category = new AFCategory(pair.Value.Name, pair.Value.Id, pair.Value.Colour) { CreatedByDataSet = pair.Value.CreatedByDataSet };
                        // CreatedByDataSet was taken from the loaded category and may be null.
                        if (category.CreatedByDataSet == null)
                        {
                            category.CreatedByDataSet = new List<Guid>();
                        }

                        // Unlike the same-Id case, the DataSetMapper entries are copied here as
                        // well, one for each loaded dataset id.
                        foreach (Guid dataSetId in pair.Value.DataSetMapper.Keys)
                        {
                            if (!category.CreatedByDataSet.Contains(dataSetId))
                                category.CreatedByDataSet.Add(dataSetId);
                            category.DataSetMapper.Add(dataSetId, pair.Value.DataSetMapper[dataSetId]);
                        }
                        category = MergeElements(pair.Value, category);
                        Categories.Add(category.Id, category);
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (System.NotSupportedException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (System.IO.IOException ex)
            {
                throw new AFException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Merges the elements of categoryFrom into categoryTo and returns categoryTo, using the
        /// first case that matches for each element. Same Id and name merges properties into the
        /// existing element. Same Id with another name adds a new element named with a trailing "*"
        /// and MergeId set to the loaded Id. Same name under another Id merges into that element
        /// and sets its MergeId. Otherwise a new element keeps the loaded Id. For example, target
        /// element A "Pump" and loaded element A "Valve" give a new element "Valve*" whose MergeId
        /// is A.
        /// </summary>
        private AFCategory MergeElements(AFCategory categoryFrom, AFCategory categoryTo)
        {
            foreach (var element in categoryFrom.Elements.Values.ToList())
            {
                if (categoryTo.Elements.Any(e => e.Key == element.Id && e.Value.Name == element.Name))
                {
                    KeyValuePair<Guid, AFElement> pair = categoryTo.Elements.FirstOrDefault(e => e.Key == element.Id && e.Value.Name == element.Name);
                    categoryTo.Elements[pair.Value.Id] = MergeProperties(element, pair.Value);
                }
                else if (categoryTo.Elements.ContainsKey(element.Id))
                {
                    // Built without the loaded Id, because the target already uses that Id. It
                    // starts with no properties, so every loaded property goes through the
                    // rebinding cases of MergeProperties.
                    AFElement e = new AFElement((element.Name + "*"), element.Colour) { MergeId = element.Id };
                    e = MergeProperties(element, e);

                    e.CreatedByCategoryId = element.CreatedByCategoryId;

                    categoryTo.ElementAdd(e);
                }
                else if (categoryTo.Elements.Any(e => e.Value.Name == element.Name))
                {
                    AFElement match = categoryTo.Elements.FirstOrDefault(e => e.Value.Name == element.Name).Value;
                    match.MergeId = element.Id;
                    categoryTo.Elements[match.Id] = MergeProperties(element, match);
                }
                else
                {
                    AFElement e = new AFElement(element.Name, element.Id, element.Colour);
                    e = MergeProperties(element, e);
                    e.CreatedByCategoryId = element.CreatedByCategoryId;
                    categoryTo.ElementAdd(e);
                }
            }
            return categoryTo;
        }
        /// <summary>
        /// Merges the properties of elementFrom into elementTo and returns elementTo, reading the
        /// active property types once per call. A property matching by Id and name with the same
        /// type and an equal Value is skipped, and a differing Value adds a copy named with a
        /// trailing "*". A matching Id with another name adds a new property under its own name. A
        /// matching name adds a "*" copy under the loaded Id. Any other property is rebound to a
        /// local property type found by Id or by MergeId, and if neither exists an AFException is
        /// thrown.
        /// </summary>
        private AFElement MergeProperties(AFElement elementFrom, AFElement elementTo)
        {
            List<AFPropertyType> activePropertyTypes = IxlaRia.IxlaRiaDoc.ListAllActivePropertyTypes();
            foreach (var property in elementFrom.Properties.Values.ToList())
            {
                if (elementTo.Properties.Any(e => e.Key == property.Id && e.Value.Name == property.Name))
                {
                    KeyValuePair<Guid, AFProperty> pair = elementTo.Properties.FirstOrDefault(e => e.Key == property.Id && e.Value.Name == property.Name);
                    // Uses the == and != operators of the property type and value types; a
                    // different property type drops the loaded property without an error.
                    if (pair.Value.PropertyType == property.PropertyType)
                    {
                        if (pair.Value.Value != property.Value)
                        {
                            AFProperty p = new AFProperty(property.Name + "*", property.PropertyType, property.Value) { CreatedByElementId = property.CreatedByElementId };
                            elementTo.PropertyAdd(p);
                        }
                        else
                        {
                            //properties are the same.
                            continue;
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
                else if (elementTo.Properties.ContainsKey(property.Id))
                {
                    // Built without the loaded Id, which the target already uses for a property
                    // with another name.
                    AFProperty p = new AFProperty(property.Name, property.PropertyType, property.Value) { CreatedByElementId = property.CreatedByElementId };
                    elementTo.PropertyAdd(p);
                }
                else if (elementTo.Properties.Any(e => e.Value.Name == property.Name))
                {
                    AFProperty p = new AFProperty(property.Name + "*", property.Id, property.PropertyType, property.Value) { CreatedByElementId = property.CreatedByElementId };
                    elementTo.PropertyAdd(p);
                }
                else if (activePropertyTypes.Any(p => p.Id == property.PropertyType.Id))
                {
                    // Uses the local property type object instead of the loaded one, so the merged
                    // property refers to the document's own type.
                    AFPropertyType localPropertyType = activePropertyTypes.FirstOrDefault(p => p.Id == property.PropertyType.Id);

                    AFProperty newProperty = new AFProperty(property.Name, property.Id, localPropertyType, property.Value) { CreatedByElementId = property.CreatedByElementId };
                    elementTo.PropertyAdd(newProperty);
                }
                else if (activePropertyTypes.Any(p => p.MergeId == property.PropertyType.Id))
                {
                    // Falls back to a local type whose MergeId equals the loaded type Id.
                    AFPropertyType localPropertyType = activePropertyTypes.FirstOrDefault(p => p.MergeId == property.PropertyType.Id);

                    AFProperty newProperty = new AFProperty(property.Name, property.Id, localPropertyType, property.Value) { CreatedByElementId = property.CreatedByElementId };
                    elementTo.PropertyAdd(newProperty);
                }
                else
                {
                    // This propagates out of Load without being wrapped, because Load does not
                    // catch AFException.
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.PropertyTypeIdDoesNotExist, property.PropertyType.Id.ToString()));
                }
            }
            return elementTo;
        }

        /// <summary>
        /// Returns the first category, in enumeration order, whose MergeId equals mergeId. When
        /// nothing matches, id is Guid.Empty and the result is false.
        /// </summary>
        internal bool TryGetCategoryIdByMergeId(Guid mergeId, out Guid id)
        {
            try
            {
                if (Categories.Values.Any(c => c.MergeId == mergeId))
                {
                    id = Categories.Values.FirstOrDefault(c => c.MergeId == mergeId).Id;
                    return true;
                }
                else
                {
                    id = Guid.Empty;
                    return false;
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        #endregion

        #region Functions to Update Category - General
        /// <summary>
        /// Refuses to delete a category that has any DataSetMapper entries. On removal a snapshot
        /// goes into the rollback dictionary, replacing any earlier one, so Rollback can restore
        /// the category. The method returns true or throws, and never returns false.
        /// </summary>
        internal bool Delete(Guid id)
        {
            try
            {
                if (Categories.ContainsKey(id))
                {
                    AFCategory cat = Categories[id];
                    if (cat.DataSetMapper.Count == 0)
                    {
                        if (Categories.Remove(id))
                        {
                            RollBackCategories[id] = new AFCategory(cat,false);
                        }
                        else
                        {
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryCouldNotGetDeleted, cat.Name));
                        }
                        return true;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryInUseAndCanNotBeDeleted, Categories[id].Name));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.CategoryIdDoesNotExist, id.ToString()));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }

        }
        #endregion
        #region Functions for check
        internal bool Contains(Guid id)
        {
            try
            {
                return Categories.ContainsKey(id);
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Compares names ignoring case under the current culture; New and Get(string) rely on this
        /// for their name checks.
        /// </summary>
        internal bool Contains(string name)
        {
            try
            {
                return Categories.Values.Any(p => p.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (NotSupportedException ex)
            {
                throw new AFException(ex);
            }
        }
        /// <summary>
        /// Scans every property of every element of every live category; categories held only as
        /// rollback snapshots are not checked.
        /// </summary>
        internal bool IsPropertyTypeInUse(Guid id)
        {
            try
            {
                return Categories.Values.Any(c => c.Elements.Any(e => e.Value.Properties.Any(p => p.Value.PropertyType.Id == id)));
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }
        #endregion
        #endregion
    }
}
