using System;
using System.Linq;

using Rhino.Commands;
using Rhino.DocObjects;

using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;

namespace IxlaRia.Kernel.Types.IxlaRiaObjects
{
    /// <summary>
    /// IxlaRia Object composes the AFRecord and Rhino.DocObjects.ModelComponent
    /// You can always access the Model Component and AFRecord from this object.
    /// </summary>
    [Serializable]
    public class AFObject : IAFObject
    {
        #region Public Variables
        /// <summary>
        /// Generated AF Object Id in IxlaRia.
        /// </summary>
        public Guid Id { get; private set; }
        #endregion

        #region Private Variables
        /// <summary>
        /// Not serialized: after deserialization the component is null until set again.
        /// </summary>
        [NonSerialized]
        private ModelComponent component;

        private IAFRecord iAFRecord;
        #endregion

        #region Relational Properties
        /// <summary>
        /// Component properties of the AF object.
        /// </summary>
        public ModelComponent Component { get => component; private set => component = value; }

        /// <summary>
        /// Record of the AF object.
        /// </summary>
        public IAFRecord AFRecord { get => iAFRecord; private set => iAFRecord = value; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new AF geometry object
        /// </summary>
        /// <param name="component"></param>
        /// <param name="record"></param>
        public AFObject(ModelComponent component, IAFRecord record)
        {
            // Identifier comes from the queue, independent of the wrapped component's own Id.
            this.Id = GuidQueue.Get();

            this.Component = component;

            this.AFRecord = record;
        }


        #endregion

        /// <summary>
        /// Update ModelComponent for existing AFGeometry
        /// </summary>
        /// <param name="oldComponent"></param>
        /// <param name="newComponent"></param>
        /// <returns></returns>
        /// <exception cref="AFException"></exception>
        public bool UpdateComponent(ModelComponent oldComponent, ModelComponent newComponent)
        {
            try
            {
                // A null old component cannot be matched, so it is reported as an argument error.
                if (oldComponent is null) { throw new ArgumentNullException(nameof(oldComponent), IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.ArgumentNullException)); }

                // Replacement happens only when the old component's Id matches the stored one; a
                // mismatch leaves the object unchanged and returns false.
                if (Component?.Id == oldComponent.Id)
                {
                    // Null new component is rejected only after the Id match, so a mismatched call
                    // with a null replacement still returns false.
                    this.Component = newComponent ?? throw new ArgumentNullException(nameof(newComponent), IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Exception.ArgumentNullException));

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (ArgumentNullException ex)
            {
                // Argument errors are rethrown wrapped in AFException, so callers see a single
                // exception type.
                throw new AFException(ex);
            }
            catch (AccessViolationException ex)
            {
                throw new AFException(ex);
            }
        }
    }
}
