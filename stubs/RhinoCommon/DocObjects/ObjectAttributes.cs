// Stand-in for the host SDK's object attributes (Rhino.DocObjects.ObjectAttributes and
// ObjectColorSource): layer, colour, user strings, group list and attached user data.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
    public enum ObjectColorSource
    {
        ColorFromLayer = 0,
        ColorFromObject = 1,
        ColorFromMaterial = 2,
        ColorFromParent = 3,
    }

    public class ObjectAttributes : CommonObject
    {
        internal readonly SortedDictionary<string, string> UserStrings = new SortedDictionary<string, string>();
        internal readonly List<int> Groups = new List<int>();

        public int LayerIndex { get; set; }
        public System.Drawing.Color ObjectColor { get; set; } = System.Drawing.Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;

        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (value == null) UserStrings.Remove(key); else UserStrings[key] = value;
            return true;
        }

        public bool DeleteUserString(string key) => key != null && UserStrings.Remove(key);

        internal string GetUserString(string key) => key != null && UserStrings.TryGetValue(key, out var v) ? v : null;

        public int[] GetGroupList() => Groups.Count == 0 ? null : Groups.ToArray();

        /// <summary>A copy as the host makes it when an object is duplicated: user data is copied
        /// through each item's OnDuplicate.</summary>
        internal ObjectAttributes Duplicate()
        {
            var a = CopyWithoutUserData();
            UserData.CopyTo(a.UserData);
            return a;
        }

        /// <summary>A snapshot that shares the user data items (for old/new attribute reports and undo).</summary>
        internal ObjectAttributes Snapshot()
        {
            var a = CopyWithoutUserData();
            foreach (var ud in UserData.Items) a.UserData.AddShared(ud);
            return a;
        }

        private ObjectAttributes CopyWithoutUserData()
        {
            var a = new ObjectAttributes
            {
                LayerIndex = LayerIndex,
                ObjectColor = ObjectColor,
                ColorSource = ColorSource,
            };
            foreach (var kv in UserStrings) a.UserStrings[kv.Key] = kv.Value;
            a.Groups.AddRange(Groups);
            return a;
        }

        /// <summary>Sets the committed fields (layer, colour, groups) from s; user strings and user
        /// data take effect when set, so they are left as they are.</summary>
        internal void RestoreFields(ObjectAttributes s)
        {
            LayerIndex = s.LayerIndex;
            ObjectColor = s.ObjectColor;
            ColorSource = s.ColorSource;
            Groups.Clear();
            Groups.AddRange(s.Groups);
        }
    }
}
