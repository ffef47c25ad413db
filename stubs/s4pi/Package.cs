// Stand-in for the s4pi library (s4pi.Package): a DBPF 2.1 package read into memory and written back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using s4pi.Interfaces;

namespace s4pi.Package
{
    public class Package
    {
        const ushort Zlib = 0x5A42;

        /// <summary>
        /// One index entry. Raw holds the bytes as stored in the file (compressed when RawCompression
        /// is Zlib); MemSize is the uncompressed size.
        /// </summary>
        class Entry : IResourceIndexEntry
        {
            public uint ResourceType { get; set; }
            public uint ResourceGroup { get; set; }
            public ulong Instance { get; set; }
            public ushort Compressed { get; set; }
            public byte[] Raw;
            public ushort RawCompression;
            public uint MemSize;
        }

        readonly List<IResourceIndexEntry> index = new List<IResourceIndexEntry>();
        string path;

        public static Package NewPackage(int APIversion)
        {
            return new Package();
        }

        /// <summary>
        /// Reads the whole file into memory, so the file is not kept open. Throws when it is not a
        /// DBPF package.
        /// </summary>
        public static Package OpenPackage(int APIversion, string packagePath, bool readwrite)
        {
            byte[] file = File.ReadAllBytes(packagePath);
            if (file.Length < 96 || file[0] != 'D' || file[1] != 'B' || file[2] != 'P' || file[3] != 'F')
                throw new InvalidDataException("Not a DBPF package: " + packagePath);
            Package package = new Package { path = packagePath };
            BinaryReader r = new BinaryReader(new MemoryStream(file));
            r.BaseStream.Position = 36;
            uint count = r.ReadUInt32();
            r.BaseStream.Position = 64;
            uint indexPos = r.ReadUInt32();
            if (indexPos == 0)
            {
                r.BaseStream.Position = 40;
                indexPos = r.ReadUInt32();
            }
            if (count == 0)
                return package;

            r.BaseStream.Position = indexPos;
            uint flags = r.ReadUInt32();
            uint constType = (flags & 1) != 0 ? r.ReadUInt32() : 0;
            uint constGroup = (flags & 2) != 0 ? r.ReadUInt32() : 0;
            uint constInstHigh = (flags & 4) != 0 ? r.ReadUInt32() : 0;
            for (uint i = 0; i < count; i++)
            {
                Entry e = new Entry();
                e.ResourceType = (flags & 1) != 0 ? constType : r.ReadUInt32();
                e.ResourceGroup = (flags & 2) != 0 ? constGroup : r.ReadUInt32();
                ulong high = (flags & 4) != 0 ? constInstHigh : r.ReadUInt32();
                e.Instance = (high << 32) | r.ReadUInt32();
                uint pos = r.ReadUInt32();
                uint size = r.ReadUInt32() & 0x7FFFFFFF;
                e.MemSize = r.ReadUInt32();
                e.Compressed = e.RawCompression = r.ReadUInt16();
                r.ReadUInt16();
                e.Raw = new byte[size];
                Array.Copy(file, pos, e.Raw, 0, size);
                package.index.Add(e);
            }
            return package;
        }

        public IResourceIndexEntry Find(Predicate<IResourceIndexEntry> match)
        {
            return index.Find(match);
        }

        public List<IResourceIndexEntry> FindAll(Predicate<IResourceIndexEntry> match)
        {
            return index.FindAll(match);
        }

        /// <summary>
        /// A new MemoryStream, at position 0, of the resource's uncompressed bytes.
        /// </summary>
        public Stream GetResource(IResourceIndexEntry rie)
        {
            return new MemoryStream(Data((Entry)rie), false);
        }

        /// <summary>
        /// Reads stream from its position to the end as the new resource. Returns null, adding
        /// nothing, when rejectDups is set and the key is already in the index.
        /// </summary>
        public IResourceIndexEntry AddResource(IResourceKey rk, Stream stream, bool rejectDups)
        {
            if (rejectDups && Find(e => e.ResourceType == rk.ResourceType && e.ResourceGroup == rk.ResourceGroup && e.Instance == rk.Instance) != null)
                return null;
            Entry entry = new Entry { ResourceType = rk.ResourceType, ResourceGroup = rk.ResourceGroup, Instance = rk.Instance };
            SetData(entry, ReadAll(stream));
            index.Add(entry);
            return entry;
        }

        public void ReplaceResource(IResourceIndexEntry rie, IResource res)
        {
            SetData((Entry)rie, ReadAll(res.Stream));
        }

        public void DeleteResource(IResourceIndexEntry rie)
        {
            index.Remove(rie);
        }

        public void SavePackage()
        {
            SaveAs(path);
        }

        /// <summary>
        /// Writes header, resource data and index (flags 0, so every field per entry); path then
        /// becomes the package's file.
        /// </summary>
        public void SaveAs(string path)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(new byte[96]);
            List<byte[]> stored = new List<byte[]>();
            List<uint> positions = new List<uint>();
            List<ushort> compressions = new List<ushort>();
            foreach (Entry e in index)
            {
                byte[] raw = e.Raw;
                ushort compression = e.RawCompression;
                if (e.Compressed != e.RawCompression)
                {
                    raw = Data(e);
                    compression = 0;
                    if (e.Compressed == Zlib)
                    {
                        raw = Deflate(raw);
                        compression = Zlib;
                    }
                }
                positions.Add((uint)ms.Position);
                stored.Add(raw);
                compressions.Add(compression);
                w.Write(raw);
            }

            uint indexPos = (uint)ms.Position;
            w.Write(0u);
            for (int i = 0; i < index.Count; i++)
            {
                Entry e = (Entry)index[i];
                w.Write(e.ResourceType);
                w.Write(e.ResourceGroup);
                w.Write((uint)(e.Instance >> 32));
                w.Write((uint)e.Instance);
                w.Write(positions[i]);
                w.Write((uint)stored[i].Length | 0x80000000);
                w.Write(e.MemSize);
                w.Write(compressions[i]);
                w.Write((ushort)1);
            }
            uint indexSize = (uint)ms.Position - indexPos;

            ms.Position = 0;
            w.Write(new[] { (byte)'D', (byte)'B', (byte)'P', (byte)'F' });
            w.Write(2u);
            w.Write(1u);
            ms.Position = 36;
            w.Write((uint)index.Count);
            w.Write(0u);
            w.Write(indexSize);
            ms.Position = 60;
            w.Write(3u);
            w.Write(indexPos);
            File.WriteAllBytes(path, ms.ToArray());
            this.path = path;
        }

        static void SetData(Entry e, byte[] data)
        {
            e.Raw = data;
            e.RawCompression = 0;
            e.MemSize = (uint)data.Length;
        }

        static byte[] ReadAll(Stream s)
        {
            MemoryStream ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// The uncompressed bytes of an entry.
        /// </summary>
        static byte[] Data(Entry e)
        {
            if (e.RawCompression == 0)
                return e.Raw;
            // Only stored data and zlib (0x5A42) are read here, and any other compression code
            // throws. s4pi also expands the game's internal 0xFFFF compression.
            if (e.RawCompression != Zlib)
                throw new NotSupportedException("Unsupported compression 0x" + e.RawCompression.ToString("X4"));
            MemoryStream output = new MemoryStream((int)e.MemSize);
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(e.Raw, 2, e.Raw.Length - 2), CompressionMode.Decompress))
            {
                inflate.CopyTo(output);
            }
            return output.ToArray();
        }

        /// <summary>
        /// zlib: 2-byte header 0x78 0x9C, raw deflate, big-endian Adler-32 of the input.
        /// </summary>
        static byte[] Deflate(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x9C);
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            uint adler = (b << 16) | a;
            output.WriteByte((byte)(adler >> 24));
            output.WriteByte((byte)(adler >> 16));
            output.WriteByte((byte)(adler >> 8));
            output.WriteByte((byte)adler);
            return output.ToArray();
        }
    }
}
