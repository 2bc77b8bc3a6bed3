using IxlaRia.API;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Colour;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Types.Categories
{
    /// <summary>
    /// Represents a category of an IxlaRia doc.
    /// </summary>
    [Serializable]
    public class AFCategory
    {
        #region Properties

        /// <summary>
        /// The name of the category.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The Id of the category.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// A secondary Id that is used to identify the category of a file when it is referenced and potentially merged into the current IxlaRiaDoc.
        /// Mainly used to identify duplicated categories during a merge/update operation.
        /// </summary>
        internal Guid MergeId { get; set; }

        /// <summary>
        /// A dictionary containing all the available elements of this category.
        /// Each element is stored with its respective id and name.
        /// </summary>
        internal Dictionary<Guid, AFElement> Elements { get; private set; }

        /// <summary>
        /// A list containing the Ids of the DataSets which were created based on the geometry of the Rhino file in which the category was originally created.
        /// Used for syncing/reloading.
        /// It does not indicate other DataSets which can feed with this category, they are stored separately. (see DataSetMapper)
        /// </summary>
        internal List<Guid> CreatedByDataSet { get; set; }

        /// <summary>
        /// Represents the associated colour of the category.
        /// </summary>
        internal AFColour Colour { get; private set; }

        /// <summary>
        /// Store a dedicated background colour for this category used for visualization.
        /// By default this is set to transparent, which tells AFDataView to use its alternate background colour pattern.
        /// </summary>
        internal AFColour DisplayBackgroundColour { get; set; }

        /// <summary>
        /// Maintains a map mapping the Ids of the associated DataSets to the number of columns each DataSet has with this category.
        /// </summary>
        internal Dictionary<Guid, int> DataSetMapper { get; private set; }

        /// <summary>
        /// Indicates whether this category has elements.
        /// </summary>
        internal bool HasElements
        {
            get
            {
                if (Elements.Count > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Locked categories cannot be changed by the user.
        /// Only settings in the code can change this values.
        /// </summary>
        [NonSerialized]
        internal bool IsLocked = false;

        /// <summary>
        ///  Indicates whether this category is only virtual, and should not appear in the list of DataStructs.
        /// </summary>
        [NonSerialized]
        internal bool IsVirtual = false;

        /// <summary>
        /// Indicates whether the category is expanded in the DataStruct dialog.
        /// </summary>
        internal bool IsExpanded { get; set; } = false;
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Parameterless constructor for deserialization purposes only.
        /// </summary>
        internal AFCategory()
        {
            // Leaves Id, Name, DataSetMapper and CreatedByDataSet unset, so deserialization must
            // fill them before ElementRemove, ElementRename or AddDataSet are called.
            this.Elements = new Dictionary<Guid, AFElement>();            
            this.Colour = new AFColour(Eto.Drawing.Colors.Transparent);
            this.DisplayBackgroundColour = new AFColour(Eto.Drawing.Colors.Transparent);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="category"></param>
        internal AFCategory(AFCategory category, bool newId = false)
        {
            try
            {
                // With newId the copy becomes a distinct category: fresh id, transparent colours,
                // and every element also gets a new id through the AFElement copy constructor.
                if (newId)
                {
                    this.Id = Guid.NewGuid();
                    this.Colour = new AFColour(Eto.Drawing.Colors.Transparent);
                    this.DisplayBackgroundColour = new AFColour(Eto.Drawing.Colors.Transparent);
                }
                else
                {
                    this.Id = category.Id;
                    this.Colour = category.Colour;
                    this.DisplayBackgroundColour = category.DisplayBackgroundColour;
                }

                this.Name = category.Name;

                // DataSetMapper and CreatedByDataSet are shared by reference, so data set changes
                // made through the copy also show in the original.
                this.DataSetMapper = category.DataSetMapper;
                this.CreatedByDataSet = category.CreatedByDataSet;

                this.IsLocked = category.IsLocked;
                this.MergeId = category.MergeId;
                this.IsVirtual = category.IsVirtual;

                this.Elements = new Dictionary<Guid, AFElement>();
                // Elements are copied one by one, so the copy's dictionary can be changed without
                // touching the original's; a duplicate new id makes Add throw, which is rethrown
                // as AFException.
                foreach (AFElement element in (category.Elements.Values.ToList<AFElement>()))
                {
                    AFElement newElement = new AFElement(element, newId);
                    this.Elements.Add(newElement.Id, newElement);
                }
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name"> The name of the category. </param>
        /// <param name="colour"> The associated display colour of the category. </param>
        internal AFCategory(string name,  AFColour colour)
        {
            this.Id = Guid.NewGuid();
            this.Name = name;           
            this.Elements = new Dictionary<Guid, AFElement>();
            this.DataSetMapper = new Dictionary<Guid, int>();
            this.Colour = colour;
            this.DisplayBackgroundColour = new AFColour(Eto.Drawing.Colors.Transparent);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name"> The name of the category. </param>
        /// <param name="id"> The id of the category. </param>        
        /// <param name="colour"> The associated display colour of the category. </param>
        internal AFCategory(string name, Guid id, AFColour colour)
        {
            this.Id = id;
            this.Name = name;
            this.Elements = new Dictionary<Guid, AFElement>();
            this.DataSetMapper = new Dictionary<Guid, int>();
            this.Colour = colour;
            this.DisplayBackgroundColour = new AFColour(Eto.Drawing.Colors.Transparent);
        }

        /// <summary>
        /// Convert API type to internal type.
        /// </summary>
        /// <param name="category"> The APICategory to convert. </param>
        internal AFCategory(APICategory category)
        {
            this.Id = category.Id;
            this.Name = category.Name;
            this.Elements = new Dictionary<Guid, AFElement>();

            // DataSetMapper starts empty, so a category converted from the API type has no
            // data set links until one is added.
            this.DataSetMapper = new Dictionary<Guid, int>();
            foreach (KeyValuePair<Guid, APIElement> pair in category.Elements)
            {
                this.Elements.Add(pair.Key, new AFElement(pair.Value));
            }

            this.IsLocked = category.IsLocked;
            this.IsVirtual = category.IsVirtual;
            this.Colour = category.Colour.ToAFColour();
            this.DisplayBackgroundColour = category.DisplayBackgroundColour.ToAFColour();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Rename the category.
        /// </summary>
        /// <param name="newName"> The new name for this category. </param>       
        internal void Rename(string newName)
        {
            this.Name = newName;
        }

        /// <summary>
        /// Change the display colour of this category.
        /// </summary>
        /// <param name="colour"> The new AFColour for this category. </param>
        internal void ChangeColour(AFColour colour)
        {
            this.Colour = colour;
        }

        #region Elements

        /// <summary>
        /// Adds an element to the current category.
        /// </summary>
        /// <param name="element"> The AFElement to be added. </param>
        internal void ElementAdd(AFElement element)
        {
            try
            {
                // Element names are kept unique per category by culture-sensitive comparison; ids
                // alone are not enough for this rule.
                if (!ContainsElement(element.Name))
                {
                    Elements.Add(element.Id, element);
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameAlreadyInCategory, element.Name, Name));
                }
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Adds a new element to the current category.
        /// </summary>
        /// <param name="name"> The name of the element. </param>
        /// <param name="colour"> The colour of the element. </param>
        /// <returns> The newly created element. </returns>
        internal AFElement ElementAdd(string name, AFColour colour)
        {
            try
            {
                if (!ContainsElement(name))
                {
                    AFElement element = new AFElement(name, colour);
                    Elements.Add(element.Id, element);
                    return element;
                }
                else
                {
                    // A duplicate here throws with code Information, but the general catch below
                    // wraps it again, unlike the overload that takes an id.
                    string message = "An element with the name '" + name + "' already exists in category '" + Name + "'.";
                    throw new AFException(AFExceptionCode.Information, message);
                }
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Adds a new element to the current category.
        /// </summary>
        /// <param name="name"> The name of the element. </param>
        /// <param name="id"> The id of the element. </param>
        /// <param name="colour"> The colour of the element. </param>
        /// <returns> The newly created element. </returns>
        internal AFElement ElementAdd(string name, Guid id, AFColour colour)
        {
            try
            {
                // Same name check as above, but this overload keeps the given id, so a duplicate
                // id still makes Add throw and is wrapped as AFException.
                if (!ContainsElement(name))
                {
                    AFElement element = new AFElement(name, id, colour);
                    Elements.Add(element.Id, element);
                    return element;
                }
                else
                {
                    string message = "An element with the name '" + name + "' already exists in category '" + Name + "'.";
                    throw new AFException(AFExceptionCode.Warning, message);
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
        /// Removes an element from the current category.
        /// If a DataSet is linked to this category, the affected cells in the IxlaRia database get set to ''.
        /// </summary>
        /// <param name="elementId"> The id of the element to be deleted. </param>
        /// <returns> A map containing the Ids of DataSets (keys) and the ids of the items affected (values). </returns>
        internal Dictionary<Guid, List<Guid>> ElementRemove(Guid elementId)
        {
            // Created before the try so the finally block can always dispose it, even when the
            // element is missing.
            DataTable dt = new DataTable();

            try
            {
                if (Elements.ContainsKey(elementId))
                {
                    AFElement element = Elements[elementId];

                    // The element is removed from memory before the store is touched; if a later
                    // SQL step fails, the element stays removed.
                    if (!Elements.Remove(elementId))
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementCouldNotBeRemovedFromCategory, element.Name, Name));
                    }

                    Dictionary<Guid, List<Guid>> dataSetItemIdMapper = new Dictionary<Guid, List<Guid>>();

                    foreach (KeyValuePair<Guid, int> pair in DataSetMapper)
                    {
                        AFDataSet dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(pair.Key);

                        // Cells referencing an element hold
                        // "<categoryId>_<elementId>_<elementName>", e.g. "c1_e7_Wall"; that exact
                        // string must match for a cell to be found.
                        string entry = Id.ToString() + "_" + elementId + "_" + element.Name;
                        string newEntry = "";

                        // Every attribute column pointing at this category is cleared.
                        List<Guid> affectedItems = new List<Guid>();
                        foreach (string column in dataSet.AttributeData.AttributeStore.Where(a => a.Value.CategoryId == this.Id).Select(a => a.Key).ToList())
                        {
                            //first select before delete
                            string sqlSelect = "SELECT [ID] FROM [" + dataSet.Name.Replace("]", "]]") + "] WHERE [" + column.Replace("]", "]]") + "]='" + entry.Replace("'", "''") + "';";
                            dt = AFDataConnection.Instance.DataTableFromQuery(sqlSelect);

                            foreach (DataRow row in dt.Rows)
                            {
                                Guid itemId = Guid.Parse(row.ItemArray.ElementAt(0).ToString());
                                if (!affectedItems.Contains(itemId))
                                    affectedItems.Add(itemId);
                            }

                            //then, update affected fields in store
                            string sqlUpdate = "UPDATE [" + dataSet.Name.Replace("]", "]]") + "] SET [" + column.Replace("]", "]]") + "]='" + newEntry + "' WHERE [" + column.Replace("]", "]]") + "]='" + entry.Replace("'", "''") + "';";
                            AFDataConnection.Instance.ExecuteSQLStatement(sqlUpdate);
                        }
                        // Add throws if the same data set id came up twice, but DataSetMapper keys
                        // are unique so each data set appears once.
                        dataSetItemIdMapper.Add(dataSet.Id, affectedItems);
                    }

                    return dataSetItemIdMapper;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithIdNotInCategory, elementId.ToString(), Name));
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
            finally
            {
                dt.Dispose();
            }          
        }
        #endregion Elements

        #region Other

        /// <summary>
        /// Renames an element.
        /// </summary>
        /// <param name="oldName"> The current name of the element. </param>
        /// <param name="newName"> The new name of the element. </param>
        /// <returns></returns>
        internal AFElement ElementRename(string oldName, string newName)
        {
            try
            {
                // Lookup here uses ordinal equality, while ContainsElement uses culture
                // comparison, so names may match in one and not the other.
                AFElement element = Elements.Values.FirstOrDefault(e => e.Name == oldName);

                if (element == null)
                {
                    string message = "An element with name '" + oldName + "' does not exist in category '" + Name + "'.";
                    throw new AFException(AFExceptionCode.Warning, message);
                }

                if (Elements.Values.Any(o => o != element && string.Compare(o.Name, newName, StringComparison.CurrentCulture) == 0))
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameAlreadyInCategory, newName, Name));
                }

                // The in-memory rename happens first; if a store update then fails, the element
                // already carries the new name.
                element.Rename(newName);

                foreach (KeyValuePair<Guid, int> pair in DataSetMapper)
                {
                    // Both old and new entries keep the same category and element ids, so only the
                    // name part of the cell text changes.
                    string entry = Id.ToString() + "_" + element.Id.ToString() + "_" + oldName;
                    string newEntry = Id.ToString() + "_" + element.Id.ToString() + "_" + newName;
                    AFDataSet dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(pair.Key);

                    foreach (string column in dataSet.AttributeData.AttributeStore.Where(a => a.Value.CategoryId == this.Id).Select(a => a.Key).ToList())
                    {
                        //update in storage
                        string sql = "UPDATE [" + dataSet.Name.Replace("]", "]]") + "] SET [" + column.Replace("]", "]]") + "]='" + newEntry.Replace("'", "''") + "' WHERE [" + column.Replace("]", "]]") + "]='" + entry.Replace("'", "''") + "';";
                        AFDataConnection.Instance.ExecuteSQLStatement(sql);
                    }
                }

                return element;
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
        /// Copies an element into another category.
        /// </summary>
        /// <param name="categoryTo"> The category to which the element should be copied. </param>
        /// <param name="elementName"> The name of the element to be copied. </param>
        /// <param name="newName"> The new name of the copied element. If null, the name will be preserved. </param>
        /// <returns></returns>
        internal AFElement ElementCopy(AFCategory categoryTo, string elementName, string newName)
        {
            try
            {
                // An empty or null newName keeps the source name.
                if (string.IsNullOrEmpty(newName))
                {
                    newName = elementName;
                }

                // The target check runs before the source lookup, so a missing source is only
                // reported when the name is free in the target.
                if (!categoryTo.ContainsElement(newName))
                {
                    AFElement element;
                    if (this.TryGetElement(elementName, out element))
                    {
                        // A copy with a new id, so the target holds an independent element; the
                        // colour is set again explicitly from the source.
                        AFElement newElement = new AFElement(element, true);
                        newElement.Rename(newName);
                        newElement.ChangeColour(element.Colour);
                        // Fails if the target already holds that name; the name was checked above.
                        categoryTo.ElementAdd(newElement);
                        return newElement;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameNotInCategory, elementName, Name));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameAlreadyInCategory, newName, categoryTo.Name));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion Other

        #region Getters

        /// <summary>
        /// Lists the names of all the available elements in this category.
        /// </summary>
        /// <returns> A list of strings representing the names of the available elements. </returns>
        internal List<string> ListElementNames()
        {
            try
            {
                return Elements.Select(e => e.Value.Name).ToList<string>();
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Lists the names of all the available elements in this category.
        /// </summary>
        /// <returns> A list of strings representing the names of the available elements. </returns>
        internal List<string> GetElementNames()
        {
            try
            {
                return Elements.Select(e => e.Value.Name).ToList<string>();
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Lists all property types being used by the elements of this category.
        /// </summary>
        /// <returns> A list of property types. </returns>
        internal List<AFPropertyType> GetUsedPropertyTypes()
        {
            // Each property type appears once in the result, whatever number of elements use it.
            return Elements.Values.SelectMany(e => e.Properties.Values.Select(p => p.PropertyType)).Distinct().ToList<AFPropertyType>();
        }

        #endregion Getters

        #region Checks

        /// <summary>
        /// Checks whether an element with a given id exists in the category.
        /// </summary>
        /// <param name="id"> The id of the element. </param>
        /// <returns> True if an element with the id is found in the category, false otherwise. </returns>
        internal bool ContainsElement(Guid id)
        {
            try
            {
                return Elements.ContainsKey(id);
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Checks whether an element with a given name exists in the category.
        /// </summary>
        /// <param name="name"> The name of the element. </param>
        /// <returns> True if an element with the name is found in the category, false otherwise. </returns>
        internal bool ContainsElement(string name)
        {
            try
            {
                // Culture-sensitive comparison, so equality follows the current culture's rules.
                return Elements.Any(e => string.Compare(e.Value.Name, name, StringComparison.CurrentCulture) == 0);
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
            catch (ArgumentException e)
            {
                throw new AFException(e);
            }
            catch (NotSupportedException e)
            {
                throw new AFException(e);
            }
        }
        #endregion Checks

        #region TryGetters

        /// <summary>
        /// Tries to get an element with a given name from the given category.
        /// </summary>
        /// <param name="name"> The name of the element. </param>
        /// <param name="element"> The output element as AFElement. </param>
        /// <returns> True if the element was found, false otherwise. </returns>
        internal bool TryGetElement(string name, out AFElement element)
        {
            try
            {
                if (ContainsElement(name))
                {
                    // Returns the first element whose name matches by culture comparison; names
                    // are kept unique by the ElementAdd checks.
                    element = Elements.FirstOrDefault(e => string.Compare(e.Value.Name, name, StringComparison.CurrentCulture) == 0).Value;
                    return true;
                }
                else
                {
                    element = null;
                    return false;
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
            catch (NotSupportedException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Tries to get an element with a given id from the given category.
        /// </summary>
        /// <param name="id"> The id of the element. </param>
        /// <param name="element"> The output element as AFElement. </param>
        /// <returns> True if the element was found, false otherwise. </returns>
        internal bool TryGetElement(Guid id, out AFElement element)
        {
            try
            {
                if (Elements.ContainsKey(id))
                {
                    element = Elements[id];
                    return true;
                }
                else
                {
                    element = null;
                    return false;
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
        }

        /// <summary>
        /// Tries to get the id of an element with a given mergeId.
        /// </summary>
        /// <param name="mergeId"> The mergeId of the element. </param>
        /// <param name="id"> The output id. </param>
        /// <returns> True if an element with the given mergeId was found, false otherwise. </returns>
        internal bool TryGetElementIdByMergeId(Guid mergeId, out Guid id)
        {
            try
            {
                // Guid.Empty is returned when nothing matches, so callers must use the return
                // value, not the id.
                if (Elements.Values.Any(c => c.MergeId == mergeId))
                {
                    id = Elements.Values.FirstOrDefault(c => c.MergeId == mergeId).Id;
                    return true;
                }
                else
                {
                    id = Guid.Empty;
                    return false;
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }

        #endregion TryGetters

        /// <summary>
        /// Adding a DataSet to the current category. One DataSet can appear multiple times.
        /// </summary>
        /// <param name="dataSet"> The DataSet to add. </param>           
        internal void AddDataSet(AFDataSet dataSet)
        {
            try
            {
                // Add on a new id stores 0, so the value is the number of extra columns, e.g.
                // three columns from one data set store 2.
                if (!DataSetMapper.ContainsKey(dataSet.Id))
                    DataSetMapper.Add(dataSet.Id, 0);
                else
                    DataSetMapper[dataSet.Id]++;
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
        /// Removing a DataSet to the current category.
        /// </summary>
        /// <param name="dataSet"> The DataSet to remove. </param>           
        internal void RemoveDataSet(AFDataSet dataSet)
        {
            try
            {
                if (DataSetMapper.ContainsKey(dataSet.Id))
                {
                    // Decrements until the count is 0, then the next removal drops the key, so
                    // adds and removes must pair up.
                    if (DataSetMapper[dataSet.Id] > 0)
                        DataSetMapper[dataSet.Id]--;
                    else
                        DataSetMapper.Remove(dataSet.Id);
                }
                else
                {
                    // Removing a data set that was never added throws instead of being ignored.
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryNameDoesNotExist, Name, dataSet.Name));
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
        /// Creates a list of DataSets built off this category.
        /// </summary>
        internal List<AFDataSet> GetDataSets()
        {
            List<AFDataSet> dataSets;

            try
            {
                // Throws if any mapped id no longer resolves to a data set in the document.
                dataSets = DataSetMapper.Select(d => IxlaRia.IxlaRiaDoc.GetDataSet(d.Key)).ToList();
            }
            catch (Exception e)
            {

                throw new AFException(e);
            }

            return dataSets;
        }

        /// <summary>
        /// Locks the category to make it uneditable by the user.
        /// </summary>
        internal void Lock()
        {
            IsLocked = true;
        }

        /// <summary>
        /// Unlocks the category to make it editable by the user.
        /// </summary>
        internal void UnLock()
        {
            IsLocked = false;
        }

        /// <summary>
        /// Create a shallow copy of this category. The copy shares references to elements
        /// with the original but can be modified independently at the class level.
        /// </summary>
        internal AFCategory ShallowCopy()
        {
            // Elements, DataSetMapper and CreatedByDataSet are shared with the original, so adding
            // or removing elements through the copy changes both.
            return (AFCategory)this.MemberwiseClone();
        }


        #endregion Methods
    }
}
