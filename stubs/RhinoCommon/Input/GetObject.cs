// Stand-in for the host SDK's object getter (Rhino.Input.Custom.GetObject) and
// Rhino.Input.RhinoGet.GetOneObject. Objects come from the document's selection when pre-selection
// is enabled, otherwise from ids typed at the prompt (Enter ends a multiple pick).
using System;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;

namespace Rhino.Input.Custom
{
    public class GetObject : GetBaseClass
    {
        private bool preSelect = true;
        private bool clearOnEntry = true;
        private bool unselectOnExit = true;

        public GetObject() { }

        public ObjectType GeometryFilter { get; set; } = ObjectType.None;
        /// <summary>
        /// GroupSelect and SubObjectSelect are stored but never read here, so they change nothing
        /// about a pick. In Rhino, they decide whether picking one member selects its whole group
        /// and whether parts of objects can be picked.
        /// </summary>
        public bool GroupSelect { get; set; }
        public bool SubObjectSelect { get; set; } = true;
        public bool DeselectAllBeforePostSelect { get; set; } = true;
        public bool ObjectsWerePreselected { get; private set; }

        /// <summary>
        /// The second argument is ignored here, and selected objects that fail GeometryFilter are
        /// always left out. Rhino uses this argument to decide how such unacceptable preselected
        /// objects are handled.
        /// </summary>
        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { preSelect = enable; }
        public void EnableClearObjectsOnEntry(bool enable) { clearOnEntry = enable; }
        public void EnableUnselectObjectsOnExit(bool enable) { unselectOnExit = enable; }

        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>maximumNumber 0: no upper limit.</summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (clearOnEntry) PickedObjects.Clear();
            ObjectsWerePreselected = false;
            int min = Math.Max(1, minimumNumber);

            if (preSelect && doc != null)
            {
                var selected = doc.Objects.Selected.Where(Accepts).ToList();
                if (selected.Count >= min && (maximumNumber <= 0 || selected.Count <= maximumNumber))
                {
                    PickedObjects.Clear();
                    PickedObjects.AddRange(selected.Select(o => new ObjRef(o)));
                    ObjectsWerePreselected = true;
                    return GetResult.Object;
                }
            }

            if (DeselectAllBeforePostSelect && doc != null && doc.Objects.Selected.Any()) doc.Objects.UnselectAll();
            var pickedHere = new System.Collections.Generic.List<RhinoObject>();
            GetResult result = Prompt(token =>
            {
                if (!Guid.TryParse(token, out Guid id))
                {
                    RhinoApp.WriteLine($"Not an object id: {token}");
                    return null;
                }
                var obj = doc?.Objects.FindId(id);
                if (obj == null) { RhinoApp.WriteLine($"No object with id {token}"); return null; }
                if (!Accepts(obj)) { RhinoApp.WriteLine($"Object {token} is not of an accepted type"); return null; }
                if (PickedObjects.Any(r => r.ObjectId == id)) return null;
                PickedObjects.Add(new ObjRef(obj));
                if (obj.Select(true) == 1) pickedHere.Add(obj);
                if (maximumNumber > 0 && PickedObjects.Count >= maximumNumber) return GetResult.Object;
                return null; // keep picking until Enter
            },
            () =>
            {
                if (PickedObjects.Count >= min) return GetResult.Object;
                return AcceptsNothing ? GetResult.Nothing : GetResult.Cancel;
            });

            if (unselectOnExit) foreach (var o in pickedHere) o.Select(false);
            if (result != GetResult.Object && result != GetResult.Option && clearOnEntry) PickedObjects.Clear();
            return result;
        }

        private bool Accepts(RhinoObject o) => GeometryFilter == ObjectType.None || (o.ObjectType & GeometryFilter) != 0;
    }
}

namespace Rhino.Input
{
    public static class RhinoGet
    {
        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            rhObject = null;
            using (var go = new GetObject())
            {
                go.SetCommandPrompt(prompt);
                go.AcceptNothing(acceptNothing);
                go.GeometryFilter = filter;
                GetResult r = go.Get();
                if (r == GetResult.Object) { rhObject = go.Object(0); return Result.Success; }
                return r == GetResult.Nothing ? Result.Nothing : Result.Cancel;
            }
        }
    }
}
