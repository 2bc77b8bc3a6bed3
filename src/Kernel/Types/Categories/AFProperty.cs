/*
 * Defines a property with an Id, a name, a property type, an untyped value and a colour, plus
 * mutators for its value, name, colour and lock state. Constructors build a property fresh, with a
 * caller-supplied Id, as a copy, or from an APIProperty. AFPropertyBaseTypeExtensions maps kernel
 * base types to API base types. AFPropertyExtensions.Merge reconciles an APIElement's properties
 * with an AFElement's: matched properties must agree on name, type and value, and unmatched ones
 * are added.
 */
using System;
using System.Linq;
using IxlaRia.API;
using Rhino;
using IxlaRia.Kernel.Types.Colour;

namespace IxlaRia.Kernel.Types.Categories {
    [Serializable()]
    public class AFProperty {
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public AFPropertyType PropertyType { get; private set; }
        public object Value { get; private set; }

        public AFColour Colour { get; private set; }

        internal AFColour DisplayBackgroundColour { get; private set; }

        internal Guid CreatedByElementId { get; set; }

        /// <summary>
        /// NonSerialized, so the lock is not stored, and a deserialized property comes back
        /// unlocked.
        /// </summary>
        [NonSerialized]
        internal bool IsLocked = false;

        //Default Contructor
        internal AFProperty() {
            Colour = new AFColour( Eto.Drawing.Colors.Transparent );
        }

        internal AFProperty( string name, AFPropertyType type, object value ) {
            Id = Guid.NewGuid();
            Name = name;
            PropertyType = type;
            Value = value;
            Colour = new AFColour( Eto.Drawing.Colors.Transparent );
        }

        internal AFProperty( string name, Guid id, AFPropertyType type, object value, AFColour colour = default( AFColour ) ) {
            Id = id;
            Name = name;
            PropertyType = type;
            Value = value;
            Colour = colour;
        }

        /// <summary>
        /// Unlike the Id, everything else comes from the source, and the same PropertyType and
        /// Value references are assigned, not duplicated.
        /// </summary>
        internal AFProperty( AFProperty property, bool newId = false ) {
            if ( newId ) {
                Id = Guid.NewGuid();
            }
            else {
                Id = property.Id;
            }

            Colour = property.Colour;
            CreatedByElementId = property.CreatedByElementId;
            IsLocked = property.IsLocked;
            Name = property.Name;
            PropertyType = property.PropertyType;
            Value = property.Value;
        }

        /// <summary>
        /// Colour is not assigned here, unlike the other constructors.
        /// </summary>
        internal AFProperty( APIProperty property ) {
            Id = property.Id;
            Name = property.Name;
            PropertyType = new AFPropertyType( property.PropertyType );
            Value = property.Value;
        }

        internal void ChangeValue(object newValue ) {
            Value = newValue;
        }

        internal void Rename(string newName ) {
            Name = newName;
        }

        internal void ChangeColour( AFColour colour) {
            Colour = colour;
        }

        internal void Lock() {
            IsLocked = true;
        }

        internal void UnLock() {
            IsLocked = false;
        }
    }

    internal static class AFPropertyBaseTypeExtensions {
        /// <summary>
        /// Any base type not listed below throws NotImplementedException rather than falling back
        /// to a default.
        /// </summary>
        internal static API.Types.APIPropertyBaseType ToAPIPropertyBaseType( this AFPropertyBaseType value ) {
            switch ( value ) {
                case AFPropertyBaseType.Boolean:
                    return API.Types.APIPropertyBaseType.Boolean;
                case AFPropertyBaseType.Colour:
                    return API.Types.APIPropertyBaseType.Colour;
                case AFPropertyBaseType.DateTime:
                    return API.Types.APIPropertyBaseType.DateTime;
                case AFPropertyBaseType.Double:
                    return API.Types.APIPropertyBaseType.Double;
                case AFPropertyBaseType.Integer:
                    return API.Types.APIPropertyBaseType.Integer;
                case AFPropertyBaseType.String:
                    return API.Types.APIPropertyBaseType.String;
                default:
                    throw new NotImplementedException();
            }
        }
    }

    internal class AFPropertyExtensions {
        /// <summary>
        /// Each API property is matched by Id first, then by name. The first mismatch returns
        /// false, and properties already added stay in element1. Unmatched properties go through
        /// PropertyAdd, which still refuses a name already present.
        /// </summary>
        internal static bool Merge( AFElement element1, APIElement element2 ) {
            foreach ( var property2 in element2.Properties.Values ) {
                if ( element1.Properties.Any( p => p.Key == property2.Id ) ) {
                    var property1 = element1.Properties.FirstOrDefault( p => p.Key == property2.Id ).Value;
                    if ( !Compare( property1, property2 ) ) {
                        return false;
                    }
                }
                else if ( element1.Properties.Any( c => c.Value.Name == property2.Name ) ) {
                    var property1 = element1.Properties.FirstOrDefault( p => p.Value.Name == property2.Name ).Value;
                    if ( !Compare( property1, property2 ) ) {
                        return false;
                    }
                }
                else {
                    element1.PropertyAdd( property2.Name, property2.Id, new AFPropertyType( property2.PropertyType ), property2.Value );
                }
            }
            return true;
        }

        /// <summary>
        /// The type check compares Id, name and base type.
        /// </summary>
        private static bool Compare( AFProperty property1, APIProperty property2 ) {
            if ( property1.Name != property2.Name ) {
                return false;
            }

            if ( !AFPropertyTypeExtensions.Compare( property1.PropertyType, property2.PropertyType ) ) {
                return false;
            }

            // Static object.Equals compares boxed values through their own Equals, so a boxed int
            // 5 and a boxed double 5.0 count as different values.
            if ( !Equals( property1.Value, property2.Value ) ) {
                return false;
            }

            return true;
        }
    }
}
