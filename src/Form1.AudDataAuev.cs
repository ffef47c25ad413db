/*
 * Converts between in-memory objects and several binary resource layouts. AUD's ReadHeaderless
 * splits a headerless audio stream into blocks and bit-packed granules, using BitReader for the
 * sub-byte fields. WriteHeaderless and WriteSingleBlock re-encode those granules with BitWriter,
 * WriteHeaderlessSingleBlock emits a short header, and WriteFile picks among them by ResourceType.
 * The readers and writers share AUD's fields (granule list, sample rate, totals), so a headerless
 * write re-emits what ReadHeaderless stored. DATA parses a table resource in one constructor pass
 * (header, table entries, schemas with columns, names, then aligned row values), and AUEV collects
 * hash-prefixed strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        public partial class AUD
        {
            /// <summary>
            /// Holds one block of codec 4 audio as two byte arrays; WriteSingleBlock writes
            /// XAS_Header then XAS_Data verbatim, with no parsing and no added length fields.
            /// </summary>
            public class XAS_Block
            {
                public byte[] XAS_Header;
                public byte[] XAS_Data;
            }
            /// <summary>
            /// One bit-packed granule from a headerless stream, plus a copy of its enclosing block
            /// header, so WriteHeaderless can rebuild the block layout by noticing when Block
            /// changes between consecutive granules.
            /// </summary>
            public class Granule
            {
                /// <summary>
                /// Block number taken from the AUD counter while parsing; consecutive granules with
                /// equal values belong under one block header.
                /// </summary>
                public uint Block;

                /// <summary>
                /// Flags, BlockSize and Samples repeat the enclosing block's 8-byte header in every
                /// granule of that block; writers emit them once per block.
                /// </summary>
                public ushort Flags;
                public ushort BlockSize;
                public uint Samples;

                /// <summary>
                /// First 8 bits of the granule. The reader loads trailing uncompressed samples only
                /// when this equals 0xEE, while both writers emit the count, offset and samples
                /// whenever it is non-zero.
                /// </summary>
                public byte UncompressedSamples;
                public byte MPEGversion;
                public byte MPEGsampleRateIndex;
                public byte MPEGchannelMode;
                public byte MPEGmodeExtension;
                /// <summary>
                /// 0 for the terminator granule, 1 when the channel mode equals MPEG mono,
                /// otherwise 2; it sizes channelInfo and multiplies UncCount.
                /// </summary>
                public int MPEGchannels;
                /// <summary>
                /// One-bit field; combined with MPEG1, a value of 1 adds a 4-bit Scfsi per channel
                /// ahead of the side info.
                /// </summary>
                public byte Index;
                public ChannelInfo[] channelInfo;
                /// <summary>
                /// Frame bits packed 8 per byte in read order; when the total is not a multiple of
                /// 8 the last byte holds the remainder in its low bits. Writers read it from its
                /// current position, which ReadHeaderless leaves at 0.
                /// </summary>
                public MemoryStream Data;
                public int UncCount;
                public int UncOffset;
                /// <summary>
                /// UncCount * MPEGchannels 16-bit values, read and written little-endian through
                /// BinaryReader/BinaryWriter, unlike the big-endian count and offset before them.
                /// </summary>
                public ushort[] UncData;
            }
            /// <summary>
            /// Per-channel side information; the widths in the trailing comments must match between
            /// ReadHeaderless and both writers.
            /// </summary>
            public struct ChannelInfo
            {
                public uint Scfsi; //4bits
                /// <summary>
                /// Number of frame-data bits this channel contributes; the channel sizes are summed
                /// to know how many bits follow the side info.
                /// </summary>
                public int Size; //12bits
                public uint SideInfo0; //32bits
                public uint SideInfo1; //15/19bits
            }
            /// <summary>
            /// Reads bit fields most significant bit first, pulling whole bytes from the stream on
            /// demand, so the stream position runs ahead of the consumed bits by less than one
            /// byte.
            /// </summary>
            public class BitReader
            {
                private Stream stream;
                public Stream BaseStream
                {
                    get { return stream; }
                }
                /// <summary>
                /// Bit buffer whose low InBuffer bits are unread; higher bits are stale and masked
                /// off in Read. At most bitCount + 7 bits are held, so a 32-bit read fits.
                /// </summary>
                ulong readData = 0;
                int InBuffer = 0;

                public BitReader(Stream stream)
                {
                    this.stream = stream;
                }

                /// <summary>
                /// Appends whole bytes at the low end until at least bitCount unread bits are
                /// buffered; for example, with 3 bits left, a 12-bit request reads two bytes,
                /// giving 19.
                /// </summary>
                void EnsureData(int bitCount)
                {
                    int toRead = bitCount - InBuffer;
                    while (toRead > 0)
                    {
                        int b = BaseStream.ReadByte();
                        if (b < 0)
                            Align();
                        readData <<= 8;
                        readData |= (uint)b;
                        InBuffer += 8;
                        toRead -= 8;
                    }
                }

                public bool ReadBit()
                {
                    return Read(1) > 0;
                }

                /// <summary>
                /// Takes the oldest bitCount buffered bits by shifting away the InBuffer - bitCount
                /// newer ones and masking. Example: buffer 0xAB with InBuffer 8, Read(3) shifts by
                /// 5 to get 0b101 = 5 and leaves 5 bits. bitCount is 1 to 32; a 32-bit result can
                /// be negative, and callers cast it back to uint.
                /// </summary>
                public int Read(int bitCount)
                {
                    EnsureData(bitCount);
                    int ret = (int)(readData >> (InBuffer - bitCount) & (0xFFFFFFFFu >> (32 - bitCount)));
                    InBuffer -= bitCount;
                    return ret;
                }

                /// <summary>
                /// Drops buffered bits so the next read starts at the next whole byte;
                /// ReadHeaderless relies on this after each granule so BinaryReader reads on the
                /// same stream land on the right byte.
                /// </summary>
                public void Align()
                {
                    InBuffer = 0;
                    readData = 0;
                }
            }
            /// <summary>
            /// Packs bit fields most significant bit first and writes each byte as soon as 8 bits
            /// are complete, so only a partial byte is ever pending; code mixing it with a
            /// BinaryWriter on the same stream calls Align first.
            /// </summary>
            public class BitWriter
            {
                private Stream stream;
                public Stream BaseStream
                {
                    get { return stream; }
                }
                /// <summary>
                /// Pending bits in the low dataLength positions, fewer than 8 between calls.
                /// </summary>
                ulong data = 0;
                int dataLength = 0;

                public BitWriter(Stream stream)
                {
                    this.stream = stream;
                }

                public void WriteBit(bool value)
                {
                    Write(value ? 1 : 0, 1);
                }

                /// <summary>
                /// Appends the low length bits of value (length 1 to 32) and emits complete bytes
                /// from the top. Example: with 101 pending, Write(0x3F, 6) gives the 9 bits
                /// 101111111; 0xBF is written and the single low bit 1 stays pending.
                /// </summary>
                public void Write(int value, int length)
                {
                    data <<= length;
                    data |= (uint)value & (0xFFFFFFFFu >> (32 - length)); // Get the last 'length' bits of value

                    dataLength += length;

                    while (dataLength >= 8)
                    {
                        // Exactly 8 bits is handled apart because the mask below would shift by 32
                        // when dataLength reaches 0, and C# reduces a uint shift count modulo 32,
                        // which would keep every bit instead of none.
                        if (dataLength == 8)
                        {
                            // Store the last 8-bits
                            BaseStream.WriteByte((byte)data);
                            dataLength = 0;
                            data = 0;
                        }
                        else
                        {
                            // write the first eight
                            int diff = dataLength - 8;

                            BaseStream.WriteByte((byte)(data >> diff));

                            dataLength -= 8;
                            // Keeps only the bits not yet written; dataLength is at least 1 here.
                            data &= 0xFFFFFFFFu >> (32 - dataLength);
                        }
                    }
                }

                /// <summary>
                /// Pads the partial byte with zero bits on the right, e.g. pending 101 becomes
                /// 0xA0; does nothing when no bits are pending.
                /// </summary>
                public void Align()
                {
                    // Write out the final data and set the length to 0
                    if (dataLength > 0)
                    {
                        BaseStream.WriteByte((byte)(data << 8 - dataLength));
                        dataLength = 0;
                        data = 0;
                    }
                }
            }
            /// <summary>
            /// Parses from the start into parts, each a run of blocks ending with a block whose
            /// Flags is 0x8000. Granules is recreated per part, so afterwards it holds only the
            /// last part read, when Parts has passed part; Offset records where that part began.
            /// Block headers are 8 bytes (16-bit flags, 16-bit size including the header, 32-bit
            /// sample count), all big-endian.
            /// </summary>
            public void ReadHeaderless(Stream s, int part)
            {
                FileSize = s.Length;
                s.Position = 0;
                BinaryReader br = new BinaryReader(s);
                while ((s.Position < s.Length) && (Parts <= part))
                {
                    Granules = new List<Granule>();
                    Offset = s.Position;
                    // Flags comes from the previous block, so the 0x8000 block is still read in
                    // full before the part ends; Flags is reset to 0 after the part so the next
                    // part's loop can start.
                    while ((s.Position < s.Length) && (Flags != 0x8000))
                    {
                        byte[] FlagsBytes = br.ReadBytes(2);
                        byte[] BlockSizeBytes = br.ReadBytes(2);
                        byte[] SamplesBytes = br.ReadBytes(4);
                        // The header fields are big-endian; reversing puts them in the order
                        // BitConverter expects on a little-endian machine.
                        Array.Reverse(FlagsBytes);
                        Array.Reverse(BlockSizeBytes);
                        Array.Reverse(SamplesBytes);
                        Flags = BitConverter.ToUInt16(FlagsBytes, 0);
                        BlockSize = BitConverter.ToUInt16(BlockSizeBytes, 0);
                        Samples = BitConverter.ToUInt32(SamplesBytes, 0);

                        // BlockSize counts the 8 header bytes already consumed. Example: header at
                        // 0x100 with BlockSize 0x200 gives BlockEnd 0x108 + 0x200 - 8 = 0x300.
                        long BlockEnd = s.Position + BlockSize - 8;
                        // A new reader per block, so no bits buffered in an earlier block carry
                        // over.
                        BitReader bs = new BitReader(s);
                        while ((s.Position < s.Length) && (s.Position < BlockEnd)) // Read all samples until block end
                        {
                            Granule GR = new Granule();
                            GR.Block = Block;
                            GR.Flags = Flags;
                            GR.BlockSize = BlockSize;
                            GR.Samples = Samples;
                            // Granule header is 8+2+2+2+2+1 = 17 bits, read most significant bit
                            // first.
                            GR.UncompressedSamples = (byte)bs.Read(8);
                            GR.MPEGversion = (byte)bs.Read(2);
                            GR.MPEGsampleRateIndex = (byte)bs.Read(2);
                            GR.MPEGchannelMode = (byte)bs.Read(2);
                            GR.MPEGmodeExtension = (byte)bs.Read(2);
                            GR.Index = (byte)bs.Read(1);

                            // All version, rate, mode, extension and Index bits zero marks the
                            // terminator granule; UncompressedSamples is not part of the test. It
                            // is kept with no channels, and the rest of the block is skipped by
                            // the seek after this loop.
                            if ((GR.MPEGversion == 0) && (GR.MPEGsampleRateIndex == 0) && (GR.MPEGchannelMode == 0) && (GR.MPEGmodeExtension == 0) && (GR.Index == 0))
                            {
                                GR.MPEGchannels = 0;
                                Granules.Add(GR);
                                break;
                            }

                            GR.MPEGchannels = (GR.MPEGchannelMode == (int)MPEG.Mode.Mono) ? 1 : 2;

                            // Stream-wide fields are set from granules while SampleRate is still
                            // 0; a version or rate index outside the tables below leaves it 0, so
                            // a later granule sets them again.
                            if (SampleRate == 0)
                            {
                                // ChannelValue becomes 4 for two-channel granules; a mono granule
                                // leaves it unchanged.
                                if (GR.MPEGchannels==2)
                                    ChannelValue = 4;
                                // Each MPEG version sets a different family of rates.
                                if (GR.MPEGversion == (int)MPEG.Version.MPEG1)
                                {
                                    if (GR.MPEGsampleRateIndex == 0) SampleRate = 44100;
                                    else if (GR.MPEGsampleRateIndex == 1) SampleRate = 48000;
                                    else if (GR.MPEGsampleRateIndex == 2) SampleRate = 32000;
                                }
                                else if (GR.MPEGversion == (int)MPEG.Version.MPEG2)
                                {
                                    if (GR.MPEGsampleRateIndex == 0) SampleRate = 22050;
                                    else if (GR.MPEGsampleRateIndex == 1) SampleRate = 24000;
                                    else if (GR.MPEGsampleRateIndex == 2) SampleRate = 16000;
                                }
                                else if (GR.MPEGversion == (int)MPEG.Version.MPEG25)
                                {
                                    if (GR.MPEGsampleRateIndex == 0) SampleRate = 11025;
                                    else if (GR.MPEGsampleRateIndex == 1) SampleRate = 12000;
                                    else if (GR.MPEGsampleRateIndex == 2) SampleRate = 8000;
                                }

                                Reserved = 0x40;
                            }

                            // ChannelInfo is a struct, so the array elements are filled in place
                            // by index.
                            GR.channelInfo = new ChannelInfo[GR.MPEGchannels];
                            if ((GR.Index == 1) && (GR.MPEGversion == (int)MPEG.Version.MPEG1))
                            {
                                for (int i = 0; i < GR.MPEGchannels; i++)
                                {
                                    GR.channelInfo[i].Scfsi = (uint)bs.Read(4);
                                }
                            }

                            // Per channel: 12-bit size, 32 bits, then 15 bits for MPEG1 or 19
                            // otherwise. A stereo MPEG1 granule with Index 1 therefore carries 17
                            // + 2*4 + 2*59 = 143 header bits.
                            for (int i = 0; i < GR.MPEGchannels; i++)
                            {
                                GR.channelInfo[i].Size = bs.Read(12);
                                GR.channelInfo[i].SideInfo0 = (uint)bs.Read(32);
                                if (GR.MPEGversion == (int)MPEG.Version.MPEG1)
                                    GR.channelInfo[i].SideInfo1 = (uint)bs.Read(15);
                                else
                                    GR.channelInfo[i].SideInfo1 = (uint)bs.Read(19);
                            }
                            // Total frame-data bits for all channels, copied into Data 8 at a
                            // time. Example: sizes 100 and 60 give 160 bits, 20 full bytes; 163
                            // bits would end with a byte holding 3 bits at its low end.
                            uint SizeTotal = 0;
                            for (int i = 0; i < GR.MPEGchannels; i++)
                            {
                                SizeTotal += (uint)GR.channelInfo[i].Size;
                            }
                            GR.Data = new MemoryStream(); // Read Frame Data
                            while (SizeTotal != 0)
                            {
                                int ReadCount = Math.Min(8, (int)SizeTotal);
                                int Value = bs.Read(ReadCount);
                                GR.Data.WriteByte((byte)Value);
                                SizeTotal -= (uint)ReadCount;
                            }
                            GR.Data.Position = 0;
                            // Discards the rest of the partial byte so the uncompressed fields or
                            // the next granule start byte-aligned; the BitReader has already moved
                            // the stream past that byte.
                            bs.Align();                            
                            if (GR.UncompressedSamples == 0xEE)
                            {
                                // Big-endian 32-bit count and offset, read straight from the
                                // stream at the byte after the frame data.
                                byte[] UncCountBytes = br.ReadBytes(4);
                                byte[] UncOffsetBytes = br.ReadBytes(4);
                                Array.Reverse(UncCountBytes);
                                Array.Reverse(UncOffsetBytes);
                                GR.UncCount = BitConverter.ToInt32(UncCountBytes, 0);
                                GR.UncOffset = BitConverter.ToInt32(UncOffsetBytes, 0);
                                if (GR.UncCount > 0)
                                {
                                    // Each value takes 2 bytes per channel; the long product
                                    // avoids int overflow, and a count larger than the remaining
                                    // bytes throws before anything is allocated.
                                    if ((long)GR.UncCount * GR.MPEGchannels * 2 > s.Length - s.Position)
                                        throw new InvalidDataException("Uncompressed sample count exceeds the stream size.");
                                    GR.UncData = new ushort[GR.UncCount * GR.MPEGchannels];
                                    for(int i = 0; i < GR.UncCount * GR.MPEGchannels; i++)
                                    {
                                        GR.UncData[i] = br.ReadUInt16();
                                    }
                                }
                            }

                            Granules.Add(GR);
                        }
                        // Skips bytes left between the last granule and BlockEnd, including
                        // everything after a terminator.
                        if (s.Position<BlockEnd)
                            bs.BaseStream.Seek(BlockEnd, SeekOrigin.Begin);

                        // Adds the block header's sample count once per block, not once per
                        // granule.
                        TotalSamples += Samples;
                        Block++;
                    }
                    Flags = 0;
                    Parts++;
                }
            }
            /// <summary>
            /// Dispatches on ResourceType; any other value writes nothing. For the headerless type,
            /// a, when given, receives the separate short header.
            /// </summary>
            public void WriteFile(Stream s, Stream a, bool play)
            {
                if (ResourceType == 0x01A527DB) //singleblocksound
                    WriteSingleBlock(s, play);
                else if (ResourceType == 0x01EEF63A) //headerless
                {
                    WriteHeaderless(s);
                    if (a != null)
                        WriteHeaderlessSingleBlock(a);
                }
            }
            /// <summary>
            /// Writes Codec and ChannelValue, then big-endian SampleRate, TotalSamples,
            /// SingleBlockSize and TotalSamples2, then the audio: raw XAS blocks for codec 4 or
            /// re-encoded granules for codec 5. Any other codec gets the header only, and the byte
            /// width of each header value follows its field's type.
            /// </summary>
            public void WriteSingleBlock(Stream s, bool play)
            {
                BinaryWriter bw = new BinaryWriter(s);

                bw.Write(Codec);
                bw.Write(ChannelValue);
                byte[] SampleRateBytes = BitConverter.GetBytes(SampleRate);
                byte[] TotalSamplesBytes = BitConverter.GetBytes(TotalSamples);
                byte[] SingleBlockSizeBytes = BitConverter.GetBytes(SingleBlockSize);
                byte[] TotalSamples2Bytes = BitConverter.GetBytes(TotalSamples2);
                Array.Reverse(SampleRateBytes);
                Array.Reverse(TotalSamplesBytes);
                Array.Reverse(SingleBlockSizeBytes);
                Array.Reverse(TotalSamples2Bytes);

                // After reversal, TotalSamplesBytes[0] is the most significant byte. Adding 32 sets the
                // loop bit in the first written byte of the sample count.
                if ((isLooped == 1) && (!play))
                    TotalSamplesBytes[0] += 32;

                bw.Write(SampleRateBytes);
                bw.Write(TotalSamplesBytes);
                // With the loop bit set, a 4-byte zero int follows the sample count; play mode
                // skips both, giving an unlooped header.
                if ((isLooped == 1) && (!play))
                    bw.Write(0);

                bw.Write(SingleBlockSizeBytes);
                bw.Write(TotalSamples2Bytes);

                if (Codec == 4)
                {
                    foreach (XAS_Block X in XAS_Blocks)
                    {
                        bw.Write(X.XAS_Header);
                        bw.Write(X.XAS_Data);
                    }
                }
                else if (Codec == 5)
                {
                    // The bit fields go through the same stream as bw, and each granule ends with
                    // Align so the BinaryWriter writes that follow start on a byte boundary. The
                    // field order mirrors ReadHeaderless.
                    BitWriter bs = new BitWriter(s);
                    foreach (Granule GR in Granules)
                    {
                        bs.Write(GR.UncompressedSamples, 8);
                        bs.Write(GR.MPEGversion, 2);
                        bs.Write(GR.MPEGsampleRateIndex, 2);
                        bs.Write(GR.MPEGchannelMode, 2);
                        bs.Write(GR.MPEGmodeExtension, 2);
                        bs.Write(GR.Index, 1);


                        if ((GR.Index == 1) && (GR.MPEGversion == (int)MPEG.Version.MPEG1))
                        {
                            for (int i = 0; i < GR.MPEGchannels; i++)
                            {
                                bs.Write((int)GR.channelInfo[i].Scfsi, 4);
                            }
                        }

                        for (int i = 0; i < GR.MPEGchannels; i++)
                        {
                            bs.Write(GR.channelInfo[i].Size, 12);
                            bs.Write((int)GR.channelInfo[i].SideInfo0, 32);
                            if (GR.MPEGversion == (int)MPEG.Version.MPEG1)
                                bs.Write((int)GR.channelInfo[i].SideInfo1, 15);
                            else
                                bs.Write((int)GR.channelInfo[i].SideInfo1, 19);
                        }
                        uint SizeTotal = 0;
                        for (int i = 0; i < GR.MPEGchannels; i++)
                        {
                            SizeTotal += (uint)GR.channelInfo[i].Size;
                        }
                        // Writes the frame bits back in the chunks they were read in: 8 bits from
                        // each byte, then the remainder from the low bits of the last byte. Data
                        // must be at position 0, so writing the same granules a second time reads
                        // from the end.
                        while (SizeTotal != 0) //Write Frame Data
                        {
                            int ReadCount = Math.Min(8, (int)SizeTotal);
                            int Value = GR.Data.ReadByte();
                            bs.Write(Value, ReadCount);
                            SizeTotal -= (uint)ReadCount;
                        }
                        bs.Align();
                        // Count and offset go out big-endian and the samples little-endian,
                        // matching how ReadHeaderless reads them.
                        if (GR.UncompressedSamples != 0)
                        {
                            byte[] UncCountBytes = BitConverter.GetBytes(GR.UncCount);
                            byte[] UncOffsetBytes = BitConverter.GetBytes(GR.UncOffset);
                            Array.Reverse(UncCountBytes);
                            Array.Reverse(UncOffsetBytes);
                            bw.Write(UncCountBytes);
                            bw.Write(UncOffsetBytes);
                            for (int i = 0; i < GR.UncCount * GR.MPEGchannels; i++)
                            {
                                bw.Write(GR.UncData[i]);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Rebuilds a headerless stream from Granules: an 8-byte big-endian block header
            /// whenever Block differs from the previous granule's, then each granule's bits, then
            /// zero padding up to FileSize. Headers reuse the stored values, so BlockSize is not
            /// recomputed from the bytes written.
            /// </summary>
            public void WriteHeaderless(Stream s)
            {
                // Starting at uint.MaxValue makes the first granule get a header, unless its Block
                // is uint.MaxValue itself.
                uint PrevBlock = uint.MaxValue;
                BinaryWriter bw = new BinaryWriter(s);
                BitWriter bs = new BitWriter(s);
                foreach (Granule GR in Granules)
                {
                    if (GR.Block != PrevBlock)
                    {
                        byte[] FlagsBytes = BitConverter.GetBytes(GR.Flags);
                        byte[] BlockSizeBytes = BitConverter.GetBytes(GR.BlockSize);
                        byte[] SamplesBytes = BitConverter.GetBytes(GR.Samples);
                        Array.Reverse(FlagsBytes);
                        Array.Reverse(BlockSizeBytes);
                        Array.Reverse(SamplesBytes);
                        bw.Write(FlagsBytes);
                        bw.Write(BlockSizeBytes);
                        bw.Write(SamplesBytes);
                    }

                    bs.Write(GR.UncompressedSamples, 8);
                    bs.Write(GR.MPEGversion, 2);
                    bs.Write(GR.MPEGsampleRateIndex, 2);
                    bs.Write(GR.MPEGchannelMode, 2);
                    bs.Write(GR.MPEGmodeExtension, 2);
                    bs.Write(GR.Index, 1);

                    // The terminator granule has only its header fields. They are padded to a byte
                    // boundary and the block ends; a later block follows with its own header.
                    if ((GR.MPEGversion == 0) && (GR.MPEGsampleRateIndex == 0) && (GR.MPEGchannelMode == 0) && (GR.MPEGmodeExtension == 0) && (GR.Index == 0))
                    {
                        bs.Align();
                        continue;
                    }
                    
                    if ((GR.Index == 1) && (GR.MPEGversion == (int)MPEG.Version.MPEG1))
                    {
                        for (int i = 0; i < GR.MPEGchannels; i++)
                        {
                            bs.Write((int)GR.channelInfo[i].Scfsi, 4);
                        }
                    }

                    for (int i = 0; i < GR.MPEGchannels; i++)
                    {
                        bs.Write(GR.channelInfo[i].Size, 12);
                        bs.Write((int)GR.channelInfo[i].SideInfo0, 32);
                        if (GR.MPEGversion == (int)MPEG.Version.MPEG1)
                            bs.Write((int)GR.channelInfo[i].SideInfo1, 15);
                        else
                            bs.Write((int)GR.channelInfo[i].SideInfo1, 19);
                    }
                    uint SizeTotal = 0;
                    for (int i = 0; i < GR.MPEGchannels; i++)
                    {
                        SizeTotal += (uint)GR.channelInfo[i].Size;
                    }
                    while (SizeTotal != 0) //Write Frame Data
                    {
                        int ReadCount = Math.Min(8, (int)SizeTotal);
                        int Value = GR.Data.ReadByte();
                        bs.Write(Value, ReadCount);
                        SizeTotal -= (uint)ReadCount;
                    }
                    // Closes the granule on a byte boundary before BinaryWriter writes the
                    // uncompressed fields directly to the stream.
                    bs.Align();
                    if (GR.UncompressedSamples != 0)
                    {
                        byte[] UncCountBytes = BitConverter.GetBytes(GR.UncCount);
                        byte[] UncOffsetBytes = BitConverter.GetBytes(GR.UncOffset);
                        Array.Reverse(UncCountBytes);
                        Array.Reverse(UncOffsetBytes);
                        bw.Write(UncCountBytes);
                        bw.Write(UncOffsetBytes);
                        for (int i = 0; i < GR.UncCount * GR.MPEGchannels; i++)
                        {
                            bw.Write(GR.UncData[i]);
                        }
                    }

                    // Set after writing, so the next granule with the same Block continues the
                    // block without a new header.
                    PrevBlock = GR.Block;
                }
                // Pads with zero bytes until the length of the stream ReadHeaderless parsed; since
                // s.Length is compared, bytes s already held count toward it. Longer output gets
                // no padding and is not truncated.
                while (s.Length < FileSize)
                {
                    bw.Write((byte)0);
                }
            }
            /// <summary>
            /// Writes the short header for a headerless sound: Codec, ChannelValue, then big-endian
            /// SampleRate and TotalSamples with flag values added to the top byte of the count.
            /// </summary>
            public void WriteHeaderlessSingleBlock(Stream s)
            {
                BinaryWriter bw = new BinaryWriter(s);

                bw.Write(Codec);
                bw.Write(ChannelValue);
                byte[] SampleRateBytes = BitConverter.GetBytes(SampleRate);
                byte[] TotalSamplesBytes = BitConverter.GetBytes(TotalSamples);
                Array.Reverse(SampleRateBytes);
                Array.Reverse(TotalSamplesBytes);
                // After reversal, TotalSamplesBytes[0] is the most significant byte, where the reader
                // takes the flags from.
                if (isLooped == 1)
                    TotalSamplesBytes[0] += 32;
                // 64 is always added; e.g. a count whose top byte is 0x00 becomes 0x60 when looped
                // and 0x40 otherwise.
                TotalSamplesBytes[0] += 64;
                
                bw.Write(SampleRateBytes);
                bw.Write(TotalSamplesBytes);
            }
        }
        /// <summary>
        /// Keeps the parsed tables and schemas. Offsets read through GetOffset are stored as
        /// absolute stream positions, so a table's mnSchemaOffset can be matched against the
        /// position recorded for each schema entry.
        /// </summary>
        public class DATA
        {
            /// <summary>
            /// Type codes used by table entries and schema columns; the numeric values drive both
            /// ReadData and GetAlignmentForType.
            /// </summary>
            public enum DataType : uint
            {
                TYPE_BOOL = 0,
                TYPE_CHAR8 = 1,
                TYPE_INT8 = 2,
                TYPE_UINT8 = 3,
                TYPE_INT16 = 4,
                TYPE_UINT16 = 5,
                TYPE_INT32 = 6,
                TYPE_UINT32 = 7,
                TYPE_INT64 = 8,
                TYPE_UINT64 = 9,
                TYPE_FLOAT = 10,
                TYPE_STRING8 = 11,
                TYPE_HASHEDSTRING8 = 12,
                TYPE_OBJECT = 13,
                TYPE_VECTOR = 14,
                TYPE_FLOAT2 = 15,
                TYPE_FLOAT3 = 16,
                TYPE_FLOAT4 = 17,
                TYPE_TABLESETREFERENCE = 18,
                TYPE_RESOURCEKEY = 19,
                TYPE_LOCKEY = 20,
                TYPE_UNDEFINED = 21,
            };
            /// <summary>
            /// Parsing continues only when these four characters spell DATA; otherwise every other
            /// field keeps its default and both lists stay empty.
            /// </summary>
            public string mnFileIdentifier;
            public uint mnVersion;
            /// <summary>
            /// Position of the table-header offset field, which that offset is relative to.
            /// </summary>
            public long nTableHeaderPos;
            public int mnTableHeaderOffset;
            public int mnNumTables;

            /// <summary>
            /// Offsets here are absolute, or RELOFFSET_NULL when the stored value was null.
            /// mnValues is rows by columns, with one column when there is no schema.
            /// </summary>
            public class TableInfo
            {
                public int mnNameOffset;
                public string mnName;
                public uint mnNameHash;
                public int mnSchemaOffset;
                /// <summary>
                /// Type code for every row when the table has no schema; a value of 1 stops row
                /// parsing for this and all later tables.
                /// </summary>
                public uint mnDataType;
                public uint mnRowSize;
                public int mnRowOffset;
                public uint mnRowCount;
                public object[,] mnValues;
            }

            /// <summary>
            /// mnOffset is the column's byte offset inside a row; mnSchemaOffset keeps the raw
            /// stored integer, unlike the name offset.
            /// </summary>
            public class SchemaColumn
            {
                public int mnNameOffset;
                public string mnName;
                public uint mnNameHash;
                public ushort mnDataType;
                public ushort mnFlags;
                public uint mnOffset;
                public int mnSchemaOffset;
            }

            /// <summary>
            /// mnSchemaOffset is the absolute position of this schema entry, which tables refer to;
            /// mnSchemaSize is the row stride.
            /// </summary>
            public class Schema
            {
                public int mnSchemaOffset;
                public int mnNameOffset;
                public string mnName;
                public uint mnNameHash;
                public uint mnSchemaHash;
                public uint mnSchemaSize;
                public int mnColumnOffset;
                public uint mnNumColumns;
                public List<SchemaColumn> mSchemaColumn = new List<SchemaColumn>();
            }

            public class Vector2
            {
                public float x;
                public float y;
            }
            public class Vector3
            {
                public float x;
                public float y;
                public float z;
            }
            public class Vector4
            {
                public float x;
                public float y;
                public float z;
                public float w;
            }

            public class HashedString
            {
                public string mString;
                public uint mHash;
            }
            public class LocKey
            {
                public uint mKey;
            }
            public class ResourceKey
            {
                public ulong mInstance;
                public uint mType;
                public uint mGroup;
            }

            /// <summary>
            /// Only the absolute data offset is read; ReadData always sets mValue to 0.
            /// </summary>
            public class ObjectRef
            {
                public int mDataOffset;
                public int mValue;
            }
            public class TableSetRef
            {
                public ulong mValue;
            }
            /// <summary>
            /// An absolute offset and element count; the elements themselves are not read.
            /// </summary>
            public class Vector
            {
                public int mDataOffset;
                public uint mCount;
            }

            public int mnNumSchemas;
            public long nSchemaPos;
            public int mnSchemaOffset;
            public uint mUnused; // only present if version >= 0x101
            /// <summary>
            /// Position right after the table entries, where row data is taken to start.
            /// </summary>
            public long rowDataPos;
            /// <summary>
            /// Start of the current row while parsing; overwritten for each schema-based row.
            /// </summary>
            public long rowStart;
            
            public List<TableInfo> mTable = new List<TableInfo>();
            public List<Schema> mSchema = new List<Schema>();

            /// <summary>
            /// Reads in an order that depends on stream positions: header, table entries, schema
            /// entries with their columns, names, then rows. Name lookups seek around the stream,
            /// so row reading seeks back to rowDataPos afterwards.
            /// </summary>
            public DATA(BinaryReader br)
            {
                mnFileIdentifier = new string(br.ReadChars(4));
                if (mnFileIdentifier == "DATA")
                {
                    mnVersion = br.ReadUInt32();
                    // Header offsets are relative to their own fields, so each field's position is
                    // saved before it is read.
                    nTableHeaderPos = br.BaseStream.Position;
                    mnTableHeaderOffset = br.ReadInt32();
                    mnNumTables = br.ReadInt32();
                    nSchemaPos = br.BaseStream.Position;
                    mnSchemaOffset = br.ReadInt32();
                    mnNumSchemas = br.ReadInt32();
                    if (mnVersion >= RCOLVERSION_DEFAULT)
                        mUnused = br.ReadUInt32();

                    // Example: an offset field at 8 holding 16 puts the table entries at 24.
                    br.BaseStream.Seek(nTableHeaderPos + mnTableHeaderOffset, SeekOrigin.Begin);

                    for (int i = 0; i < mnNumTables; ++i)
                    {
                        TableInfo t = new TableInfo();
                        // Each table entry is 28 bytes: three offsets made absolute by GetOffset
                        // and four 32-bit values.
                        t.mnNameOffset = GetOffset(br);
                        t.mnNameHash = br.ReadUInt32();
                        t.mnSchemaOffset = GetOffset(br);
                        t.mnDataType = br.ReadUInt32();
                        t.mnRowSize = br.ReadUInt32();
                        t.mnRowOffset = GetOffset(br);
                        t.mnRowCount = br.ReadUInt32();

                        mTable.Add(t);
                    }
                    // Rows are read from here, right after the last table entry; mnRowOffset is
                    // not used to locate them.
                    rowDataPos = br.BaseStream.Position;

                    // reset back to the Table Schema offset & read that table
                    br.BaseStream.Seek(nSchemaPos + mnSchemaOffset, SeekOrigin.Begin);
                    for (int i = 0; i < mnNumSchemas; ++i)
                    {
                        Schema s = new Schema();

                        // This absolute position equals what GetOffset yields for tables pointing
                        // at this schema, which the FirstOrDefault match below relies on.
                        s.mnSchemaOffset = (int)br.BaseStream.Position;
                        s.mnNameOffset = GetOffset(br);
                        s.mnNameHash = br.ReadUInt32();
                        s.mnSchemaHash = br.ReadUInt32();
                        s.mnSchemaSize = br.ReadUInt32();
                        s.mnColumnOffset = GetOffset(br);
                        s.mnNumColumns = br.ReadUInt32();

                        // Columns are stored elsewhere; the position is saved and restored so the
                        // next schema entry is read in sequence.
                        long anPos = br.BaseStream.Position;
                        br.BaseStream.Seek(s.mnColumnOffset, SeekOrigin.Begin);

                        // Each column entry is 20 bytes.
                        for (int j = 0; j < s.mnNumColumns; ++j)
                        {
                            SchemaColumn col = new SchemaColumn();

                            col.mnNameOffset = GetOffset(br);
                            col.mnNameHash = br.ReadUInt32();
                            col.mnDataType = br.ReadUInt16();
                            col.mnFlags = br.ReadUInt16();
                            col.mnOffset = br.ReadUInt32();
                            col.mnSchemaOffset = br.ReadInt32();

                            s.mSchemaColumn.Add(col);
                        }
                        br.BaseStream.Seek(anPos, SeekOrigin.Begin);

                        mSchema.Add(s);
                    }
                    // read the name of each table
                    foreach (TableInfo t in mTable)
                    {
                        // Names are read only after all entries because GetName seeks away and
                        // leaves the stream at the name's terminator.
                        t.mnName = GetName(br, t.mnNameOffset);
                    }
                    // read the name of every schema & column in the resource
                    foreach (Schema s in mSchema)
                    {
                        s.mnName = GetName(br, s.mnNameOffset);
                        foreach (SchemaColumn col in s.mSchemaColumn)
                        {
                            col.mnName = GetName(br, col.mnNameOffset);
                        }
                    }
                    // Start reading row data
                    rowStart = rowDataPos;

                    br.BaseStream.Seek(rowStart, SeekOrigin.Begin);

                    foreach (TableInfo tableInfo in mTable)
                    {
                        // The break ends parsing for this and all remaining tables, leaving their
                        // mnValues null.
                        if (tableInfo.mnDataType == 1)
                        {
                            //CSV tables are not supported.
                            break;
                        }

                        Schema schemaUsed = null;

                        // Each table's rows start on a 16-byte boundary.
                        SeekToAlignment(br, 0xF);

                        if (tableInfo.mnSchemaOffset == RELOFFSET_NULL)
                        {
                            // Without a schema each row takes at least one byte, so the count is
                            // checked against one byte per row.
                            CheckRowCount(br, tableInfo.mnRowCount, 1);
                            tableInfo.mnValues = new object[tableInfo.mnRowCount, 1];
                        }
                        else
                        {
                            // A schema missing at the referenced position is treated as corrupt
                            // data rather than skipped.
                            schemaUsed = mSchema.FirstOrDefault(c => c.mnSchemaOffset == tableInfo.mnSchemaOffset);
                            if (schemaUsed == null)
                                throw new InvalidDataException("Table schema not found.");
                            // Checks row count times stride against the bytes left before
                            // allocating the value array.
                            CheckRowCount(br, tableInfo.mnRowCount, schemaUsed.mnSchemaSize);
                            tableInfo.mnValues = new object[tableInfo.mnRowCount, schemaUsed.mSchemaColumn.Count];
                        }

                        // For schema tables it starts at 1 and only grows, so each row is padded
                        // to the largest column alignment seen so far in this table.
                        uint alignment = 1;
                        for (int r = 0; r < tableInfo.mnRowCount; ++r)
                        {
                            if (tableInfo.mnSchemaOffset == RELOFFSET_NULL)
                            {
                                tableInfo.mnValues[r, 0] = ReadData(br, tableInfo.mnDataType);
                                alignment = GetAlignmentForType(tableInfo.mnDataType);
                            }
                            else
                            {
                                int c = 0;
                                // Columns are read by their offset within the row, so their schema
                                // order need not match the layout; the row then advances by
                                // mnSchemaSize however many bytes the columns used.
                                rowStart = br.BaseStream.Position;
                                foreach (SchemaColumn column in schemaUsed.mSchemaColumn)
                                {
                                    br.BaseStream.Seek(rowStart + column.mnOffset, SeekOrigin.Begin);
                                    tableInfo.mnValues[r, c++] = ReadData(br, column.mnDataType);
                                    uint result = GetAlignmentForType(column.mnDataType);
                                    if (result > alignment)
                                        alignment = result;
                                }
                                br.BaseStream.Seek(rowStart + schemaUsed.mnSchemaSize, SeekOrigin.Begin);
                            }

                            // Pads to the row alignment; e.g. a row ending at 0x45 with alignment
                            // 4 moves to 0x48, while UINT16 rows from 0x40 just step to 0x42.
                            SeekToAlignment(br, alignment - 1);
                        }

                        SeekToAlignment(br, 0xF);
                    }
                }
            }
            /// <summary>
            /// Reads a 32-bit offset stored relative to its own position and returns it as
            /// absolute; e.g. a field at 0x20 holding 0x30 yields 0x50. RELOFFSET_NULL is returned
            /// unchanged so it stays recognisable.
            /// </summary>
            public int GetOffset(BinaryReader br)
            {
                int PosNow = (int)br.BaseStream.Position;
                int Offset = br.ReadInt32();

                // Handle absolute addressing (NULL offsets will always return NULL).
                if (Offset != RELOFFSET_NULL)
                    Offset += PosNow;

                return Offset;
            }
            /// <summary>
            /// Seeks to the absolute offset and reads characters up to a zero, leaving the stream
            /// at the terminator rather than restoring it. A null offset gives an empty string
            /// without moving the stream.
            /// </summary>
            public string GetName(BinaryReader br, int NameOffset)
            {
                StringBuilder sb = new StringBuilder();
                if (NameOffset != RELOFFSET_NULL)
                {
                    br.BaseStream.Seek(NameOffset, SeekOrigin.Begin);
                    while (br.PeekChar() != 0)
                    {
                        sb.Append(br.ReadChar());
                    }
                }
                return sb.ToString();
            }
            /// <summary>
            /// Dividing the remaining bytes by the row size avoids overflowing rowCount * rowSize;
            /// a row size of 0 counts as 1 and zero rows always pass. Example: 100 bytes left with
            /// 12-byte rows allows 8 rows, while 9 throws.
            /// </summary>
            private static void CheckRowCount(BinaryReader br, uint rowCount, uint rowSize)
            {
                long remaining = br.BaseStream.Length - br.BaseStream.Position;
                if (rowCount > 0 && rowCount > remaining / Math.Max(rowSize, 1u))
                    throw new InvalidDataException("Table row count exceeds the data size.");
            }
            /// <summary>
            /// Version from which the header carries the extra mUnused field; 257 is 0x101.
            /// </summary>
            public const uint RCOLVERSION_DEFAULT = 257;
            /// <summary>
            /// Moves forward to the next multiple of alignmentMask + 1, which must be a power of
            /// two: -position &amp; mask is the distance to it. Example: position 0x23 with mask
            /// 0xF gives 0xD, landing on 0x30; an aligned position stays put.
            /// </summary>
            public void SeekToAlignment(BinaryReader br, uint alignmentMask)
            {
                int position = (int)br.BaseStream.Position;
                int aligned = -position & (int)alignmentMask;
                br.BaseStream.Seek(position + aligned, SeekOrigin.Begin);
            }
            /// <summary>
            /// Alignment in bytes for a type code, at least 1; codes outside the enum get 1.
            /// </summary>
            public uint GetAlignmentForType(uint code)
            {
                switch ((DataType)code)
                {
                    case DataType.TYPE_BOOL: return 1;
                    case DataType.TYPE_CHAR8: return 1;
                    case DataType.TYPE_INT8: return 1;
                    case DataType.TYPE_UINT8: return 1;
                    case DataType.TYPE_INT16: return 2;
                    case DataType.TYPE_UINT16: return 2;
                    case DataType.TYPE_INT32: return 4;
                    case DataType.TYPE_UINT32: return 4;
                    case DataType.TYPE_INT64: return 8;
                    case DataType.TYPE_UINT64: return 8;
                    case DataType.TYPE_FLOAT: return 4;
                    case DataType.TYPE_STRING8: return 4;
                    case DataType.TYPE_HASHEDSTRING8: return 4;
                    case DataType.TYPE_OBJECT: return 4;
                    case DataType.TYPE_VECTOR: return 4;
                    case DataType.TYPE_FLOAT2: return 4;
                    case DataType.TYPE_FLOAT3: return 4;
                    case DataType.TYPE_FLOAT4: return 4;
                    case DataType.TYPE_TABLESETREFERENCE: return 8; //not sure about this one
                    case DataType.TYPE_RESOURCEKEY: return 8;
                    case DataType.TYPE_LOCKEY: return 4;
                    case DataType.TYPE_UNDEFINED: return 1; //not sure about this one
                    default: return 1;
                }
            }
            /// <summary>
            /// Reads one value of the given type at the current position and returns it boxed.
            /// String offsets are followed and then returned from, so the stream always ends just
            /// past the value's inline bytes.
            /// </summary>
            public object ReadData(BinaryReader br, uint typeCode)
            {
                object ret = null;
                // Bool, int8 and uint8 are all returned as an unsigned byte. Unknown codes return null
                // and read nothing.
                if ((typeCode == (uint)DataType.TYPE_BOOL) || (typeCode == (uint)DataType.TYPE_INT8) || (typeCode == (uint)DataType.TYPE_UINT8))
                {
                    ret = br.ReadByte();
                }
                else if (typeCode == (uint)DataType.TYPE_CHAR8)
                {
                    ret = br.ReadByte();
                }
                else if (typeCode == (uint)DataType.TYPE_INT16)
                {
                    ret = br.ReadInt16();
                }
                else if (typeCode == (uint)DataType.TYPE_UINT16)
                {
                    ret = br.ReadUInt16();
                }
                else if (typeCode == (uint)DataType.TYPE_INT32)
                {
                    ret = br.ReadInt32();
                }
                else if (typeCode == (uint)DataType.TYPE_UINT32)
                {
                    ret = br.ReadUInt32();
                }
                else if (typeCode == (uint)DataType.TYPE_INT64)
                {
                    ret = br.ReadInt64();
                }
                else if (typeCode == (uint)DataType.TYPE_UINT64)
                {
                    ret = br.ReadUInt64();
                }
                else if (typeCode == (uint)DataType.TYPE_FLOAT)
                {
                    ret = br.ReadSingle();
                }
                else if (typeCode == (uint)DataType.TYPE_STRING8)
                {
                    // Inline data is only a 4-byte relative offset; the text lives elsewhere.
                    ret = ReadOffsetString(br);
                }
                else if (typeCode == (uint)DataType.TYPE_HASHEDSTRING8)
                {
                    HashedString tempVal = new HashedString();
                    tempVal.mString = ReadOffsetString(br);
                    // The hash follows the offset inline, where ReadOffsetString leaves the
                    // stream.
                    tempVal.mHash = br.ReadUInt32();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_OBJECT)
                {
                    ObjectRef tempVal = new ObjectRef();
                    tempVal.mDataOffset = GetOffset(br);
                    tempVal.mValue = 0;
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_VECTOR)
                {
                    Vector tempVal = new Vector();
                    tempVal.mDataOffset = GetOffset(br);
                    tempVal.mCount = br.ReadUInt32();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_FLOAT2)
                {
                    Vector2 tempVal = new Vector2();
                    tempVal.x = br.ReadSingle();
                    tempVal.y = br.ReadSingle();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_FLOAT3)
                {
                    Vector3 tempVal = new Vector3();
                    tempVal.x = br.ReadSingle();
                    tempVal.y = br.ReadSingle();
                    tempVal.z = br.ReadSingle();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_FLOAT4)
                {
                    Vector4 tempVal = new Vector4();
                    tempVal.x = br.ReadSingle();
                    tempVal.y = br.ReadSingle();
                    tempVal.z = br.ReadSingle();
                    tempVal.w = br.ReadSingle();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_TABLESETREFERENCE)
                {
                    TableSetRef tempVal = new TableSetRef();
                    tempVal.mValue = br.ReadUInt64();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_RESOURCEKEY)
                {
                    ResourceKey tempVal = new ResourceKey();
                    // 16 bytes inline: 64-bit instance, then type, then group.
                    tempVal.mInstance = br.ReadUInt64();
                    tempVal.mType = br.ReadUInt32();
                    tempVal.mGroup = br.ReadUInt32();
                    ret = tempVal;
                }
                else if (typeCode == (uint)DataType.TYPE_LOCKEY)
                {
                    LocKey tempVal = new LocKey();
                    tempVal.mKey = br.ReadUInt32();
                    ret = tempVal;
                }
                return ret;
            }
            /// <summary>
            /// Reads a relative offset, reads the zero-terminated text it points to, and returns to
            /// just after the 4-byte offset so the caller's next field reads correctly; a null
            /// offset yields an empty string.
            /// </summary>
            public string ReadOffsetString(BinaryReader br)
            {
                long anPos = br.BaseStream.Position;
                int anOffset = br.ReadInt32();
                if (anOffset != RELOFFSET_NULL)
                {
                    anOffset += (int)anPos;
                    anPos = br.BaseStream.Position;
                    br.BaseStream.Seek(anOffset, SeekOrigin.Begin);
                    string text = ReadString(br);
                    br.BaseStream.Seek(anPos, SeekOrigin.Begin);
                    return text;
                }
                else
                    return string.Empty;
            }
            /// <summary>
            /// Appends characters until the next one would be zero; the zero itself is left unread.
            /// </summary>
            public string ReadString(BinaryReader br)
            {
                StringBuilder sb = new StringBuilder();
                while (br.PeekChar() != 0)
                {
                    sb.Append(br.ReadChar());
                }
                return sb.ToString();
            }

        }
        public partial class AUEV
        {
            /// <summary>
            /// Items are read only when these four characters spell AUEV.
            /// </summary>
            public string mFileIdentifier;
            public uint mVersion;
            /// <summary>
            /// Read but not used to bound the loop; items are read until the stream ends.
            /// </summary>
            public uint mGroupCount;

            public List<string> nItems = new List<string>();
            /// <summary>
            /// After the 12-byte header, repeatedly skips a 32-bit value and adds the string
            /// returned by ReadString until the position reaches the stream length.
            /// </summary>
            public AUEV(BinaryReader br)
            {
                mFileIdentifier = new string(br.ReadChars(4));
                if (mFileIdentifier == "AUEV")
                {
                    mVersion = br.ReadUInt32();
                    mGroupCount = br.ReadUInt32();
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        br.ReadUInt32(); //Hash?
                        nItems.Add(this.ReadString(br));
                    }
                }
            }
        }
    }
}
