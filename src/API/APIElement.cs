/*
 * Represents a category element for API clients: name, id, colour and properties keyed by Guid. It
 * is built either from an existing AFElement or as a new element with a fresh id. Argument errors
 * from either constructor are rethrown as APIException.
 */
using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Types.Categories;
using System;
using System.Collections.Generic;

namespace IxlaRia.API
{
    [Serializable]
    public class APIElement
    {
        public string Name { get; private set; }
        public System.Guid Id { get; private set; }
        public APIColour Colour { get; private set; }
        public Dictionary<Guid, APIProperty> Properties { get; private set; }
        internal System.Guid ClientId { get; private set; }
        internal AFElement Element;
        /// <summary>
        /// Neither constructor sets it, so it starts at the enum's default value.
        /// </summary>
        internal ContextDataState DataState;
        /// <summary>
        /// Copies name, id and colour from the AFElement and wraps each of its properties under the
        /// key it has in the element.
        /// </summary>
        internal APIElement(System.Guid clientId, AFElement element)
        {
            try
            {
                Name = element.Name;
                ClientId = clientId;
                Element = element;
                Id = element.Id;
                Properties = new Dictionary<Guid, APIProperty>();
                Colour = element.Colour.ToAPIColour();
                foreach (var property in element.Properties)
                {
                    Properties.Add(property.Key, new APIProperty(property.Key, property.Value));
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(ex);
            }
            catch (APIException)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds an element with no backing AFElement and a fresh id. Properties are keyed by
        /// their own Id, so two with the same Id make Add throw, which comes back as an
        /// APIException. A null list also comes back as an APIException.
        /// </summary>
        internal APIElement(System.Guid clientId, string name, List<APIProperty> properties, APIColour colour)
        {
            try
            {
                ClientId = clientId;
                Name = name;
                Id = System.Guid.NewGuid();
                Properties = new Dictionary<Guid, APIProperty>();
                Colour = colour;
                
                if(properties!=null)
                {
                    foreach (var property in properties)
                    {
                        Properties.Add(property.Id, property);
                    }
                }else
                {
                    throw new ArgumentNullException("properties", IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
                }
                
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(ex);
            }
        }
    }
}
