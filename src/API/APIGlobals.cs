/*
 * Static helpers for the API layer. Two load a category or property type from the document, wrap
 * it for a client and check it out when asked. The others add or remove elements and properties in
 * the dictionaries held by APICategory and APIElement. The remove helpers report what they could
 * not remove.
 */
using System;
using System.Collections.Generic;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.API
{
	internal class APIGlobals
	{


        #region Category
        /// <summary>
        /// Wraps the document's category for the client and, when isLocked is true, checks it out
        /// before returning it. An AFException thrown in either step comes back as an APIException.
        /// </summary>
        internal static APICategory GetCategory(System.Guid clientId, System.Guid categoryId, bool isLocked)
        {
            try
            {
                var category = new APICategory(clientId, IxlaRia.IxlaRiaDoc.GetCategory(categoryId));
                if(isLocked)
                    IxlaRiaAPI.CategoryCheckOut(category);
                
                return category;
            }
            catch (AFException ex)
            {
         
                throw new APIException(ex);
            }
            catch (APIException)
            {
                throw;
            }
            
        }

        #endregion

        #region Elements

        /// <summary>
        /// Adds or replaces by element id, so a later element with the same id overwrites an
        /// earlier one. Exceptions pass through unwrapped.
        /// </summary>
        internal static void ElementsAdd(APICategory category, List<APIElement> elements)
        {
            try
            {
                foreach (var element in elements)
                {
                    if (category.Elements.ContainsKey(element.Id))
                    {
                        category.Elements[element.Id] = element;
                    }
                    else
                    {
                        category.Elements.Add(element.Id, element);
                    }
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }        
        }

        /// <summary>
        /// Removes each element by id and returns those whose id was not in the category; an empty
        /// list means every element was removed.
        /// </summary>
        internal static List<APIElement> ElementsRemove(APICategory category, List<APIElement> elements)
        {
            try
            {
                List<APIElement> elementToRemove = new List<APIElement>();
                foreach (var element in elements)
                {
                    if(!category.Elements.Remove(element.Id))
                    {
                        elementToRemove.Add(element);
                    }   
                }
                return elementToRemove;
            }
            catch (Exception ex)
            {
                throw new APIException(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Keys each property by its AF_Property id. A duplicate key stops the loop part way,
        /// leaving the earlier properties added, and is rethrown as APIException.
        /// </summary>
        internal static void PropertiesAdd(APIElement element, List<APIProperty> properties)
        {
            try
            {
                foreach(var property in properties)
                {
                    element.Properties.Add(property.AF_Property.Id, property);
                }
            }
            catch(Exception ex)
            {
                throw new APIException(ex);
            }           
        }

        /// <summary>
        /// Removes by AF_Property id and returns the properties that were not found, as
        /// ElementsRemove does for elements.
        /// </summary>
        internal static List<APIProperty> PropertiesRemove(APIElement element, List<APIProperty> properties)
        {
            try
            {
                List<APIProperty> propertyToRemove = new List<APIProperty>();
                foreach (var property in properties)
                {
                    if (!element.Properties.Remove(property.AF_Property.Id))
                    {
                        propertyToRemove.Add(property);
                    }
                }

                return propertyToRemove;
            }
            catch (Exception ex)
            {
                throw new APIException(ex);
            }
        }

        #endregion

        #region Property Type

        /// <summary>
        /// Same pattern as GetCategory, looking the property type up by name and checking it out
        /// when isLocked is true.
        /// </summary>
        internal static APIPropertyType GetPropertyType(System.Guid clientId, string name, bool isLocked)
        {
            try
            {
                var propertyType = new APIPropertyType(clientId, IxlaRia.IxlaRiaDoc.GetPropertyType(name));
                if (isLocked)
                    IxlaRiaAPI.PropertyTypeCheckOut(propertyType);

                return propertyType;
            }
            catch (AFException ex)
            {

                throw new APIException(ex);
            }
            catch (APIException)
            {
                throw;
            }
        }
        #endregion
    }
}
