// Stand-in for the host SDK's layer and group components (Rhino.DocObjects.Layer, Group).
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
    public class Layer : ModelComponent
    {
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        public override ModelComponentType ComponentType => ModelComponentType.Layer;

        internal Layer Copy()
        {
            var l = new Layer { Name = Name, Color = Color };
            l.Id = Id; l.Index = Index; l.IsDeleted = IsDeleted;
            return l;
        }
    }

    public class Group : ModelComponent
    {
        internal readonly Dictionary<string, string> UserStrings = new Dictionary<string, string>();
        public override ModelComponentType ComponentType => ModelComponentType.Group;

        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (value == null) UserStrings.Remove(key); else UserStrings[key] = value;
            return true;
        }
    }
}
