/*
 * Keeps data sets in a dictionary keyed by their Guid Id and adds name-based lookups on top.
 * AddDataSet refuses a second entry with the same Id, or with a name that differs only in case.
 * Missing entries are reported by throwing translated AFException warnings, except in
 * GetDataSet(string), which returns null. The listing methods leave out locked data sets, and the
 * name list also leaves out queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;


namespace IxlaRia.Kernel.Types.DataSets
{
    public class AFDataSetMap
    {
        #region fields
        /// <summary>
        /// Maps Id to data set; this is the only storage, so every query below either indexes or
        /// scans it.
        /// </summary>
        Dictionary<Guid, AFDataSet> IMap;
        #endregion


        #region ctor
        internal AFDataSetMap()
        {
            IMap = new Dictionary<Guid, AFDataSet>();
        }
        #endregion


        #region methods
        internal void Clear() { IMap.Clear(); }

        internal bool IsTracking()
        {
            // True if at least one stored data set is tracking; an empty map gives false.
            try { return IMap.Any(d => d.Value.IsTracking); }
            catch (ArgumentNullException ex) { throw new AFException (ex); }
        }
        #endregion


        #region DataSet management
        internal void AddDataSet(AFDataSet dataSet)
        {
            try {
                // The name check runs first and ignores case under the current culture, so adding
                // "Walls" when "walls" exists throws before the Id is checked.
                if (Contains(dataSet.Name))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameAlreadyExists, dataSet.Name)); 
                }

                if (IMap.ContainsKey(dataSet.Id))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameAlreadyExists, dataSet.Id.ToString())); 
                }

                this.IMap.Add(dataSet.Id, dataSet);
            }
            catch (AFException) { throw; }
            catch (Exception ex) { throw new AFException(ex); }
        }

        /// <summary>
        /// Returns true or throws: an unknown Id raises a warning instead of returning false.
        /// </summary>
        internal bool RemoveDataSet(AFDataSet dataSet)
        {
            try
            {
                if (this.IMap.ContainsKey(dataSet.Id))
                { return this.IMap.Remove(dataSet.Id); }
                else
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithNameNotFound, dataSet.Name)); 
                }
            }
            catch (AFException) { throw; }
            catch (ArgumentNullException) { throw; }
        }

        internal bool Contains(Guid id)
        {
            try { return IMap.ContainsKey(id); }
            catch (ArgumentNullException ex) { throw new AFException (ex); }
        }

        internal bool Contains(string name)
        {
            // Case-insensitive under the current culture, unlike GetDataSet(string), which needs
            // an exact match; this can return true while that lookup returns null.
            try { return IMap.Values.Any(d => d.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)); }
            catch (ArgumentNullException ex) { throw new AFException(ex); }
            catch (ArgumentException ex) { throw new AFException(ex); }
        }

        internal AFDataSet GetDataSet(Guid id)
        {
            try
            {
                #region check if key exists

                if (IMap.ContainsKey(id))
                { return this.IMap[id]; }

                #endregion

                #region if key doesn't exist

                // Unlike the name overload, a missing Id is treated as an error here rather than
                // returning null.
                throw new AFException(AFExceptionCode.Warning,
                    IxlaRia.GetTranslationString(AF_Lang_Information.DataSetWithIdNotFound, id.ToString())); 

                #endregion
            }
            catch (AFException) { throw; }
            catch (ArgumentNullException ex) { throw new AFException(ex); }
        }

        internal AFDataSet GetDataSet(string name)
        {
            // Uses an ordinal, case-sensitive match and returns null when nothing matches.
            try { return IMap.Values.FirstOrDefault(n => n.Name == name); }
            catch (ArgumentNullException) { throw; }
            catch (AFException) { throw; }
        }
        #endregion

        internal List<AFDataSet> GetList()
        {
            // Locked data sets are left out; the result is a new list, so changing it does not
            // affect the map.
            try { return IMap.Values.Where(d => !d.IsLocked).ToList(); }
            catch (Exception ex) { throw new AFException(ex); }
        }

        internal List<string> ListActiveNames()
        {
            // Names of data sets that are neither queries nor locked, in dictionary enumeration
            // order.
            try { return IMap.Values.Where(d => !d.IsQuery && !d.IsLocked).Select(d => d.Name).ToList(); }
            catch (ArgumentNullException ex) { throw new AFException(ex); }
        }
    }
}
