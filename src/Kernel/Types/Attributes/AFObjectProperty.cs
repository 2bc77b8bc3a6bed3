/*
 * Holds the geometric property an attribute measures and computes that property for a model
 * component. Update picks a helper by property: Coordinates for X, Y and Z, or the length, area or
 * volume helpers, and passes the tolerance only to the area helper. GetWriteType reads the type
 * declared on the enum value through its GeometricAttributeTypeAttributes marker. Argument and
 * reflection exceptions from either method are rethrown as AFException.
 */
using System;
using System.Reflection;
using Rhino.DocObjects;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.Kernel.Types.Attributes
{
    [Serializable()]
    public class AFObjectProperty
    {
        public AFObjectPropertyType ObjectPropertyType { get; private set; }

        public AFObjectProperty(AFObjectPropertyType type)
        {
            this.ObjectPropertyType = type;
        }

        /// <summary>
        /// Gets the enum value's name, finds the field of that name on the enum type, reads its
        /// single GeometricAttributeTypeAttributes and returns the type it declares. A value with
        /// no name, such as an undefined number, makes GetName return null and GetField throw
        /// ArgumentNullException, which becomes AFException.
        /// </summary>
        internal Type GetWriteType()
        {
            try
            {
                return ((GeometricAttributeTypeAttributes)ObjectPropertyType.GetType().GetField(Enum.GetName(ObjectPropertyType.GetType(), ObjectPropertyType))
                         .GetCustomAttribute(typeof(GeometricAttributeTypeAttributes)))
                     .Type;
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
            catch (AmbiguousMatchException e)
            {
                throw new AFException(e);
            }
            catch (System.TypeLoadException e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Returns null for None or any unlisted property, and also when the chosen helper finds
        /// nothing to measure.
        /// </summary>
        internal double? Update(ModelComponent component, double tol)
        {
            try
            {
                switch (ObjectPropertyType)
                {
                    case AFObjectPropertyType.XValue:
                    case AFObjectPropertyType.YValue:
                    case AFObjectPropertyType.ZValue:
                        return AFObjectPropertyExtensions.Coordinates.Get(component, ObjectPropertyType);

                    case AFObjectPropertyType.Length:
                        return AFObjectPropertyExtensions.Length.Get(component);

                    case AFObjectPropertyType.Area:
                        return AFObjectPropertyExtensions.Area.Get(component, tol);

                    case AFObjectPropertyType.Volume:
                        return AFObjectPropertyExtensions.Volume.Get(component);

                    default:
                        return null;
                }
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }
    }
}
