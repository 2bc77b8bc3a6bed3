// Stand-in for the host SDK's Rhino.FileIO.BinaryArchiveWriter / BinaryArchiveReader: the binary archive
// that the host hands to a plug-in's WriteDocument/ReadDocument and to user data's Write/Read. Values are
// written over a System.IO.Stream in the stand-in's own layout (little-endian, each value prefixed with a
// one-byte tag so a reader notices when it reads something other than what was written).
// A failed write or read sets WriteErrorOccured / ReadErrorOccured; reads then return a default value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Collections;

namespace Rhino.FileIO
{
    internal enum ArchiveTag : byte
    {
        ChunkVersion = 1,
        ByteArray = 2,
        Guid = 3,
        String = 4,
        Int = 5,
        Dictionary = 6,
        // Value kinds inside a dictionary.
        Bool = 10,
        Double = 11,
        Float = 12,
        Long = 13,
    }

    public class BinaryArchiveWriter
    {
        private readonly BinaryWriter writer;

        public BinaryArchiveWriter(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            writer = new BinaryWriter(stream, new UTF8Encoding(false), true);
        }

        public bool WriteErrorOccured { get; set; }

        public void Write3dmChunkVersion(int major, int minor)
        {
            Guarded(() => { Tag(ArchiveTag.ChunkVersion); writer.Write(major); writer.Write(minor); });
        }

        public void WriteByteArray(IEnumerable<byte> value)
        {
            byte[] bytes = (value ?? Enumerable.Empty<byte>()).ToArray();
            Guarded(() => { Tag(ArchiveTag.ByteArray); writer.Write(bytes.Length); writer.Write(bytes); });
        }

        public void WriteGuid(Guid value)
        {
            Guarded(() => { Tag(ArchiveTag.Guid); writer.Write(value.ToByteArray()); });
        }

        public void WriteString(string value)
        {
            Guarded(() => { Tag(ArchiveTag.String); RawString(value); });
        }

        public void WriteInt(int value)
        {
            Guarded(() => { Tag(ArchiveTag.Int); writer.Write(value); });
        }

        public void WriteDictionary(ArchivableDictionary dictionary)
        {
            Guarded(() => { Tag(ArchiveTag.Dictionary); RawDictionary(dictionary ?? new ArchivableDictionary()); });
        }

        private void RawDictionary(ArchivableDictionary dictionary)
        {
            writer.Write(dictionary.Count);
            foreach (var item in dictionary)
            {
                RawString(item.Key);
                switch (item.Value)
                {
                    case ArchivableDictionary nested: Tag(ArchiveTag.Dictionary); RawDictionary(nested); break;
                    case string s: Tag(ArchiveTag.String); RawString(s); break;
                    case Guid g: Tag(ArchiveTag.Guid); writer.Write(g.ToByteArray()); break;
                    case bool b: Tag(ArchiveTag.Bool); writer.Write(b); break;
                    case int i: Tag(ArchiveTag.Int); writer.Write(i); break;
                    case long l: Tag(ArchiveTag.Long); writer.Write(l); break;
                    case double d: Tag(ArchiveTag.Double); writer.Write(d); break;
                    case float f: Tag(ArchiveTag.Float); writer.Write(f); break;
                    // Only eight value kinds are handled in this stub, and any other value throws,
                    // which Guarded turns into WriteErrorOccured after the count and the earlier
                    // entries are already in the stream. RhinoCommon's ArchivableDictionary also
                    // archives further kinds, such as Point3d and colors.
                    default: throw new InvalidDataException("A dictionary value of type " + item.Value.GetType() + " cannot be archived.");
                }
            }
        }

        private void RawString(string value)
        {
            // -1 marks null, so null and "" read back as they were written.
            if (value == null) { writer.Write(-1); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }

        private void Tag(ArchiveTag tag)
        {
            writer.Write((byte)tag);
        }

        private void Guarded(Action write)
        {
            try
            {
                write();
                writer.Flush();
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is NotSupportedException || e is ObjectDisposedException)
            {
                WriteErrorOccured = true;
            }
        }
    }

    public class BinaryArchiveReader
    {
        private readonly BinaryReader reader;

        public BinaryArchiveReader(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            reader = new BinaryReader(stream, new UTF8Encoding(false), true);
        }

        public bool ReadErrorOccured { get; set; }

        public void Read3dmChunkVersion(out int major, out int minor)
        {
            int a = 0, b = 0;
            Guarded(() => { Expect(ArchiveTag.ChunkVersion); a = reader.ReadInt32(); b = reader.ReadInt32(); });
            major = a;
            minor = b;
        }

        public byte[] ReadByteArray()
        {
            return Guarded(() => { Expect(ArchiveTag.ByteArray); return RawBytes(reader.ReadInt32()); }, new byte[0]);
        }

        public Guid ReadGuid()
        {
            return Guarded(() => { Expect(ArchiveTag.Guid); return new Guid(RawBytes(16)); }, Guid.Empty);
        }

        public string ReadString()
        {
            return Guarded(() => { Expect(ArchiveTag.String); return RawString(); }, null);
        }

        public int ReadInt()
        {
            return Guarded(() => { Expect(ArchiveTag.Int); return reader.ReadInt32(); }, 0);
        }

        public ArchivableDictionary ReadDictionary()
        {
            return Guarded(() => { Expect(ArchiveTag.Dictionary); return RawDictionary(); }, null);
        }

        /// <summary>Reads every value to the end of the stream, whatever its kind, and returns the
        /// dictionaries among them (the host's What lists their keys).</summary>
        internal List<ArchivableDictionary> ReadDictionaries()
        {
            var found = new List<ArchivableDictionary>();
            Guarded(() =>
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    switch ((ArchiveTag)reader.ReadByte())
                    {
                        case ArchiveTag.ChunkVersion: RawBytes(8); break;
                        case ArchiveTag.ByteArray: RawBytes(reader.ReadInt32()); break;
                        case ArchiveTag.Guid: RawBytes(16); break;
                        case ArchiveTag.String: RawString(); break;
                        case ArchiveTag.Int: reader.ReadInt32(); break;
                        case ArchiveTag.Dictionary: found.Add(RawDictionary()); break;
                        default: throw new InvalidDataException("Unknown tag.");
                    }
                }
            });
            return found;
        }

        private ArchivableDictionary RawDictionary()
        {
            int count = reader.ReadInt32();
            if (count < 0) throw new InvalidDataException("Negative dictionary size.");
            var dictionary = new ArchivableDictionary();
            for (int n = 0; n < count; n++)
            {
                string key = RawString() ?? throw new InvalidDataException("Null dictionary key.");
                var tag = (ArchiveTag)reader.ReadByte();
                object value;
                switch (tag)
                {
                    case ArchiveTag.Dictionary: value = RawDictionary(); break;
                    case ArchiveTag.String: value = RawString(); break;
                    case ArchiveTag.Guid: value = new Guid(RawBytes(16)); break;
                    case ArchiveTag.Bool: value = reader.ReadBoolean(); break;
                    case ArchiveTag.Int: value = reader.ReadInt32(); break;
                    case ArchiveTag.Long: value = reader.ReadInt64(); break;
                    case ArchiveTag.Double: value = reader.ReadDouble(); break;
                    case ArchiveTag.Float: value = reader.ReadSingle(); break;
                    default: throw new InvalidDataException("Unknown dictionary value tag " + (byte)tag + ".");
                }
                dictionary.SetValue(key, value);
            }
            return dictionary;
        }

        private string RawString()
        {
            int length = reader.ReadInt32();
            if (length == -1) return null;
            return Encoding.UTF8.GetString(RawBytes(length));
        }

        private byte[] RawBytes(int length)
        {
            if (length < 0) throw new InvalidDataException("Negative length.");
            byte[] bytes = reader.ReadBytes(length);
            if (bytes.Length != length) throw new EndOfStreamException();
            return bytes;
        }

        private void Expect(ArchiveTag tag)
        {
            byte found = reader.ReadByte();
            if (found != (byte)tag)
                throw new InvalidDataException("Expected " + tag + " in the archive, found tag " + found + ".");
        }

        private void Guarded(Action read)
        {
            Guarded<object>(() => { read(); return null; }, null);
        }

        private T Guarded<T>(Func<T> read, T fallback)
        {
            try
            {
                return read();
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ArgumentException || e is ObjectDisposedException)
            {
                ReadErrorOccured = true;
                return fallback;
            }
        }
    }
}
