// Stand-in for the host SDK's group table (Rhino.DocObjects.Tables.GroupTable) and view table
// (ViewTable): groups by id, index and name; views only redraw, which draws nothing here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public class GroupTable : IEnumerable<Group>
    {
        private readonly List<Group> groups = new List<Group>();
        internal GroupTable() { }

        /// <summary>
        /// Internal in this stub, while Rhino's GroupTable.Add(string) is public.
        /// </summary>
        internal int Add(string name)
        {
            var g = new Group { Name = name ?? string.Empty, Index = groups.Count };
            groups.Add(g);
            return g.Index;
        }

        public Group FindId(Guid id) => groups.FirstOrDefault(g => !g.IsDeleted && g.Id == id);
        public Group FindIndex(int groupIndex) =>
            groupIndex >= 0 && groupIndex < groups.Count && !groups[groupIndex].IsDeleted ? groups[groupIndex] : null;
        public Group FindName(string name) =>
            name == null ? null : groups.FirstOrDefault(g => !g.IsDeleted && string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<Group> GetEnumerator() => groups.Where(g => !g.IsDeleted).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ViewTable
    {
        internal ViewTable() { }
        /// <summary>
        /// Internal here; Rhino's ViewTable.ActiveView is public.
        /// </summary>
        internal Rhino.Display.RhinoView ActiveView { get; } = new Rhino.Display.RhinoView();
        /// <summary>
        /// Empty body: in Rhino, Redraw repaints the document's views.
        /// </summary>
        public void Redraw() { }
    }
}
