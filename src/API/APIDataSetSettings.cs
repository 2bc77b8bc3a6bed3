/*
 * Holds a client's display settings for a data set: filter, closed flag, colour, row height and
 * user-string flag. They are either read from an AFDataSet's settings or built from explicit
 * values, with Default giving the standard set.
 */
using IxlaRia.Kernel.Types.DataSets;
using Rhino.DocObjects;
using System;
using IxlaRia.Lang.Enum;
namespace IxlaRia.API
{
    [Serializable]
    public class APIDataSetSettings
    {
        internal System.Guid ClientId { get; private set; }
        public bool IsClosed { get; internal set; }
        public ObjectType ObjectFilter { get; internal set; }
        public APIColour Colour { get; internal set; }
        public int RowHeight { get; internal set; }
        public bool HasUserStrings { get; internal set; }
        /// <summary>
        /// Copies each setting from the data set's own settings, converting the colour. A null data
        /// set becomes an APIException with Code Failed and the translated message.
        /// </summary>
        internal APIDataSetSettings(System.Guid clientId, AFDataSet dataSet)
        {
            try
            {
                if (dataSet != null)
                {
                    ClientId = clientId;
                    IsClosed = dataSet.Settings.IsClosed;
                    ObjectFilter = dataSet.Settings.ObjectFilter;
                    Colour = dataSet.Settings.Colour.ToAPIColour();
                    RowHeight = dataSet.Settings.RowHeight;
                    HasUserStrings = dataSet.Settings.HasUserStrings;
                }
                else
                {
                    throw new ArgumentNullException("dataSet", IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
        }
        /// <summary>
        /// When omitted, the filter is None, the set is open, the colour is a default APIColour,
        /// the row height is 24 and user strings are off.
        /// </summary>
        internal APIDataSetSettings(System.Guid clientId, ObjectType filter = ObjectType.None, bool isClosed = false, APIColour colour = new APIColour(), int rowHeight = 24, bool hasUserStrings = false)
        {
            ClientId = clientId;
            IsClosed = isClosed;
            ObjectFilter = filter;
            Colour = colour;
            RowHeight = rowHeight;
            HasUserStrings = hasUserStrings;
        }

        /// <summary>
        /// Returns a new object with the same values the optional parameters above default to.
        /// </summary>
        public static APIDataSetSettings Default(System.Guid clientId)
        {
            return new APIDataSetSettings(clientId, ObjectType.None, false, new APIColour(), 24, false);
        }
    }
}
