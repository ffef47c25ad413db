// Stand-in for the s4pi library (s4pi.Interfaces): only the members TS4SoundTool calls.
using System;
using System.IO;

namespace s4pi.Interfaces
{
    public interface IResourceKey
    {
        uint ResourceType { get; set; }
        uint ResourceGroup { get; set; }
        ulong Instance { get; set; }
    }

    /// <summary>
    /// An index entry of a package. Compressed is 0x5A42 for zlib, 0 for stored.
    /// </summary>
    public interface IResourceIndexEntry : IResourceKey
    {
        ushort Compressed { get; set; }
    }

    public interface IResource
    {
        Stream Stream { get; }
    }

    public abstract class AResource : IResource
    {
        protected Stream stream;

        protected AResource(int APIversion, Stream s)
        {
            stream = s;
        }

        public abstract int RecommendedApiVersion { get; }

        protected abstract Stream UnParse();

        /// <summary>
        /// The resource's data, positioned at 0.
        /// </summary>
        public Stream Stream
        {
            get
            {
                Stream s = UnParse();
                s.Position = 0;
                return s;
            }
        }
    }

    public class TGIBlock : IResourceKey
    {
        public uint ResourceType { get; set; }
        public uint ResourceGroup { get; set; }
        public ulong Instance { get; set; }

        /// <summary>
        /// handler is accepted for the original signature and ignored.
        /// </summary>
        public TGIBlock(int APIversion, EventHandler handler, uint resourceType, uint resourceGroup, ulong instance)
        {
            ResourceType = resourceType;
            ResourceGroup = resourceGroup;
            Instance = instance;
        }
    }
}
