// Part of the host program's engine (stand-in): the host's own commands that the plug-in's jobs
// need — Point, Line, Rectangle, Box, Layer, ChangeLayer, SelAll, SelNone, SelId, SelLast, Copy,
// Delete, Undo, Redo, What, Save, Open, Import, Exit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Rhino.Runtime
{
    internal static class HostCommands
    {
        internal static void Register(Dictionary<string, HostEngine.HostCommand> table)
        {
            void Add(string name, Func<RhinoDoc, Result> run, bool recordsUndo = true)
            {
                // A fixed id per host command, derived from its name.
                Guid id;
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    id = new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("host-command:" + name.ToLowerInvariant())));
                table[name] = new HostEngine.HostCommand { Name = name, Id = id, Run = run, RecordsUndo = recordsUndo };
            }

            Add("Point", doc => AddPoints(doc, 1, pts => new Rhino.Geometry.Point(pts[0])));
            Add("Line", doc => AddPoints(doc, 2, pts => new LineCurve(pts[0], pts[1])));
            Add("Rectangle", doc => AddPoints(doc, 2, pts => Rectangle(pts[0], pts[1])));
            // Box is built from two points only. Rhino's Box command also asks for a height after
            // the base corners.
            Add("Box", doc => AddPoints(doc, 2, pts => Brep.CreateFromBox(pts[0], pts[1])));
            Add("Layer", LayerCommand);
            Add("ChangeLayer", ChangeLayer);
            Add("SelAll", doc => { doc.Objects.SelectAll(); return Result.Success; });
            Add("SelNone", doc => { doc.Objects.UnselectAll(); return Result.Success; });
            Add("SelId", SelId);
            // Only the single object last added is selected. Rhino's SelLast selects all the
            // objects changed by the last operation.
            Add("SelLast", doc =>
            {
                var last = doc.Objects.LastAdded;
                if (last == null) { RhinoApp.WriteLine("No objects to select."); return Result.Nothing; }
                doc.Objects.UnselectAll();
                last.Select(true);
                return Result.Success;
            });
            Add("Copy", Copy);
            Add("Delete", Delete);
            Add("Undo", doc => UndoRedo(doc, true), recordsUndo: false);
            Add("Redo", doc => UndoRedo(doc, false), recordsUndo: false);
            Add("What", What, recordsUndo: false);
            Add("Save", doc => FileCommand(doc, "File to save", path => { DocumentFile.Save(doc, path); return "Saved"; }), recordsUndo: false);
            Add("Open", doc => FileCommand(doc, "File to open", path => { DocumentFile.Open(path); return "Opened"; }), recordsUndo: false);
            Add("Import", doc => FileCommand(doc, "File to import", path => { DocumentFile.Import(doc, path); return "Imported"; }));
            Add("Exit", doc => { HostEngine.RequestExit(); return Result.Success; }, recordsUndo: false);
        }

        private static Result AddPoints(RhinoDoc doc, int count, Func<Point3d[], GeometryBase> make)
        {
            var pts = new Point3d[count];
            for (int i = 0; i < count; i++)
            {
                using (var gp = new GetPoint())
                {
                    gp.SetCommandPrompt(count == 1 ? "Location of point" : (i == 0 ? "First point" : "Second point"));
                    var r = gp.Get();
                    if (r != GetResult.Point) return Result.Cancel;
                    pts[i] = gp.Point();
                }
            }
            var geometry = make(pts);
            if (geometry == null) return Result.Failure;
            var obj = doc.Objects.Add(geometry, null);
            RhinoApp.WriteLine($"Added {obj.ObjectType} {obj.Id}");
            return Result.Success;
        }

        private static GeometryBase Rectangle(Point3d a, Point3d b)
        {
            double z = a.Z;
            return new PolylineCurve(new[]
            {
                new Point3d(a.X, a.Y, z), new Point3d(b.X, a.Y, z), new Point3d(b.X, b.Y, z),
                new Point3d(a.X, b.Y, z), new Point3d(a.X, a.Y, z),
            });
        }

        private static string AskString(string prompt)
        {
            using (var gs = new GetString())
            {
                gs.SetCommandPrompt(prompt);
                return gs.Get() == GetResult.String ? gs.StringResult() : null;
            }
        }

        private static Result LayerCommand(RhinoDoc doc)
        {
            string name = AskString("Layer name");
            if (string.IsNullOrEmpty(name)) return Result.Cancel;
            int index = LayerIndexOf(doc, name);
            doc.Layers.SetCurrent(index);
            RhinoApp.WriteLine($"Current layer: {doc.Layers[index].Name}");
            return Result.Success;
        }

        private static int LayerIndexOf(RhinoDoc doc, string name)
        {
            var layer = doc.Layers.FindName(name);
            return layer != null ? layer.Index : doc.Layers.Add(name, Color.Black);
        }

        /// <summary>The selected objects, or objects picked at a prompt when none are selected.</summary>
        private static List<RhinoObject> SelectedOrPick(RhinoDoc doc, string prompt)
        {
            var selected = doc.Objects.Selected.ToList();
            if (selected.Count > 0) return selected;
            using (var go = new GetObject())
            {
                go.SetCommandPrompt(prompt);
                if (go.GetMultiple(1, 0) != GetResult.Object) return new List<RhinoObject>();
                return go.Objects().Select(r => r.Object()).Where(o => o != null).ToList();
            }
        }

        private static Result ChangeLayer(RhinoDoc doc)
        {
            var objects = SelectedOrPick(doc, "Select objects to change layer");
            if (objects.Count == 0) return Result.Cancel;
            string name = AskString("Layer to move the objects to");
            if (string.IsNullOrEmpty(name)) return Result.Cancel;
            int index = LayerIndexOf(doc, name);
            foreach (var o in objects)
            {
                if (o.Attributes.LayerIndex == index) continue;
                o.Attributes.LayerIndex = index;
                o.CommitChanges();
            }
            RhinoApp.WriteLine($"{objects.Count} object(s) moved to layer {doc.Layers[index].Name}");
            return Result.Success;
        }

        private static Result SelId(RhinoDoc doc)
        {
            string text = AskString("Object id to select");
            if (text == null) return Result.Cancel;
            if (!Guid.TryParse(text, out Guid id) || doc.Objects.FindId(id) == null)
            {
                RhinoApp.WriteLine($"No object with id {text}");
                return Result.Nothing;
            }
            doc.Objects.Select(new[] { id }, true);
            return Result.Success;
        }

        /// <summary>
        /// Copies are made in place, with no point to copy from or to asked for. Rhino's Copy moves
        /// each copy from one picked point to another.
        /// </summary>
        private static Result Copy(RhinoDoc doc)
        {
            var objects = SelectedOrPick(doc, "Select objects to copy");
            if (objects.Count == 0) return Result.Cancel;
            foreach (var o in objects)
            {
                var copy = doc.Objects.Duplicate(o);
                RhinoApp.WriteLine($"Copied {o.Id} to {copy.Id}");
            }
            return Result.Success;
        }

        private static Result Delete(RhinoDoc doc)
        {
            var objects = doc.Objects.Selected.ToList();
            // With nothing selected, this command only reports it and ends. Rhino's Delete then
            // asks for objects to delete.
            if (objects.Count == 0) { RhinoApp.WriteLine("No objects selected."); return Result.Nothing; }
            foreach (var o in objects) doc.Objects.Delete(o, true);
            RhinoApp.WriteLine($"{objects.Count} object(s) deleted");
            return Result.Success;
        }

        private static Result UndoRedo(RhinoDoc doc, bool undo)
        {
            string description = undo ? doc.UndoDescription : doc.RedoDescription;
            if (!(undo ? doc.Undo() : doc.Redo()))
            {
                RhinoApp.WriteLine(undo ? "Nothing to undo." : "Nothing to redo.");
                return Result.Nothing;
            }
            RhinoApp.WriteLine($"{(undo ? "Undo" : "Redo")} {description}");
            return Result.Success;
        }

        private static Result FileCommand(RhinoDoc doc, string prompt, Func<string, string> action)
        {
            string path = AskString(prompt);
            if (string.IsNullOrEmpty(path)) return Result.Cancel;
            try
            {
                RhinoApp.WriteLine($"{action(path)} {path}");
                return Result.Success;
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException || ex is System.Runtime.Serialization.SerializationException)
            {
                RhinoApp.WriteLine($"{prompt}: {ex.Message}");
                return Result.Failure;
            }
        }

        private static Result What(RhinoDoc doc)
        {
            // Every object in the document is listed and nothing is asked for. Rhino's What
            // describes only the objects the user selects.
            var objects = doc.Objects.Live.ToList();
            RhinoApp.WriteLine($"{objects.Count} object(s)");
            foreach (var o in objects)
            {
                var layer = doc.Layers[o.Attributes.LayerIndex];
                RhinoApp.WriteLine($"{o.Id} {o.ObjectType} layer={layer?.Name}{(o.IsSelected ? " selected" : "")}");
                foreach (var kv in o.Attributes.UserStrings)
                    RhinoApp.WriteLine($"  {kv.Key}={kv.Value}");
                foreach (var ud in o.Attributes.UserData.Items)
                    RhinoApp.WriteLine($"  user data: {ud.Description} ({ud.GetType().Name}){UserDataKeys(ud)}");
            }
            return Result.Success;
        }

        /// <summary>The keys of the dictionaries that user data writes when it is saved, as " [a, b]".</summary>
        private static string UserDataKeys(Rhino.DocObjects.Custom.UserData ud)
        {
            if (!ud.ShouldWrite) return string.Empty;
            using (var stream = new System.IO.MemoryStream())
            {
                if (!ud.CallWrite(new Rhino.FileIO.BinaryArchiveWriter(stream))) return string.Empty;
                stream.Position = 0;
                var keys = new Rhino.FileIO.BinaryArchiveReader(stream).ReadDictionaries().SelectMany(d => d.Keys);
                return $" [{string.Join(", ", keys)}]";
            }
        }
    }
}
