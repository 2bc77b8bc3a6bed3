// Stand-in for the host SDK's user data (Rhino.DocObjects.Custom.UserData, UserDataList): plug-in
// data attached to attributes or components. When the host copies an object it creates a new
// instance of each user data type and calls OnDuplicate(source) on it; saving calls Write, opening
// calls Read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Custom
{
    public abstract class UserData : IDisposable
    {
        public virtual string Description => GetType().Name;
        public virtual bool ShouldWrite => false;

        protected virtual void OnDuplicate(UserData source) { }
        protected virtual bool Read(Rhino.FileIO.BinaryArchiveReader archive) => true;
        protected virtual bool Write(Rhino.FileIO.BinaryArchiveWriter archive) => true;

        /// <summary>The list this item is attached to, if any.</summary>
        internal UserDataList Owner { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases the caller's handle only: data attached to an object stays attached
        /// (the plug-in disposes records it has just attached).</summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        internal UserData DuplicateFor()
        {
            var copy = (UserData)Activator.CreateInstance(GetType(), true);
            copy.OnDuplicate(this);
            return copy;
        }

        internal bool CallWrite(Rhino.FileIO.BinaryArchiveWriter archive) => Write(archive);
        internal bool CallRead(Rhino.FileIO.BinaryArchiveReader archive) => Read(archive);
    }

    public class UserDataList
    {
        private readonly List<UserData> items = new List<UserData>();

        internal IReadOnlyList<UserData> Items => items;

        public bool Add(UserData userdata)
        {
            if (userdata == null) return false;
            if (items.Contains(userdata)) return true;
            // One item of a given type per list.
            if (items.Any(u => u.GetType() == userdata.GetType())) return false;
            userdata.Owner?.Detach(userdata);
            items.Add(userdata);
            userdata.Owner = this;
            return true;
        }

        public UserData Find(Type userdataType)
        {
            if (userdataType == null) return null;
            return items.FirstOrDefault(u => userdataType.IsInstanceOfType(u));
        }

        internal void Detach(UserData ud)
        {
            items.Remove(ud);
            if (ud.Owner == this) ud.Owner = null;
        }

        /// <summary>Adds an item without taking ownership (snapshots for undo and event reports).</summary>
        internal void AddShared(UserData ud) => items.Add(ud);

        internal void CopyTo(UserDataList target)
        {
            foreach (var ud in items)
            {
                target.Add(ud.DuplicateFor());
            }
        }
    }
}
