/*
 * Holds the settings for one data set: closed state, Rhino object type filter, colour, row height,
 * API schema and user-string flags, and column widths by name. Setters are internal, so only
 * kernel code changes them after construction.
 */
using Rhino.DocObjects;

using System.Collections.Generic;
using System.Diagnostics;
using System;

using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.API;

namespace IxlaRia.Kernel.Types.DataSets
{
    [Serializable]
    public class AFDataSetSettings
    {
        #region properties

        public bool IsClosed { get; internal set; } = false;
        /// <summary>
        /// Zero means no ObjectType flag is set.
        /// </summary>
        public ObjectType ObjectFilter { get; internal set; } = 0;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AFColour _colour = new AFColour();
        public AFColour Colour { get => _colour; internal set => _colour = value; }
        public int RowHeight { get; internal set; } = 24;
        public bool IsAPISchema { get; internal set; } = false;
        public bool HasUserStrings { get; internal set; }

        public Dictionary<string, double> ColumnWidthDict { get; internal set; } = new Dictionary<string, double>();
        #endregion

        #region Consturctors
        public AFDataSetSettings() { }

        /// <summary>
        /// Unlike the parameterless constructor, which leaves HasUserStrings false, this one
        /// defaults it to true.
        /// </summary>
        public AFDataSetSettings
           (ObjectType filter, bool isClosed = false, AFColour colour = new AFColour(), int rowHeight = 24, bool hasUserStrings = true)
        {
            ColumnWidthDict = new Dictionary<string, double>();
            this.ObjectFilter = filter;
            this.IsClosed = isClosed;
            this.Colour = colour;
            this.RowHeight = rowHeight;
            this.HasUserStrings = hasUserStrings;
        }

        /// <summary>
        /// Copies five values from the API settings; IsAPISchema stays false, and ColumnWidthDict
        /// keeps its empty initial dictionary.
        /// </summary>
        public AFDataSetSettings(APIDataSetSettings settings)
        {
            this.Colour = settings.Colour.ToAFColour();
            this.ObjectFilter = settings.ObjectFilter;
            this.IsClosed = settings.IsClosed;
            this.RowHeight = settings.RowHeight;
            this.HasUserStrings = settings.HasUserStrings;
        }
        #endregion
    }
}
