/*
 * Converts a kernel transaction event into the public event arguments that API subscribers
 * receive. The internal constructor copies the data set name and translates the kernel's
 * AFDataEventType into an APIEventType through one switch, so subscribers see a smaller, coarser
 * set of kinds. Several kernel kinds share one public kind, and a kernel kind without a case
 * arrives as None. A null source is raised as an ArgumentNullException inside the constructor,
 * caught at once and rethrown as APIException, so the constructor reports null input through the
 * API's own exception type.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Lang.Enum;
using System;

namespace IxlaRia.API.Events
{
    /// <summary>
    /// Read-only for subscribers: both properties have private setters and the constructor is
    /// internal, so only code in this assembly can build one, and the values fixed there are what
    /// every handler sees.
    /// </summary>
    public class APIEventArgs : EventArgs
    {
        /// <summary>
        /// Copied straight from the kernel event's DataSetName, so it is null whenever that name is
        /// null.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Coarser than the kernel kind; DataSetRename, DataSetChangeColor and
        /// TransactionDataSetAddTo, for instance, all read DataSetUpdate here.
        /// </summary>
        public APIEventType EventType { get; private set; }

        /// <exception cref="APIException"></exception>
        internal APIEventArgs(AFTransactionEventArgs e)
        {
            // The try is there only to wrap the ArgumentNullException thrown below; any other
            // exception passes through unchanged.
            try
            {
                // The null check must come first because both reads below dereference e.
                if (e != null)
                {
                    Name = e.DataSetName;
                    // Example: an event with EventType DataSetRename and DataSetName Walls yields
                    // Name Walls and EventType DataSetUpdate.
                    switch (e.EventType)
                    {
                        // The kernel's AttributeUpdateValue becomes the shorter public
                        // AttributeUpdate.
                        case AFDataEventType.AttributeUpdateValue:
                            EventType = APIEventType.AttributeUpdate;
                            break;
                        // Categorizing an attribute is reported as a data set update, not as an
                        // attribute kind.
                        case AFDataEventType.AttributeCategorize:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.CategoryChangeColour:
                            EventType = APIEventType.CategoryChangeColour;
                            break;
                        case AFDataEventType.CategoryDelete:
                            EventType = APIEventType.CategoryDelete;
                            break;
                        case AFDataEventType.CategoryNew:
                            EventType = APIEventType.CategoryNew;
                            break;
                        // Renames fold into the matching public update kind; PropertyTypeRename is
                        // folded the same way further down.
                        case AFDataEventType.CategoryRename:
                            EventType = APIEventType.CategoryUpdate;
                            break;
                        case AFDataEventType.DataSetClose:
                            EventType = APIEventType.DataSetClose;
                            break;
                        case AFDataEventType.DataSetOpen:
                            EventType = APIEventType.DataSetOpen;
                            break;
                        case AFDataEventType.DataSetDelete:
                            EventType = APIEventType.DataSetDelete;
                            break;
                        case AFDataEventType.DataSetNew:
                            EventType = APIEventType.DataSetNew;
                            break;
                        // Rename, colour change and plain update of a data set all become
                        // DataSetUpdate, so EventType alone cannot tell them apart.
                        case AFDataEventType.DataSetRename:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.DataSetChangeColor:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.DataSetUpdate:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.DataSetPopulateUserStrings:
                            EventType = APIEventType.DataSetPopulateUserStrings;
                            break;
                        case AFDataEventType.DataSetSetTracking:
                            EventType = APIEventType.DataSetSetTracking;
                            break;
                        // Adding, copying or removing through a data set transaction is also
                        // reported as DataSetUpdate, with Name giving the data set.
                        case AFDataEventType.TransactionDataSetAddTo:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.TransactionDataSetCopyTo:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.TransactionDataSetRemoveFrom:
                            EventType = APIEventType.DataSetUpdate;
                            break;
                        case AFDataEventType.PropertyTypeDelete:
                            EventType = APIEventType.PropertyTypeDelete;
                            break;
                        case AFDataEventType.PropertyTypeNew:
                            EventType = APIEventType.PropertyTypeNew;
                            break;
                        case AFDataEventType.PropertyTypeRename:
                            EventType = APIEventType.PropertyTypeUpdate;
                            break;
                        case AFDataEventType.PropertyTypeUpdate:
                            EventType = APIEventType.PropertyTypeUpdate;
                            break;
                        case AFDataEventType.PropertyAdd:
                            EventType = APIEventType.PropertyAdd;
                            break;
                        case AFDataEventType.PropertyRemove:
                            EventType = APIEventType.PropertyUpdateValue;
                            break;
                        case AFDataEventType.PropertyRename:
                            EventType = APIEventType.PropertyRename;
                            break;
                        case AFDataEventType.PropertyUpdateValue:
                            EventType = APIEventType.PropertyUpdateValue;
                            break;
                        case AFDataEventType.ElementAdd:
                            EventType = APIEventType.ElementAdd;
                            break;
                        case AFDataEventType.ElementChangeColour:
                            EventType = APIEventType.ElementChangeColour;
                            break;
                        case AFDataEventType.ElementCopy:
                            EventType = APIEventType.ElementCopy;
                            break;
                        case AFDataEventType.ElementRemove:
                            EventType = APIEventType.ElementRemove;
                            break;
                        case AFDataEventType.ElementRename:
                            EventType = APIEventType.ElementRename;
                            break;
                        // Both schema kinds fall through to one case and map to SchemaLoad;
                        // SchemaUnload has no case here.
                        case AFDataEventType.SchemaLoad:
                        case AFDataEventType.SchemaAPI:
                            EventType = APIEventType.SchemaLoad;
                            break;
                        case AFDataEventType.RhinoObjectAttributeChanged:
                            EventType = APIEventType.RhinoObjectAttributeChanged;
                            break;
                        // Kernel kinds without a case, such as FileNew, ObjectRemoved,
                        // SchemaUnload and SQLCommand, become None instead of failing.
                        default:
                            EventType = APIEventType.None;
                            break;
                    }
                }
                else
                {
                    // The message text comes from IxlaRia.GetTranslationString, keyed by
                    // AF_Lang_Exception.ArgumentNullException.
                    throw new ArgumentNullException(nameof(e), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
                }
            }
            catch (ArgumentNullException ane)
            {
                // Wraps the null-argument error so that the constructor surfaces it as an
                // APIException.
                throw new APIException(ane);
            }
        }
    }
}
