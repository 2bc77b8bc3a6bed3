/*
 * Gives an API client its own view of one property: its id, name, value and property type. Built
 * from an existing kernel property, it keeps that property and wraps its type in a new
 * APIPropertyType. Built from a name, type and value, it gets a fresh Guid and exists only in
 * memory. ChangeValue keeps the local value and any kernel property in step.
 */
using IxlaRia.API.Events;
using IxlaRia.Kernel.Types;
using IxlaRia.Kernel.Types.Categories;
using System;

namespace IxlaRia.API
{
    [Serializable]
    public class APIProperty
    {
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public APIPropertyType PropertyType { get; private set; }
        public object Value { get; private set; }
        internal Guid ClientId { get; private set; }
        internal ContextDataState DataState;
        internal AFProperty AF_Property;

        #region Constructors

        /// <summary>
        /// The property type is wrapped through the APIPropertyType constructor, which throws an
        /// APIException when the kernel property has no type. In that case construction fails and
        /// the catch only rethrows.
        /// </summary>
        internal APIProperty(Guid clientId, AFProperty property)
        {
            try
            {
                ClientId = clientId;
                Id = property.Id;
                Name = property.Name;
                PropertyType = new APIPropertyType(clientId, property.PropertyType);
                Value = property.Value;
                AF_Property = property;
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Properties built this way have no AF_Property, so ChangeValue changes only their Value.
        /// </summary>
        internal APIProperty(Guid clientId, string name, APIPropertyType type, object value)
        {
            ClientId = clientId;
            Id = Guid.NewGuid();
            Name = name;
            PropertyType = type;
            Value = value;
        }

        #endregion

        /// <summary>
        /// The new value goes to the kernel property first, when there is one. If that call throws,
        /// Value keeps its old value, so the local copy never runs ahead of the kernel.
        /// </summary>
        public void ChangeValue(object newValue)
        {
            AF_Property?.ChangeValue(newValue);
            Value = newValue;
        }
    }
}
