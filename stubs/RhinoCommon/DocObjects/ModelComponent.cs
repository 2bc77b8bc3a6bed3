// Stand-in for the host SDK's document component bases (Rhino.DocObjects.CommonObject,
// ModelComponent, ModelComponentType): every document item has an id, a name, an index in its
// table, a deleted flag and a list of attached user data.
using System;
using Rhino.DocObjects.Custom;

namespace Rhino.DocObjects
{
    public enum ModelComponentType
    {
        Unset = 0,
        Layer = 1,
        Group = 2,
        InstanceDefinition = 3,
        ModelGeometry = 4,
    }

    public abstract class CommonObject
    {
        private UserDataList userData;
        public UserDataList UserData => userData ?? (userData = new UserDataList());
    }

    public abstract class ModelComponent : CommonObject
    {
        public Guid Id { get; internal set; } = Guid.NewGuid();
        public string Name { get; set; } = string.Empty;
        public int Index { get; internal set; } = -1;
        public bool IsDeleted { get; internal set; }
        public abstract ModelComponentType ComponentType { get; }
    }
}
