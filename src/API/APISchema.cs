/*
 * Collects property types, categories and data sets for one client, each keyed by its Id, and
 * sends them to IxlaRia in one transaction. Items are added one at a time, and an Id that is
 * already present is ignored. Commit first checks every item in without rollback, then sends the
 * whole schema. With history it goes through the bake command; otherwise the document executes the
 * transaction directly. Only after that succeeds is each item deleted from the context.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.RhinoCommands;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxlaRia.API
{
    public class APISchema
    {
        internal Guid ClientId { get; private set; }
        internal Dictionary<Guid, APIPropertyType> PropertyTypes { get; private set; }
        internal Dictionary<Guid, APICategory> Categories { get; private set; }
        internal Dictionary<Guid, APIDataSet> DataSets { get; private set; }
        /// <summary>
        /// Kept with the schema; the receiver of the transaction gets it through the schema
        /// instance carried in the arguments.
        /// </summary>
        internal bool IsMerge { get; private set; }

        internal APISchema(Guid clientId, bool isMerge)
        {
            ClientId = clientId;       
            PropertyTypes = new Dictionary<Guid, APIPropertyType>();
            Categories = new Dictionary<Guid, APICategory>();
            DataSets = new Dictionary<Guid, APIDataSet>();
            IsMerge = isMerge;
        }

        /// <summary>
        /// Adding an Id that is already present does nothing, so the first instance added for that
        /// Id is kept.
        /// </summary>
        public void PropertyTypesAdd(APIPropertyType propertyType)
        {
            try
            {
                if (!PropertyTypes.ContainsKey(propertyType.Id))
                {
                    PropertyTypes.Add(propertyType.Id, propertyType);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Follows the same rule as PropertyTypesAdd: a category whose Id is already present is
        /// skipped.
        /// </summary>
        public void CategoryAdd(APICategory category)
        {
            try
            {
                if(!Categories.ContainsKey(category.Id))
                {
                    Categories.Add(category.Id, category);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Follows the same rule: a data set whose Id is already present is skipped.
        /// </summary>
        public void DataSetAdd(APIDataSet dataSet)
        {
            try
            {
                if(!DataSets.ContainsKey(dataSet.Id))
                {
                    DataSets.Add(dataSet.Id, dataSet);
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Commits schema configuration to IxlaRia
        /// </summary>
        public void Commit(bool invokeHistory)
        {
            try
            {
                // The schema itself travels in the arguments, so the receiver reads the three
                // collections from this instance.
                AFTransactionEventArgs args = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.SchemaAPI,
                    APISchema = this,
                    InvokeHistory = invokeHistory
                };

                // Every item is checked in before anything is sent. For property types, passing
                // false clears IsLocked but skips the kernel unlock.
                DataSets.Values.ToList().ForEach(item => item.CheckIn(false));
                Categories.Values.ToList().ForEach(item => item.CheckIn(false));
                PropertyTypes.Values.ToList().ForEach(item => item.CheckIn(false));

                // With history, the arguments go through the bake command; without it, the
                // document runs the transaction directly.
                if (invokeHistory)
                {
                    RCCalling.IxlaRiaBake(args);
                }
                else
                {
                    IxlaRia.IxlaRiaDoc.ExecuteTransaction(args);
                }

                // Delete contents in dictionaries
                DataSets.Values.ToList().ForEach(item => item.Delete());
                // Categories and property types are deleted from the context after the data sets,
                // each through its own Delete.
                Categories.Values.ToList().ForEach(item => item.Delete());
                PropertyTypes.Values.ToList().ForEach(item => item.Delete());
            }
            catch (AFException ex)
            {
                // Only AFException is converted here. When the transaction throws, no Delete has
                // run, so the items stay in the context, already checked in.
                throw new APIException(ex);
            }
        }

    }
}
