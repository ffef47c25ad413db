// Stand-in for the Xmods.DataLib library: only the members TS4SoundTool calls.
using System.Text;

namespace Xmods.DataLib
{
    public static class FNVhash
    {
        /// <summary>
        /// 64-bit FNV-1 of the lower-cased string's UTF-8 bytes.
        /// </summary>
        public static ulong FNV64(string s)
        {
            ulong hash = 0xCBF29CE484222325;
            foreach (byte b in Encoding.UTF8.GetBytes(s.ToLowerInvariant()))
            {
                hash *= 0x100000001B3;
                hash ^= b;
            }
            return hash;
        }
    }

    public class TGI
    {
        public uint Type { get; set; }
        public uint Group { get; set; }
        public ulong Instance { get; set; }

        public TGI(uint type, uint group, ulong instance)
        {
            Type = type;
            Group = group;
            Instance = instance;
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;
    }
}
