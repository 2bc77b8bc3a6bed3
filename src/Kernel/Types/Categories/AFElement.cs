/*
 * Holds a named element with an Id, a colour and a dictionary of properties keyed by property Id,
 * and offers add, rename, remove and lookup operations that keep property names unique within one
 * element. Constructors build an element fresh, as a deep copy of another element, or from an
 * APIElement. Collection and LINQ failures are wrapped in AFException, while AFExceptions raised
 * inside are rethrown unchanged. AFElementExtensions.Merge folds an APICategory's elements into an
 * AFCategory: it matches each element by Id and then by name, hands property reconciliation to
 * AFPropertyExtensions.Merge, and adds unmatched elements together with their properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.API;
using Eto.Drawing;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Types.Categories
{
    /// <summary>
    /// A mapped element interacts with a category to store and serialize information held
    /// within Rhino3dm file to show in the UI.
    /// </summary>
    [Serializable()]
    public class AFElement {
        /// <summary>
        /// The element's name.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// The element's ID.
        /// </summary>
        internal Guid Id { get; private set; }
        /// <summary>
        /// Carried over by the copy constructor; none of the other constructors set it.
        /// </summary>
        internal Guid MergeId { get; set; }
        /// <summary>
        /// Dictionary to store element's properties.
        /// Key = Property Id, Value = AFProperty.
        /// </summary>
        public Dictionary<Guid, AFProperty> Properties { get; private set; }

        public AFColour Colour { get; private set; }

        internal AFColour DisplayBackgroundColour { get; private set; }

        internal Guid CreatedByCategoryId { get; set; }

        /// <summary>
        /// Boolean for locking an element so that a user cannot edit, rename or delete it.
        /// </summary>
        [NonSerialized]
        internal bool IsLocked = false;

        //default constructor
        internal AFElement() {
            Properties = new Dictionary<Guid, AFProperty>();
            Colour = new AFColour( Colors.Transparent );
        }

        /// <summary>
        /// Constructor to create copy of an element.
        /// </summary>
        internal AFElement( AFElement element, bool newId = false ) {
            try {
                if ( newId ) {
                    Id = Guid.NewGuid();
                    Colour = new AFColour( Colors.Transparent );
                }
                else {
                    Id = element.Id;
                    Colour = element.Colour;
                }

                Name = element.Name;
                CreatedByCategoryId = element.CreatedByCategoryId;
                IsLocked = element.IsLocked;
                MergeId = element.MergeId;

                Properties = new Dictionary<Guid, AFProperty>();
                // ToList takes a snapshot of the source's values before any property is copied.
                foreach ( var p in element.Properties.Values.ToList() ) {
                    var prop = new AFProperty( p, true );
                    Properties.Add( prop.Id, prop );
                }
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
            catch ( ArgumentException e ) {
                throw new AFException( e );
            }

        }

        /// <summary>
        /// Constructor for a new element.
        /// </summary>
        internal AFElement( string name, AFColour colour ) {
            Name = name;
            Id = Guid.NewGuid();
            Properties = new Dictionary<Guid, AFProperty>();
            Colour = colour;
        }

        /// <summary>
        /// Constructor for a new element with a given Id.
        /// </summary>
        internal AFElement( string name, Guid id, AFColour colour ) {
            Name = name;
            Id = id;
            Properties = new Dictionary<Guid, AFProperty>();
            Colour = colour;
        }

        /// <summary>
        /// Property Ids from the API element are kept as dictionary keys, so later Merge calls can
        /// match properties by Id. CreatedByCategoryId is left unset.
        /// </summary>
        internal AFElement( APIElement element ) {
            Name = element.Name;
            Id = element.Id;
            Properties = new Dictionary<Guid, AFProperty>();
            foreach ( var p in element.Properties.Values ) {
                Properties.Add( p.Id, new AFProperty( p ) );
            }

            Colour = element.Colour.ToAFColour();
        }

        /// <summary>
        /// Changes the name of the element.
        /// </summary>
        /// <param name="newName"> The new name for the element.</param>
        internal void Rename( string newName ) {
            Name = newName;
        }

        /// <summary>
        /// Changes the colour of the element.
        /// </summary>
        /// <param name="colour"> The new colour.</param>
        internal void ChangeColour( AFColour colour ) {
            Colour = colour;
        }

        /// <summary>
        /// Adds a new Property to the element's dictionary.
        /// </summary>
        internal void PropertyAdd( string name, AFPropertyType type, object value ) {
            try {
                if ( !ContainsProperty( name ) ) {
                    var property = new AFProperty( name, type, value );
                    Properties.Add( property.Id, property );
                }
                else {
                    string message = "A property with the name '" + name + "' already exists in element '" + Name + "'.";
                    throw new AFException( AFExceptionCode.Information, message );
                }
            }
            catch ( AFException ) {
                throw;
            }
            catch ( Exception e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Adds a new Property to the element's dictionary.
        /// </summary>
        internal AFProperty PropertyAdd( string name, Guid id, AFPropertyType type, object value ) {
            try {
                if ( !ContainsProperty( name ) ) {
                    var property = new AFProperty( name, id, type, value );
                    Properties.Add( property.Id, property );
                    return property;
                }
                else {
                    string message = "A property with the name '" + name + "' already exists in element '" + Name + "'.";
                    throw new AFException( AFExceptionCode.Information, message );
                }
            }
            catch ( AFException ) {
                throw;
            }
            catch ( Exception e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Adds a new Property to the element's dictionary using an AFProperty.
        /// </summary>
        internal void PropertyAdd( AFProperty property ) {
            try {
                if ( !ContainsProperty( property.Name ) ) {
                    Properties.Add( property.Id, property );
                }
                else {
                    string message = "A property with the name '" + property.Name + "' already exists in element '" + Name + "'.";
                    throw new AFException( AFExceptionCode.Information, message );
                }
            }
            catch ( AFException ) {
                throw;
            }
            catch ( Exception e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Rename a property.
        /// </summary>
        internal void PropertyRename( string oldName, string newName ) {
            try {
                // Finds the first property whose name matches under current-culture comparison.
                // Nothing here checks whether newName is already used by another property.
                AFProperty prop = Properties.FirstOrDefault( p => string.Compare( p.Value.Name, oldName, StringComparison.CurrentCulture ) == 0 ).Value;
                prop.Rename( newName );
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
            catch ( ArgumentException e ) {
                throw new AFException( e );
            }
            catch ( NotSupportedException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Removes a property using its Id.
        /// </summary>
        internal void ProperyRemove( Guid propertyId ) {
            try {
                Properties.Remove( propertyId );
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Removes a property using its name.
        /// </summary>
        internal void ProperyRemove( string name ) {
            try {
                // Looks up the key of the first property whose name matches under current-culture
                // comparison, then removes that key.
                Properties.Remove( Properties.FirstOrDefault( p => string.Compare( p.Value.Name, name, StringComparison.CurrentCulture ) == 0 ).Key );
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
            catch ( ArgumentException e ) {
                throw new AFException( e );
            }
            catch ( NotSupportedException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Returns true if the element contains the specified property.
        /// </summary>
        internal bool ContainsProperty( string name ) {
            try {
                if ( string.IsNullOrEmpty( name ) ) {
                    throw new AFException( AFExceptionCode.Warning, IxlaRia.GetTranslationString( AF_Lang_Exception.PropertyNameIsEmptyOrNull ) );
                }
                return Properties.Values.Any( e => string.Compare( e.Name, name, StringComparison.CurrentCulture ) == 0 );
            }
            catch ( AFException ) {
                throw;
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
            catch ( ArgumentException e ) {
                throw new AFException( e );
            }
            catch ( NotSupportedException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Returns a property using its name.
        /// </summary>
        internal AFProperty GetProperty( string name ) {
            try {
                // When nothing matches, FirstOrDefault yields a default pair whose Value is null,
                // so the caller receives null rather than an exception.
                KeyValuePair<Guid, AFProperty> property = Properties.FirstOrDefault( e => String.Compare( e.Value.Name, name ) == 0 );
                return property.Value;
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
            catch ( ArgumentException e ) {
                throw new AFException( e );
            }
            catch ( NotSupportedException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// The key is checked before indexing, so a missing Id yields false and a null property
        /// instead of a KeyNotFoundException.
        /// </summary>
        internal bool TryGetProperty( Guid id, out AFProperty property ) {
            try {
                if ( Properties.ContainsKey( id ) ) {
                    property = Properties[id];
                    return true;
                }
                else {
                    property = null;
                    return false;
                }

            }
            catch (ArgumentNullException) {
                throw;
            }
        }

        /// <summary>
        /// Matching uses ordinal == rather than the current-culture comparison in ContainsProperty,
        /// so the two can disagree on strings that are equal only under culture rules.
        /// </summary>
        internal bool TryGetProperty( string name, out AFProperty property ) {
            try {
                if ( Properties.Any( p => p.Value.Name == name ) ) {
                    property = Properties.FirstOrDefault( p => p.Value.Name == name ).Value;
                    return true;
                }
                else {
                    property = null;
                    return false;
                }
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Returns a list of all property names contained in the element as a List<string>.
        /// </summary>
        internal List<string> ListPropertyNames() {
            // Names come back in the dictionary's enumeration order.
            try {
                return Properties.Select( p => p.Value.Name ).ToList();
            }
            catch ( ArgumentNullException e ) {
                throw new AFException( e );
            }
        }

        /// <summary>
        /// Locks an element to stop them from being edited.
        /// </summary>
        internal void Lock() {
            IsLocked = true;
        }

        /// <summary>
        /// Unlocks an element so it can be edited.
        /// </summary>
        internal void UnLock( ) {
            IsLocked = false;
        }
    }

    /// <summary>
    /// Merge helpers that reconcile API-side element data with kernel elements.
    /// </summary>
    internal class AFElementExtensions {
        /// <summary>
        /// Element equality here rests on names alone; colour, Id and properties are not compared.
        /// </summary>
        private static bool Compare( AFElement element1, APIElement element2 ) {
            if ( element1.Name != element2.Name ) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false at the first element that fails its checks. Elements processed before that
        /// point stay merged or added, so a false result can leave category1 partly updated. In the
        /// name-match branch the names are equal by construction, so only the property merge can
        /// fail there.
        /// </summary>
        internal static bool Merge( AFCategory category1, APICategory category2 ) {
            foreach ( var element2 in category2.Elements.Values ) {
                if ( category1.Elements.Any( c => c.Key == element2.Id ) ) {
                    var element1 = category1.Elements.FirstOrDefault( c => c.Key == element2.Id ).Value;
                    if ( !Compare( element1, element2 ) ) {
                        return false;
                    }

                    if ( !AFPropertyExtensions.Merge( element1, element2 ) ) {
                        return false;
                    }
                }
                else if ( category1.Elements.Any( c => c.Value.Name == element2.Name ) ) {
                    var element1 = category1.Elements.FirstOrDefault( c => c.Value.Name == element2.Name ).Value;
                    if ( !Compare( element1, element2 ) ) {
                        return false;
                    }

                    if ( !AFPropertyExtensions.Merge( element1, element2 ) ) {
                        return false;
                    }
                }
                else {
                    // An unmatched element is added with its API Id and colour, and each of its
                    // properties is added with its original Id.
                    var element = category1.ElementAdd( element2.Name, element2.Id, element2.Colour.ToAFColour() );
                    foreach ( var prop in element2.Properties.Values ) {
                        element.PropertyAdd( prop.Name, prop.Id, new AFPropertyType( prop.PropertyType ), prop.Value );
                    }
                }
            }
            return true;
        }
    }
}
