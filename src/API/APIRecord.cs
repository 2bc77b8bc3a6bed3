using IxlaRia.Kernel.Types;
using System;
using System.Collections.Generic;

namespace IxlaRia.API
{
    /// <summary>
    /// A record is a collection of APIProperties in a dictionary format that is stored in an insatnce of APIDataset
    /// </summary>
    [Serializable]
    public class APIRecord
    {
        public Guid ComponentId { get; private set; }
        /// <summary>
        /// Keyed by attribute, so each attribute holds at most one value per record.
        /// </summary>
        public Dictionary<APIAttribute, object> Values { get; internal set; } // should be read-only, but required for DataBinding Schema does not need to know values.
        internal ContextDataState DataState;

        /// <summary>
        /// Records built with this constructor start as Read, which is the state for data loaded
        /// from the store, while the other constructor marks new data Create.
        /// </summary>
        internal APIRecord()
        {
            DataState = ContextDataState.Read;
        }

        internal APIRecord(Guid componentId, Dictionary<APIAttribute, object> values)
        {
            ComponentId = componentId;
            Values = values;
            DataState = ContextDataState.Create;
        }

        /// <summary>
        /// Replaces the whole dictionary rather than merging, so attributes left out of values are
        /// dropped.
        /// </summary>
        public void UpdateValues(Dictionary<APIAttribute, object> values)
        {
            Values = values;
        }
    }
}
