// Stand-in for ealayer3.exe, the EA Layer 3 encoder/decoder that TS4SoundTool runs.
//   -E in.mp3 [in2.mp3 ...] [--single-block] -b- -o out
//       Repacks the granules of MPEG-1/2/2.5 Layer III files into one codec-5 single-block
//       stream (the layout AUD.ReadSingleBlock reads); several inputs are interleaved frame by
//       frame. With or without --single-block the same format is written.
//   in [-s N] -m|-w -b- -o out
//       Takes stream N (1-based) of a single-block or headerless (.sns) stream and writes it as
//       standard MP3 frames (-m) or decodes those frames with NLayer into a 16-bit WAV (-w).
// Errors go to stderr as one line and give exit code 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EALayer3
{
    class Granule
    {
        public int Ver, Rate, Mode, Ext, Index, Channels, Bits;
        public int[] Scfsi, Size;
        public uint[] Side0, Side1;
        public byte[] Data; // main data of all channels, MSB first, Bits long

        public Granule(int ver, int rate, int mode, int ext, int index)
        {
            Ver = ver; Rate = rate; Mode = mode; Ext = ext; Index = index;
            Channels = mode == 3 ? 1 : 2;
            Scfsi = new int[Channels]; Size = new int[Channels];
            Side0 = new uint[Channels]; Side1 = new uint[Channels];
        }
    }

    class BitReader
    {
        readonly byte[] buf;
        public long Pos; // in bits

        public BitReader(byte[] buf, long bytePos)
        {
            this.buf = buf;
            Pos = bytePos * 8;
        }

        public uint Read(int n)
        {
            uint v = 0;
            while (n > 0)
            {
                if (Pos >> 3 >= buf.Length)
                    throw new EndOfStreamException("unexpected end of data");
                int used = (int)(Pos & 7), take = Math.Min(n, 8 - used);
                v = (v << take) | (uint)((buf[Pos >> 3] >> (8 - used - take)) & ((1 << take) - 1));
                Pos += take;
                n -= take;
            }
            return v;
        }

        public byte[] ReadBits(int bits)
        {
            var w = new BitWriter();
            for (; bits > 0; bits -= 8)
                w.Write(Read(Math.Min(8, bits)), Math.Min(8, bits));
            return w.ToArray();
        }

        public void Align()
        {
            Pos = (Pos + 7) & ~7L;
        }
    }

    class BitWriter
    {
        readonly MemoryStream output = new MemoryStream();
        ulong acc;
        int pending;

        public void Write(uint value, int n)
        {
            acc = (acc << n) | (value & ((1UL << n) - 1));
            for (pending += n; pending >= 8; pending -= 8)
                output.WriteByte((byte)(acc >> (pending - 8)));
        }

        public void WriteBits(byte[] data, int bits)
        {
            for (int i = 0; bits > 0; i++, bits -= 8)
                Write((uint)data[i] >> (8 - Math.Min(8, bits)), Math.Min(8, bits));
        }

        public void Align()
        {
            if (pending > 0)
                Write(0, 8 - pending);
        }

        public byte[] ToArray()
        {
            Align();
            return output.ToArray();
        }
    }

    /// <summary>One rebuilt MP3 frame (no CRC) as NLayer's frame decoder wants it.</summary>
    class Frame : NLayer.IMpegFrame
    {
        readonly byte[] data;
        readonly BitReader reader;

        public Frame(byte[] frame)
        {
            data = frame;
            reader = new BitReader(frame, 4);
        }

        int Ver => (data[1] >> 3) & 3;
        public int SampleRateIndex => (data[2] >> 2) & 3;
        public int SampleRate => Program.SampleRate(Ver, SampleRateIndex);
        public int BitRateIndex => data[2] >> 4;
        public int BitRate => Program.Kbps(Ver, BitRateIndex) * 1000;
        public int FrameLength => data.Length;
        public NLayer.MpegVersion Version => Ver == 3 ? NLayer.MpegVersion.Version1 : Ver == 2 ? NLayer.MpegVersion.Version2 : NLayer.MpegVersion.Version25;
        public NLayer.MpegLayer Layer => NLayer.MpegLayer.LayerIII;
        public NLayer.MpegChannelMode ChannelMode => (NLayer.MpegChannelMode)(data[3] >> 6);
        public int ChannelModeExtension => (data[3] >> 4) & 3;
        public int SampleCount => Ver == 3 ? 1152 : 576;
        public bool IsCopyrighted => false;
        public bool HasCrc => false;
        public bool IsCorrupted => false;

        public void Reset()
        {
            reader.Pos = 32;
        }

        public int ReadBits(int bitCount)
        {
            return reader.Pos + bitCount > data.Length * 8L ? -1 : (int)reader.Read(bitCount);
        }
    }

    static class Program
    {
        static readonly int[] Kbps1 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
        static readonly int[] Kbps2 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
        static readonly int[] Rates = { 44100, 48000, 32000 };

        public static int SampleRate(int ver, int rate)
        {
            return Rates[rate] >> (ver == 3 ? 0 : ver == 2 ? 1 : 2);
        }

        public static int Kbps(int ver, int index)
        {
            return ver == 3 ? Kbps1[index] : Kbps2[index];
        }

        static int FrameSize(int ver, int rate, int kbpsIndex, int pad)
        {
            return (ver == 3 ? 144000 : 72000) * Kbps(ver, kbpsIndex) / SampleRate(ver, rate) + pad;
        }

        static int SideLength(int ver, int channels)
        {
            return ver == 3 ? (channels == 1 ? 17 : 32) : (channels == 1 ? 9 : 17);
        }

        static uint BE(byte[] b, long pos, int bytes)
        {
            uint v = 0;
            for (int i = 0; i < bytes; i++)
                v = (v << 8) | b[pos + i];
            return v;
        }

        static int Main(string[] args)
        {
            // Started through a path with a backslash, as the program does, Mono does not probe
            // this exe's folder for NLayer.dll.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                System.Reflection.Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(Granule).Assembly.Location.Replace('\\', '/')), new System.Reflection.AssemblyName(e.Name).Name + ".dll"));
            try
            {
                bool encode = false;
                int stream = 1;
                string mode = null, output = null;
                var inputs = new List<string>();
                string Next(int i) => i < args.Length ? args[i] : throw new ArgumentException(args[i - 1] + " needs a value");
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-E": encode = true; break;
                        case "--single-block": case "-b-": break;
                        case "-m": case "-w": mode = args[i]; break;
                        case "-o": output = Next(++i); break;
                        case "-s":
                            if (!int.TryParse(Next(++i), out stream))
                                throw new ArgumentException("-s needs a stream number");
                            break;
                        default:
                            if (args[i].StartsWith("-"))
                                throw new ArgumentException("unknown option " + args[i]);
                            inputs.Add(args[i]);
                            break;
                    }
                }
                if (output == null || inputs.Count == 0 || (!encode && (mode == null || inputs.Count > 1)))
                    throw new ArgumentException("usage: -E in.mp3 [...] -o out | in [-s N] -m|-w -o out");
                File.WriteAllBytes(output, encode ? Encode(inputs) : Decode(inputs[0], stream, mode == "-w"));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ealayer3: " + e.Message.Replace('\n', ' ').Replace('\r', ' '));
                return 1;
            }
        }

        // ---- encoding ----

        static void ReadSide(BitReader r, Granule g, int c)
        {
            g.Size[c] = (int)r.Read(12);
            g.Side0[c] = r.Read(32);
            g.Side1[c] = r.Read(g.Ver == 3 ? 15 : 19);
        }

        static void WriteSide(BitWriter w, Granule g, int c)
        {
            w.Write((uint)g.Size[c], 12);
            w.Write(g.Side0[c], 32);
            w.Write(g.Side1[c], g.Ver == 3 ? 15 : 19);
        }

        /// <summary>Returns the granules of each audio frame, main data resolved.</summary>
        static List<Granule[]> ReadMp3(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            int pos = 0, end = b.Length, ver0 = -1, rate0 = -1;
            if (end >= 10 && b[0] == 'I' && b[1] == 'D' && b[2] == '3')
                pos = 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]) + ((b[5] & 0x10) != 0 ? 10 : 0);
            if (end - pos >= 128 && Encoding.ASCII.GetString(b, end - 128, 3) == "TAG")
                end -= 128;
            var frames = new List<Granule[]>();
            var starts = new List<long>();
            var main = new MemoryStream();
            while (pos + 4 <= end)
            {
                int ver = (b[pos + 1] >> 3) & 3, kbps = b[pos + 2] >> 4, rate = (b[pos + 2] >> 2) & 3;
                if (b[pos] != 0xFF || (b[pos + 1] & 0xE6) != 0xE2 || ver == 1 || kbps == 0 || kbps == 15
                    || rate == 3 || (ver0 >= 0 && (ver != ver0 || rate != rate0)))
                {
                    pos++;
                    continue;
                }
                int len = FrameSize(ver, rate, kbps, (b[pos + 2] >> 1) & 1);
                if (pos + len > end)
                    break;
                if (ver0 < 0 && pos + len < end && b[pos + len] != 0xFF) // a first frame must be followed by another
                {
                    pos++;
                    continue;
                }
                int chmode = b[pos + 3] >> 6, ext = (b[pos + 3] >> 4) & 3, channels = chmode == 3 ? 1 : 2;
                int side = pos + 4 + ((b[pos + 1] & 1) == 0 ? 2 : 0), data = side + SideLength(ver, channels);
                bool first = ver0 < 0;
                ver0 = ver;
                rate0 = rate;
                string tag = Encoding.ASCII.GetString(b, data, 4);
                if (first && (tag == "Xing" || tag == "Info" || Encoding.ASCII.GetString(b, pos + 36, 4) == "VBRI"))
                {
                    pos += len;
                    continue;
                }
                var r = new BitReader(b, side);
                long start = main.Length - r.Read(ver == 3 ? 9 : 8);
                r.Read(ver == 3 ? (channels == 1 ? 5 : 3) : channels);
                var scfsi = new int[channels];
                for (int c = 0; c < channels && ver == 3; c++)
                    scfsi[c] = (int)r.Read(4);
                var grs = new Granule[ver == 3 ? 2 : 1];
                for (int gi = 0; gi < grs.Length; gi++)
                {
                    grs[gi] = new Granule(ver, rate, chmode, ext, gi);
                    if (gi == 1)
                        grs[gi].Scfsi = scfsi;
                    for (int c = 0; c < channels; c++)
                        ReadSide(r, grs[gi], c);
                }
                main.Write(b, data, pos + len - data);
                if (start >= 0) // data reaching back before the first frame cannot be resolved
                {
                    frames.Add(grs);
                    starts.Add(start);
                }
                pos += len;
            }
            byte[] m = main.ToArray();
            for (int f = 0; f < frames.Count; f++)
            {
                var r = new BitReader(m, starts[f]);
                foreach (Granule g in frames[f])
                {
                    g.Bits = g.Size.Sum();
                    g.Data = r.ReadBits(g.Bits);
                }
            }
            if (frames.Count == 0)
                throw new InvalidDataException("no MPEG Layer III frames in " + path);
            return frames;
        }

        static byte[] Encode(List<string> paths)
        {
            var inputs = paths.Select(ReadMp3).ToList();
            Granule g0 = inputs[0][0][0];
            if (inputs.Any(x => x[0][0].Ver != g0.Ver || x[0][0].Rate != g0.Rate || x[0][0].Channels != g0.Channels))
                throw new InvalidDataException("inputs differ in MPEG version, sample rate or channels");
            int frames = inputs.Min(x => x.Count), perFrame = g0.Ver == 3 ? 2 : 1;
            var w = new BitWriter();
            for (int f = 0; f < frames; f++)
            {
                for (int gi = 0; gi < perFrame; gi++)
                {
                    foreach (var input in inputs)
                    {
                        Granule g = input[f][gi];
                        w.Write(0, 8);
                        w.Write((uint)g.Ver, 2);
                        w.Write((uint)g.Rate, 2);
                        w.Write((uint)g.Mode, 2);
                        w.Write((uint)g.Ext, 2);
                        w.Write((uint)g.Index, 1);
                        for (int c = 0; c < g.Channels && g.Index == 1 && g.Ver == 3; c++)
                            w.Write((uint)g.Scfsi[c], 4);
                        for (int c = 0; c < g.Channels; c++)
                            WriteSide(w, g, c);
                        w.WriteBits(g.Data, g.Bits);
                        w.Align();
                    }
                }
            }
            byte[] data = w.ToArray();
            uint samples = (uint)(frames * perFrame * 576);
            int channels = inputs.Count * g0.Channels;
            var o = new MemoryStream();
            o.WriteByte(5);
            o.WriteByte((byte)((channels - 1) << 2));
            o.Write(BitConverter.GetBytes((ushort)SampleRate(g0.Ver, g0.Rate)).Reverse().ToArray(), 0, 2);
            foreach (uint v in new uint[] { samples, 8 + (uint)data.Length, samples })
                o.Write(BitConverter.GetBytes(v).Reverse().ToArray(), 0, 4);
            o.Write(data, 0, data.Length);
            return o.ToArray();
        }

        // ---- decoding ----

        /// <summary>Reads one granule; returns null for the all-zero end mark of a headerless block.</summary>
        static Granule ReadGranule(BitReader r, bool headerless)
        {
            uint mark = r.Read(8);
            int ver = (int)r.Read(2), rate = (int)r.Read(2), chmode = (int)r.Read(2), ext = (int)r.Read(2), index = (int)r.Read(1);
            if (headerless && (ver | rate | chmode | ext | index) == 0)
            {
                r.Align();
                return null;
            }
            var g = new Granule(ver, rate, chmode, ext, index);
            for (int c = 0; c < g.Channels && index == 1 && ver == 3; c++)
                g.Scfsi[c] = (int)r.Read(4);
            for (int c = 0; c < g.Channels; c++)
                ReadSide(r, g, c);
            g.Bits = g.Size.Sum();
            g.Data = r.ReadBits(g.Bits);
            r.Align();
            if (mark == 0xEE) // uncompressed tail: count, offset, count x channels 16-bit samples
            {
                long count = r.Read(32);
                r.Read(32);
                r.Pos += count * g.Channels * 16;
            }
            return g;
        }

        static byte[] Decode(string path, int stream, bool wav)
        {
            byte[] b = File.ReadAllBytes(path);
            var gs = new List<Granule>();
            long total = 0;
            int streams = 1;
            if (b.Length > 0 && (b[0] == 0x00 || b[0] == 0x80))
            {
                for (long pos = 0; pos + 8 <= b.Length;)
                {
                    uint flags = BE(b, pos, 2), end = (uint)pos + BE(b, pos + 2, 2);
                    var r = new BitReader(b, pos + 8);
                    while (r.Pos < Math.Min(end, b.Length) * 8L)
                    {
                        Granule g = ReadGranule(r, true);
                        if (g == null)
                            break;
                        gs.Add(g);
                    }
                    if ((flags & 0x8000) != 0 || end < pos + 8)
                        break;
                    pos = Math.Max(end, r.Pos / 8);
                }
                if (gs.Count > 0 && gs[0].Ver == 3)
                    streams = gs.TakeWhile(g => g.Index == 0).Count();
            }
            else if (b.Length >= 8 && b[0] == 5)
            {
                total = BE(b, 4, 4) & 0x0FFFFFFF;
                long pos = 8;
                if (b.Length > 16)
                {
                    if ((b[4] & 0x20) != 0)
                        pos = BE(b, 8, 4) != 0 ? BE(b, 12, 4) + 12 : 12;
                    pos += 8;
                }
                var r = new BitReader(b, pos);
                while (r.Pos < b.Length * 8L)
                    gs.Add(ReadGranule(r, false));
                if (gs.Count > 0)
                    streams = Math.Max(1, ((b[1] >> 2) + 1) / gs[0].Channels);
            }
            else
                throw new InvalidDataException(b.Length == 0 ? "empty file " + path : "unsupported codec " + b[0]);
            if (gs.Count == 0)
                throw new InvalidDataException("no frames in " + path);
            if (stream < 1 || stream > streams)
                throw new ArgumentException("stream " + stream + " not found, the file holds " + streams);
            List<byte[]> frames = BuildMp3(gs.Where((g, i) => i % streams == stream - 1).ToList());
            return wav ? ToWav(frames, total) : frames.SelectMany(f => f).ToArray();
        }

        /// <summary>
        /// Rebuilds MP3 frames. carry[f] is how many bytes of frame f's main data must sit in
        /// earlier frames (main_data_begin), worked out backwards from the largest frame size;
        /// each frame then gets the smallest bitrate that holds the rest.
        /// </summary>
        static List<byte[]> BuildMp3(List<Granule> gs)
        {
            Granule h = gs[0];
            int per = h.Ver == 3 ? 2 : 1, n = gs.Count / per, side = SideLength(h.Ver, h.Channels);
            if (n == 0)
                throw new InvalidDataException("no complete frame");
            var data = new byte[n][];
            for (int f = 0; f < n; f++)
            {
                var w = new BitWriter();
                for (int gi = 0; gi < per; gi++)
                    w.WriteBits(gs[f * per + gi].Data, gs[f * per + gi].Bits);
                data[f] = w.ToArray();
            }
            int maxBegin = h.Ver == 3 ? 511 : 255, room = FrameSize(h.Ver, h.Rate, 14, 1) - 4 - side;
            var carry = new int[n + 1];
            for (int f = n - 1; f >= 0; f--)
            {
                carry[f] = Math.Max(0, data[f].Length + carry[f + 1] - room);
                if (carry[f] > maxBegin || (f == 0 && carry[0] > 0))
                    throw new InvalidDataException("granule data too large for MP3 frames");
            }
            var code = new int[n];  // bitrate index * 2 + padding
            var start = new int[n + 1];
            for (int f = 0; f < n; f++)
            {
                int need = data[f].Length - carry[f] + carry[f + 1];
                code[f] = 2;
                while (FrameSize(h.Ver, h.Rate, code[f] / 2, code[f] % 2) - 4 - side < need)
                    code[f]++;
                start[f + 1] = start[f] + FrameSize(h.Ver, h.Rate, code[f] / 2, code[f] % 2) - 4 - side;
            }
            var area = new byte[start[n]];
            for (int f = 0; f < n; f++)
                Array.Copy(data[f], 0, area, start[f] - carry[f], data[f].Length);
            var frames = new List<byte[]>();
            for (int f = 0; f < n; f++)
            {
                var o = new BitWriter();
                Granule g0 = gs[f * per], last = gs[f * per + per - 1];
                o.Write(0x7FF, 11); // sync
                o.Write((uint)g0.Ver, 2);
                o.Write(3, 3); // layer III, no CRC
                o.Write((uint)code[f] / 2, 4);
                o.Write((uint)g0.Rate, 2);
                o.Write((uint)code[f] % 2 << 1, 2); // padding, private bit
                o.Write((uint)g0.Mode, 2);
                o.Write((uint)g0.Ext, 2);
                o.Write(0, 4);
                o.Write((uint)carry[f], h.Ver == 3 ? 9 : 8);
                o.Write(0, h.Ver == 3 ? (h.Channels == 1 ? 5 : 3) : h.Channels);
                for (int c = 0; c < h.Channels && h.Ver == 3; c++)
                    o.Write((uint)last.Scfsi[c], 4);
                for (int gi = 0; gi < per; gi++)
                    for (int c = 0; c < h.Channels; c++)
                        WriteSide(o, gs[f * per + gi], c);
                for (int i = start[f]; i < start[f + 1]; i++)
                    o.Write(area[i], 8);
                frames.Add(o.ToArray());
            }
            return frames;
        }

        /// <summary>
        /// Decodes the frames with NLayer's frame decoder. (NLayer 1.14.0's MpegFile computes
        /// MPEG-2/2.5 frame lengths as if they held 1152 samples, so it is not used.)
        /// </summary>
        static byte[] ToWav(List<byte[]> frames, long total)
        {
            var pcm = new MemoryStream();
            var decoder = new NLayer.MpegFrameDecoder();
            var buf = new float[2304];
            var first = new Frame(frames[0]);
            int channels = first.ChannelMode == NLayer.MpegChannelMode.Mono ? 1 : 2, rate = first.SampleRate;
            long limit = total > 0 ? total * channels * 2 : long.MaxValue; // header sample count
            foreach (byte[] frame in frames)
            {
                int got = decoder.DecodeFrame(new Frame(frame), buf, 0);
                for (int i = 0; i < got && pcm.Length < limit; i++)
                {
                    short v = (short)Math.Max(-32768, Math.Min(32767, Math.Round(buf[i] * 32767)));
                    pcm.WriteByte((byte)v);
                    pcm.WriteByte((byte)(v >> 8));
                }
            }
            var o = new MemoryStream();
            var bw = new BinaryWriter(o);
            bw.Write(Encoding.ASCII.GetBytes("RIFF"));
            bw.Write((int)(36 + pcm.Length));
            bw.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            bw.Write(16);
            bw.Write((short)1);
            bw.Write((short)channels);
            bw.Write(rate);
            bw.Write(rate * channels * 2);
            bw.Write((short)(channels * 2));
            bw.Write((short)16);
            bw.Write(Encoding.ASCII.GetBytes("data"));
            bw.Write((int)pcm.Length);
            pcm.WriteTo(o);
            return o.ToArray();
        }
    }
}
