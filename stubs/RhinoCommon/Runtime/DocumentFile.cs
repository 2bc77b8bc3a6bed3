// Part of the host program's engine (stand-in): the document file in the stand-in's own format.
// Saving writes the layers, the objects (geometry, attributes, user strings, and each user data
// item whose ShouldWrite is true through its Write), then each plug-in's WriteDocument; opening and
// importing read them back, raising the document-open events, calling user data Read and the
// plug-ins' ReadDocument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino.Runtime
{
    internal static class DocumentFile
    {
        private const string Signature = "RhinoCommon stand-in document";
        private const int Version = 1;

        internal static void Save(RhinoDoc doc, string path)
        {
            RhinoDoc.RaiseBeginSave(doc, path);
            using (var stream = File.Create(path))
            {
                var w = new BinaryArchiveWriter(stream);
                w.WriteString(Signature);
                w.WriteInt(Version);

                w.WriteInt(doc.Layers.Count);
                for (int i = 0; i < doc.Layers.Count; i++)
                {
                    var l = doc.Layers[i];
                    w.WriteString(l.Name);
                    w.WriteInt(l.Color.ToArgb());
                    w.WriteInt(l.IsDeleted ? 1 : 0);
                }
                w.WriteInt(doc.Layers.CurrentLayerIndex);

                var objects = doc.Objects.Live.ToList();
                w.WriteInt(objects.Count);
                foreach (var o in objects)
                {
                    w.WriteGuid(o.Id);
                    w.WriteByteArray(Serialize(o.Geometry));
                    var a = o.Attributes;
                    w.WriteInt(a.LayerIndex);
                    w.WriteInt(a.ObjectColor.ToArgb());
                    w.WriteInt((int)a.ColorSource);
                    w.WriteInt(a.UserStrings.Count);
                    foreach (var kv in a.UserStrings) { w.WriteString(kv.Key); w.WriteString(kv.Value); }
                    var items = a.UserData.Items.Where(u => u.ShouldWrite).ToList();
                    w.WriteInt(items.Count);
                    foreach (var ud in items)
                    {
                        w.WriteString(ud.GetType().AssemblyQualifiedName);
                        w.WriteByteArray(Nested(aw => ud.CallWrite(aw)));
                    }
                }

                var options = new FileWriteOptions();
                var plugIns = HostEngine.LoadedPlugIns.Where(p => p.CallShouldWrite(options)).ToList();
                w.WriteInt(plugIns.Count);
                foreach (var p in plugIns)
                {
                    w.WriteString(p.GetType().FullName);
                    w.WriteByteArray(Nested(aw => { p.CallWrite(doc, aw, options); return true; }));
                }
                if (w.WriteErrorOccured) throw new IOException("Error writing " + path);
            }
            doc.Modified = false;
            RhinoDoc.RaiseEndSave(doc, path);
        }

        /// <summary>Opens path as a new document (the current one is closed).</summary>
        internal static RhinoDoc Open(string path)
        {
            byte[] content = File.ReadAllBytes(path);
            // The active document is closed without any offer to save unsaved changes. Rhino asks
            // first when a modified document is about to be replaced by an opened file.
            HostEngine.CloseDocument();
            var doc = new RhinoDoc { IsOpening = true };
            RhinoDoc.ActiveDoc = doc;
            try
            {
                RhinoDoc.RaiseBeginOpen(doc, path, false);
                Read(doc, content, path, import: false);
                RhinoDoc.RaiseEndOpen(doc, path, false);
            }
            finally
            {
                doc.IsOpening = false;
                doc.IsAvailable = true;
                doc.Modified = false;
            }
            return doc;
        }

        /// <summary>Adds the file's objects (and layers by name) to the open document.</summary>
        internal static void Import(RhinoDoc doc, string path)
        {
            byte[] content = File.ReadAllBytes(path);
            RhinoDoc.RaiseBeginOpen(doc, path, true);
            Read(doc, content, path, import: true);
            RhinoDoc.RaiseEndOpen(doc, path, true);
        }

        private static void Read(RhinoDoc doc, byte[] content, string path, bool import)
        {
            var r = new BinaryArchiveReader(new MemoryStream(content));
            if (r.ReadString() != Signature || r.ReadInt() != Version || r.ReadErrorOccured)
                throw new IOException($"{path} is not a document of this host");

            int layerCount = r.ReadInt();
            var layerMap = new int[layerCount];
            for (int i = 0; i < layerCount; i++)
            {
                string name = r.ReadString();
                var colour = System.Drawing.Color.FromArgb(r.ReadInt());
                bool deleted = r.ReadInt() != 0;
                var existing = doc.Layers.FindName(name);
                if (existing != null) layerMap[i] = existing.Index;
                else if (!import && i == 0) { layerMap[i] = 0; doc.Layers[0].Name = name; doc.Layers[0].Color = colour; }
                else
                {
                    layerMap[i] = doc.Layers.Add(name, colour);
                    if (deleted && !import) doc.Layers.Delete(layerMap[i]);
                }
            }
            int current = r.ReadInt();
            if (!import && current >= 0 && current < layerCount) doc.Layers.SetCurrent(layerMap[current]);

            int objectCount = r.ReadInt();
            for (int i = 0; i < objectCount; i++)
            {
                Guid id = r.ReadGuid();
                var geometry = Deserialize(r.ReadByteArray());
                var a = new ObjectAttributes();
                int layer = r.ReadInt();
                a.LayerIndex = layer >= 0 && layer < layerCount ? layerMap[layer] : 0;
                a.ObjectColor = System.Drawing.Color.FromArgb(r.ReadInt());
                a.ColorSource = (ObjectColorSource)r.ReadInt();
                int strings = r.ReadInt();
                for (int s = 0; s < strings; s++) { string k = r.ReadString(); a.SetUserString(k, r.ReadString()); }
                int items = r.ReadInt();
                for (int u = 0; u < items; u++)
                {
                    string typeName = r.ReadString();
                    byte[] data = r.ReadByteArray();
                    var type = Type.GetType(typeName, false);
                    if (type == null || !typeof(UserData).IsAssignableFrom(type)) continue;
                    var ud = (UserData)Activator.CreateInstance(type, true);
                    if (ud.CallRead(new BinaryArchiveReader(new MemoryStream(data)))) a.UserData.Add(ud);
                }
                var obj = new RhinoObject(doc, geometry, a);
                // An imported object keeps its id unless that id is already in the document.
                if (doc.Objects.FindId(id) == null) obj.Id = id;
                doc.Objects.AddObject(obj);
            }

            int plugInCount = r.ReadInt();
            var options = new FileReadOptions { OpenMode = !import, ImportMode = import };
            for (int i = 0; i < plugInCount; i++)
            {
                string typeName = r.ReadString();
                byte[] data = r.ReadByteArray();
                PlugIn p = HostEngine.LoadedPlugIns.FirstOrDefault(x => x.GetType().FullName == typeName);
                p?.CallRead(doc, new BinaryArchiveReader(new MemoryStream(data)), options);
            }
            if (r.ReadErrorOccured) throw new IOException("Error reading " + path);
        }

        private static byte[] Nested(Func<BinaryArchiveWriter, bool> write)
        {
            using (var ms = new MemoryStream())
            {
                write(new BinaryArchiveWriter(ms));
                return ms.ToArray();
            }
        }

        private static byte[] Serialize(GeometryBase geometry)
        {
            if (geometry == null) return new byte[0];
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, geometry);
                return ms.ToArray();
            }
        }

        private static GeometryBase Deserialize(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            using (var ms = new MemoryStream(bytes))
                return (GeometryBase)new BinaryFormatter().Deserialize(ms);
        }
    }
}
