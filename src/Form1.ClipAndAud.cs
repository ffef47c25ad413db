/*
 * Reads and rewrites two kinds of binary game data held in this form's partial class: animation
 * clips and audio resources. A Clip is filled field by field from a BinaryReader in its
 * constructor. The constructor always reads the leading header, strings, slot assignments and
 * events. It reads the offset-addressed channel block, with its palette and packed per-frame
 * indices, only when clhd is false. Write serializes the same fields back, emitting zero
 * placeholders for offsets and sizes and patching them once their positions are known. AUD picks a
 * parser by resource type and splits the audio body into fixed-size blocks or bit-packed granules.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using s4pi.Interfaces;
using Xmods.DataLib;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        #region Resource wrapper

        /// <summary>
        /// Minimal wrapper over the s4pi AResource base. UnParse hands back the stream field as it
        /// stands, so saving the resource writes whatever bytes that stream holds without
        /// re-serializing anything.
        /// </summary>
        internal class Resource : AResource
        {
            public override int RecommendedApiVersion
            {
                get
                {
                    return 1;
                }
            }

            /// <summary>
            /// Passes the API version and stream straight to the base constructor; no parsing
            /// happens here.
            /// </summary>
            internal Resource(int APIversion, Stream s) : base(APIversion, s) { }
            protected override Stream UnParse()
            {
                return stream;
            }
        }
        #endregion


        #region ANIM data:

        public class Clip
        {
            /// <summary>
            /// Values are the channelType byte of each S3Channel. GetWidthForChannelType and
            /// GetCountForChannelType turn a value into the index width and number of indices
            /// stored per frame. The Zero, One and QuaternionIdentity members map to zero for both,
            /// so their frames carry no index data.
            /// </summary>
            public enum ChannelType : byte
            {
                ChannelType_Unknown = 0,
                F1 = 1,
                F2 = 2,
                F3 = 3,
                F4 = 4,
                F1_Normalized = 5,
                F2_Normalized = 6,
                F3_Normalized = 7,
                F4_Normalized = 8,
                F1_Zero = 9,
                F2_Zero = 10,
                F3_Zero = 11,
                F4_Zero = 12,
                F1_One = 13,
                F2_One = 14,
                F3_One = 15,
                F4_One = 16,
                F4_QuaternionIdentity = 17,
                F3_HighPrecisionNormalized = 18,
                F4_HighPrecisionNormalized_Quaternion = 19,
                F4_SuperHighPrecision_Quaternion = 20,
                F3_HighPrecisionNormalized_Quaternion = 21,
            }

            /// <summary>
            /// Backed by byte, the same size as the channelSubTarget field of S3Channel.
            /// </summary>
            public enum SubTargetType : byte
            {
                SubTarget_Unknown = 0,

                // Direct Animation Targets.
                Translation = 1,
                Orientation = 2,
                Scale = 3,

                Translation_X = 4,
                Translation_Y = 5,
                Translation_Z = 6,
                Orientation_X = 7,
                Orientation_Y = 8,
                Orientation_Z = 9,
                Orientation_W = 10,
                Scale_X = 11,
                Scale_Y = 12,
                Scale_Z = 13,

                // IK Targets.
                IK_TargetWeight_World = 14,
                IK_TargetWeight_1 = 15,
                IK_TargetWeight_2 = 16,
                IK_TargetWeight_3 = 17,
                IK_TargetWeight_4 = 18,
                IK_TargetWeight_5 = 19,
                IK_TargetWeight_6 = 20,
                IK_TargetWeight_7 = 21,
                IK_TargetWeight_8 = 22,
                IK_TargetWeight_9 = 23,
                IK_TargetWeight_10 = 24,
                IK_TargetOffset_Translation_World = 25,
                IK_TargetOffset_Orientation_World = 26,
                IK_TargetOffset_Translation_1 = 27,
                IK_TargetOffset_Orientation_1 = 28,
                IK_TargetOffset_Translation_2 = 29,
                IK_TargetOffset_Orientation_2 = 30,
                IK_TargetOffset_Translation_3 = 31,
                IK_TargetOffset_Orientation_3 = 32,
                IK_TargetOffset_Translation_4 = 33,
                IK_TargetOffset_Orientation_4 = 34,
                IK_TargetOffset_Translation_5 = 35,
                IK_TargetOffset_Orientation_5 = 36,
                IK_TargetOffset_Translation_6 = 37,
                IK_TargetOffset_Orientation_6 = 38,
                IK_TargetOffset_Translation_7 = 39,
                IK_TargetOffset_Orientation_7 = 40,
                IK_TargetOffset_Translation_8 = 41,
                IK_TargetOffset_Orientation_8 = 42,
                IK_TargetOffset_Translation_9 = 43,
                IK_TargetOffset_Orientation_9 = 44,
                IK_TargetOffset_Translation_10 = 45,
                IK_TargetOffset_Orientation_10 = 46,
            }

            #region DATA
            /// <summary>
            /// Fields below are filled by the constructor in read order and reused by Write. The
            /// position and offset fields are overwritten by Write with values for the output
            /// stream.
            /// </summary>
            public int version1; /*  4 Bytes */
            public int version2; /*  4 Bytes */
            public float duration; /*  4 Bytes: duration in seconds */
            public Quaternion initialOffsetQ; /* 16 Bytes: 4 floats x,y,z,w */
            public Vector3 initialOffsetT; /* 12 Bytes: 3 floats x,y,z */
            public uint referenceNamespaceHash;
            public uint surfaceNamespaceHash;
            public uint surfaceJointNameHash;
            public uint surfacechildNamespaceHash;
            /// <summary>
            /// Scratch length reused for every length-prefixed string on read and write; it has no
            /// lasting meaning after either method returns.
            /// </summary>
            public int strLen;
            public int len;
            /// <summary>
            /// The namespaces counted here are read and discarded on load, and Write always emits a
            /// count of zero, so they are not carried through a round trip.
            /// </summary>
            public int explicitNamespaceCount;
            public int slotAssignmentCount;
            public SlotAssignment[] slotAssignments;
            public int rigNamespaceOffset;
            public string rigNamespace;
            public int eventsOffset;
            public int eventsCount;
            public Event[] Events;
            public ulong rig; /* 8 Bytes */
            /// <summary>
            /// Absolute positions, in the output stream, of placeholders that Write back-patches;
            /// the matching Offset fields are relative to clipHeaderOffset.
            /// </summary>
            public long codecDataPosition;
            public int codecDataLength; /* 4 Bytes */
            /// <summary>
            /// Absolute position of the 8-byte tag that starts the clip header. All the Offset
            /// fields and each channel's dataOffset are measured from here, on both read and write.
            /// </summary>
            public long clipHeaderOffset;
            public int S3version;
            public int flags;
            public float tickLength;
            public short numTicks; /* 2 Bytes */
            public int channelCount;
            /// <summary>
            /// Number of channels Write actually emits: channelCount when clhd is false, zero
            /// otherwise.
            /// </summary>
            public int channelCount2;
            public int f1PaletteSize; /* 4 Bytes */
            public int channelDataPosition;
            public int channelDataOffset; /* 20 bytes of channel data for each of channelCount */
            public long f1PaletteDataPosition;
            public int f1PaletteDataOffset; /* 4 Bytes */
            public long namePosition;
            public int nameOffset; /* 4 Bytes */
            public long sourceAssetNamePosition;
            public int sourceAssetNameOffset; /* 4 Bytes */
            public string name; /* from nameOffset */
            public string sourceAssetName; /* from sourceAssetNameOffset */
            /// <summary>
            /// Read only when f1PaletteSize is positive. Write indexes palette for f1PaletteSize
            /// entries, so the array must be at least that long.
            /// </summary>
            public float[] palette; /* palette size * 4 Bytes */
            public S3Channel[] S3ChannelList;
            #endregion

            #region ClipReadFull
            /* reads and parses the binary stream; if clhd is false the clip header and channel data follow the events */
            public Clip(BinaryReader br, bool clhd = true)
            {
                // Streams under 12 bytes leave every field at its default. Otherwise reading
                // restarts at position 0, whatever the reader's position was, and follows the
                // layout in strict order, so moving any read shifts every field after it.
                if (br.BaseStream.Length < 12) { return; }
                br.BaseStream.Position = 0;

                version1 = br.ReadInt32();
                version2 = br.ReadInt32();
                duration = br.ReadSingle();
                initialOffsetQ.X = br.ReadSingle();
                initialOffsetQ.Y = br.ReadSingle();
                initialOffsetQ.Z = br.ReadSingle();
                initialOffsetQ.W = br.ReadSingle();
                initialOffsetT.X = br.ReadSingle();
                initialOffsetT.Y = br.ReadSingle();
                initialOffsetT.Z = br.ReadSingle();
                referenceNamespaceHash = br.ReadUInt32();
                surfaceNamespaceHash = br.ReadUInt32();
                surfaceJointNameHash = br.ReadUInt32();
                surfacechildNamespaceHash = br.ReadUInt32();
                strLen = br.ReadInt32();
                // Each string is a 4-byte length followed by that many chars, decoded by the
                // reader's encoding. EnsureAvailable checks for at least one byte per char before
                // reading. A zero or negative length leaves the string null.
                if (strLen > 0) { EnsureAvailable(br, strLen, 1); name = new string(br.ReadChars(strLen)); }
                strLen = br.ReadInt32();
                if (strLen > 0) { EnsureAvailable(br, strLen, 1); rigNamespace = new string(br.ReadChars(strLen)); }
                // These namespace strings are consumed only to advance the stream; their text is
                // not stored.
                explicitNamespaceCount = br.ReadInt32();
                for (int i = 0; i < explicitNamespaceCount; i++)
                {
                    strLen = br.ReadInt32();
                    if (strLen > 0) { EnsureAvailable(br, strLen, 1); br.ReadChars(strLen); }
                }
                slotAssignmentCount = br.ReadInt32();
                if (slotAssignmentCount > 0)
                {
                    // Each slot assignment is at least 12 bytes (2 + 2 + two 4-byte lengths). A
                    // count larger than the remaining bytes divided by 12 therefore throws before
                    // the array is allocated.
                    EnsureAvailable(br, slotAssignmentCount, 12);
                    slotAssignments = new SlotAssignment[slotAssignmentCount];
                    for (int i = 0; i < slotAssignmentCount; i++)
                    {
                        slotAssignments[i].chainIdx = br.ReadInt16();
                        slotAssignments[i].slotIdx = br.ReadInt16();
                        strLen = br.ReadInt32();
                        if (strLen > 0) { EnsureAvailable(br, strLen, 1); slotAssignments[i].targetObjectNamespace = new string(br.ReadChars(strLen)); }
                        strLen = br.ReadInt32();
                        if (strLen > 0) { EnsureAvailable(br, strLen, 1); slotAssignments[i].targetJointName = new string(br.ReadChars(strLen)); }
                    }
                }
                eventsCount = br.ReadInt32();
                if (eventsCount > 0)
                {
                    // Each event is at least 8 bytes: type, padding and size. Its payload of size
                    // bytes is kept raw in data, and an event with size 0 keeps data null.
                    EnsureAvailable(br, eventsCount, 8);
                    Events = new Event[eventsCount];
                    for (int i = 0; i < eventsCount; i++)
                    {
                        Events[i].eventType = br.ReadInt16();
                        br.ReadInt16(); /* skip padding */
                        Events[i].size = br.ReadInt32();
                        if (Events[i].size > 0)
                        {
                            EnsureAvailable(br, Events[i].size, 1);
                            Events[i].data = br.ReadBytes(Events[i].size);
                        }
                    }
                }
                // With clhd true the constructor stops here, leaving rig, the header fields, the
                // palette and the channels unset. The rig id is read only from version 17 on.
                if (!clhd)
                {
                    if (version1 >= 17) {
                        rig = br.ReadUInt64();
                    }
                    codecDataLength = br.ReadInt32();
                    // Recorded before the tag so that header-relative offsets resolve as
                    // clipHeaderOffset + offset. For example, nameOffset 0x40 with the header at
                    // 0x200 puts the name at 0x240.
                    clipHeaderOffset = br.BaseStream.Position;
                    br.ReadBytes(8); /* skip the 8 byte header tag */
                    S3version = br.ReadInt32();
                    flags = br.ReadInt32();
                    tickLength = br.ReadSingle();
                    numTicks = br.ReadInt16();
                    br.ReadInt16(); /* skip _paddingInt16 */
                    channelCount = br.ReadInt32();
                    f1PaletteSize = br.ReadInt32();
                    // The four offsets are relative to clipHeaderOffset, not to the stream start.
                    // The reads below seek to each one in turn, so the sections are found wherever
                    // those offsets point.
                    channelDataOffset = br.ReadInt32();
                    f1PaletteDataOffset = br.ReadInt32();
                    nameOffset = br.ReadInt32();
                    sourceAssetNameOffset = br.ReadInt32();

                    StringBuilder build = new StringBuilder();
                    // This zero-terminated name replaces the length-prefixed name read earlier.
                    // PeekChar returns -1 at the end of the stream, so a missing terminator makes
                    // ReadChar throw EndOfStreamException rather than loop.
                    br.BaseStream.Position = clipHeaderOffset + nameOffset;
                    while (br.PeekChar() != 0x00)
                    {
                        build.Append(br.ReadChar());
                    }
                    name = build.ToString();

                    StringBuilder build2 = new StringBuilder();
                    br.BaseStream.Position = clipHeaderOffset + sourceAssetNameOffset;
                    while (br.PeekChar() != 0x00)
                    {
                        build2.Append(br.ReadChar());
                    }
                    sourceAssetName = build2.ToString();

                    if (f1PaletteSize > 0)
                    {
                        // Palette entries are 4-byte floats; with f1PaletteSize 0 the palette
                        // stays null.
                        br.BaseStream.Position = clipHeaderOffset + f1PaletteDataOffset;
                        EnsureAvailable(br, f1PaletteSize, 4);
                        palette = new float[f1PaletteSize];
                        for (int i = 0; i < f1PaletteSize; i++)
                        {
                            palette[i] = br.ReadSingle();
                        }
                    }

                    if (channelCount > 0)
                    {
                        // The channel table holds 20 bytes per channel: dataOffset 4, target 4,
                        // offset 4, scale 4, numFrames 2, type 1 and sub-target 1. Write uses the
                        // same stride when patching dataOffset.
                        br.BaseStream.Position = clipHeaderOffset + channelDataOffset;
                        EnsureAvailable(br, channelCount, 20);
                        S3ChannelList = new S3Channel[channelCount];
                        for (int i = 0; i < channelCount; i++)
                        {
                            S3ChannelList[i].dataOffset = br.ReadInt32();
                            S3ChannelList[i].target = br.ReadUInt32();
                            S3ChannelList[i].offset = br.ReadSingle();
                            S3ChannelList[i].scale = br.ReadSingle();
                            S3ChannelList[i].numFrames = br.ReadInt16();
                            S3ChannelList[i].channelType = br.ReadByte();
                            S3ChannelList[i].channelSubTarget = br.ReadByte();
                        }
                        // Frame data is read only after the whole table, seeking to each channel's
                        // own dataOffset. Channels therefore need not be stored contiguously or in
                        // table order. A negative numFrames makes the frames array allocation
                        // throw.
                        for (int cur_chnl = 0; cur_chnl < channelCount; cur_chnl++)
                        {
                            S3ChannelList[cur_chnl].frames = new Frame[S3ChannelList[cur_chnl].numFrames];
                            // Each frame is a 2-byte start tick and 2-byte sign flags, followed by
                            // index data whose layout depends on the width and element count.
                            int width = GetWidthForChannelType((ChannelType)S3ChannelList[cur_chnl].channelType);
                            int elementCount = GetCountForChannelType((ChannelType)S3ChannelList[cur_chnl].channelType);
                            br.BaseStream.Position = clipHeaderOffset + S3ChannelList[cur_chnl].dataOffset;
                            for (int i = 0; i < S3ChannelList[cur_chnl].numFrames; i++)
                            {
                                S3ChannelList[cur_chnl].frames[i].startTick = br.ReadInt16();
                                S3ChannelList[cur_chnl].frames[i].signFlags = br.ReadInt16();
                                // pad is always allocated with 4 bytes. That lets the width-1 case
                                // store up to three pad bytes, and Write can copy them back
                                // unchanged.
                                S3ChannelList[cur_chnl].frames[i].pad = new byte[4];
                                switch (width) /* width is the size of each stored index */
                                {
                                    // Width 1 fills a 4-byte block: elementCount index bytes plus
                                    // 4 - elementCount pad bytes. For example, F3_Normalized reads
                                    // 3 indices and 1 pad byte.
                                    case 1:
                                        S3ChannelList[cur_chnl].frames[i].indices = new ushort[elementCount];
                                        for (int j = 0; j < elementCount; j++)
                                        {
                                            S3ChannelList[cur_chnl].frames[i].indices[j] = br.ReadByte();
                                        }
                                        for (int k = 0; k < (4 - elementCount); k++)
                                        {
                                            S3ChannelList[cur_chnl].frames[i].pad[k] = br.ReadByte();
                                        }
                                        break;
                                    // Width 2 stores 2 bytes per index, and an odd count adds 2
                                    // pad bytes. So F3 takes 6 + 2 = 8 bytes and F1 takes 2 + 2 =
                                    // 4.
                                    case 2:
                                        S3ChannelList[cur_chnl].frames[i].indices = new ushort[elementCount];
                                        for (int j = 0; j < elementCount; j++)
                                        {
                                            S3ChannelList[cur_chnl].frames[i].indices[j] = br.ReadUInt16();
                                        }
                                        if (elementCount % 2 != 0) /* odd element counts are padded to a 4 byte boundary */
                                        {
                                            S3ChannelList[cur_chnl].frames[i].pad[0] = br.ReadByte();
                                            S3ChannelList[cur_chnl].frames[i].pad[1] = br.ReadByte();
                                        }
                                        break;
                                    // The shifts isolate bits 20-29, 10-19 and 0-9, so value
                                    // 0x00100C03 yields indices[2] = 1, indices[1] = 3 and
                                    // indices[0] = 3. The top two bits are dropped, and three
                                    // indices are produced even for types whose count is 4.
                                    case 10: /* 3 10bit values stored in 30 bits of a 32bit block */
                                        UInt32 value = br.ReadUInt32();
                                        S3ChannelList[cur_chnl].frames[i].indices = new ushort[3];
                                        S3ChannelList[cur_chnl].frames[i].indices[2] = (ushort)((value << 2) >> 22);
                                        S3ChannelList[cur_chnl].frames[i].indices[1] = (ushort)((value << 12) >> 22);
                                        S3ChannelList[cur_chnl].frames[i].indices[0] = (ushort)((value << 22) >> 22);
                                        break;
                                    // Width-0 types read no indices, so only the frame's 4 bytes of
                                    // tick and flags are consumed. Write likewise writes nothing
                                    // for them.
                                    default: 
                                        S3ChannelList[cur_chnl].frames[i].indices = new ushort[0];
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region ClipWrite
            /// <summary>
            /// Serializes the clip in the same order the constructor reads it. Every string written
            /// (name, rigNamespace, sourceAssetName and both slot strings) must be non-null,
            /// because its Length is taken. With clhd true the header gets zero channels; with
            /// false it gets channelCount channels and their frames. The stream must be seekable
            /// for the back-patching. On return its position is left inside the patched header or
            /// channel table, not at the end.
            /// </summary>
            public void Write(BinaryWriter w, bool clhd)
            {
                if (!clhd) { channelCount2 = channelCount; } else { channelCount2 = 0; }
                w.Write(version1);
                w.Write(version2);
                w.Write(duration);
                w.Write(initialOffsetQ.X);
                w.Write(initialOffsetQ.Y);
                w.Write(initialOffsetQ.Z);
                w.Write(initialOffsetQ.W);
                w.Write(initialOffsetT.X);
                w.Write(initialOffsetT.Y);
                w.Write(initialOffsetT.Z);
                w.Write(referenceNamespaceHash);
                w.Write(surfaceNamespaceHash);
                w.Write(surfaceJointNameHash);
                w.Write(surfacechildNamespaceHash);
                strLen = name.Length;
                w.Write(strLen);
                if (strLen > 0) { w.Write(name.ToCharArray()); }
                strLen = rigNamespace.Length;
                w.Write(strLen);
                if (strLen > 0) { w.Write(rigNamespace.ToCharArray()); }
                w.Write(0);
                w.Write(slotAssignmentCount);
                if (slotAssignmentCount > 0)
                {
                    for (int i = 0; i < slotAssignmentCount; i++)
                    {
                        w.Write(slotAssignments[i].chainIdx);
                        w.Write(slotAssignments[i].slotIdx);
                        strLen = slotAssignments[i].targetObjectNamespace.Length;
                        w.Write(strLen);
                        if (strLen > 0) { w.Write(slotAssignments[i].targetObjectNamespace.ToCharArray()); }
                        strLen = slotAssignments[i].targetJointName.Length;
                        w.Write(strLen);
                        if (strLen > 0) { w.Write(slotAssignments[i].targetJointName.ToCharArray()); }
                    }
                }

                w.Write(eventsCount);
                if (eventsCount > 0)
                {
                    for (int i = 0; i < eventsCount; i++)
                    {
                        // An event with an eventName is rebuilt with a fixed 0x8C-byte body: index
                        // 4 + zero 4 + timeCode 4 + name padded with zero bytes to 0x80 chars, so
                        // 12 + 128 = 140 = 0x8C. Any other event is written from size and data.
                        // Its data must be non-null and hold exactly size bytes for the size field
                        // to match.
                        w.Write(Events[i].eventType);
                        w.Write((Int16)0);
                        if (Events[i].eventName != null)
                        {
                            w.Write(0x8C);
                            w.Write(i);
                            w.Write(0);
                            w.Write(Events[i].timeCode);
                            strLen = Events[i].eventName.Length;
                            w.Write(Events[i].eventName.ToCharArray());
                            while (strLen < 0x80)
                            {
                                w.Write(false);
                                ++strLen;
                            }
                        }
                        else
                        {
                            w.Write(Events[i].size);
                            w.Write(Events[i].data);
                        }
                    }
                }

                // The rig id is present only from version 17 on, as on read.
                if (version1 >= 17) w.Write(rig);
                // Each zero written below reserves 4 bytes whose absolute position is remembered.
                // The real length or offset is written there once the sections after it exist.
                codecDataPosition = w.BaseStream.Position;
                w.Write(0); // Placeholder value.

                clipHeaderOffset = w.BaseStream.Position;
                // The 8-byte tag the constructor skips; clipHeaderOffset points at its first byte.
                w.Write("_pilC3S_".ToCharArray());

                w.Write(S3version);
                w.Write(flags);
                w.Write(tickLength);
                w.Write(numTicks);
                w.Write((Int16)0); // Write padding bytes.
                w.Write(channelCount2);
                w.Write(f1PaletteSize);

                channelDataPosition = (int)w.BaseStream.Position;
                w.Write(0); // Placeholder value.

                f1PaletteDataPosition = w.BaseStream.Position;
                w.Write(0); // Placeholder value.

                namePosition = w.BaseStream.Position;
                w.Write(0); // Placeholder value.

                sourceAssetNamePosition = w.BaseStream.Position;
                w.Write(0); // Placeholder value.


                // Channel table entries start right after the four offset placeholders, 48 bytes
                // past clipHeaderOffset. That is tag 8 + version 4 + flags 4 + tickLength 4 +
                // numTicks 2 + padding 2 + count 4 + palette size 4 + four offsets 16.
                channelDataOffset = (int)(w.BaseStream.Position - clipHeaderOffset);
                for (int ch = 0; ch < channelCount2; ch++)
                {
                    // dataOffset is unknown until the frames are written, so each entry starts
                    // with a zero that the final loop overwrites.
                    w.Write(0); // Placeholder value too.
                    w.Write(S3ChannelList[ch].target);
                    w.Write(S3ChannelList[ch].offset);
                    w.Write(S3ChannelList[ch].scale);
                    w.Write(S3ChannelList[ch].numFrames);
                    w.Write(S3ChannelList[ch].channelType);
                    w.Write(S3ChannelList[ch].channelSubTarget);
                }

                // Both names are written zero-terminated here, matching the PeekChar loop on read.
                // This is in addition to the length-prefixed copy of name at the start.
                nameOffset = (int)(w.BaseStream.Position - clipHeaderOffset);
                strLen = name.Length;
                if (strLen > 0) { w.Write(name.ToCharArray()); }
                w.Write((byte)0);

                sourceAssetNameOffset = (int)(w.BaseStream.Position - clipHeaderOffset);
                strLen = sourceAssetName.Length;
                if (strLen > 0) { w.Write(sourceAssetName.ToCharArray()); }
                w.Write((byte)0);

                // The palette follows the names with no alignment, so its offset can be any byte
                // count.
                f1PaletteDataOffset = (int)(w.BaseStream.Position - clipHeaderOffset);
                for (int i = 0; i < f1PaletteSize; i++)
                {
                    w.Write(palette[i]);
                }

                // Frame blocks mirror the read layout; width-0 types match no case and write only
                // the 4-byte tick and flags. For width 1, pad must hold at least 4 -
                // indices.Length bytes, and for an odd width-2 count at least 2. Frames built by
                // the constructor always meet this.
                for (int ch = 0; ch < channelCount2; ch++)
                {
                    S3ChannelList[ch].dataOffset = (int)(w.BaseStream.Position - clipHeaderOffset);
                    int width = GetWidthForChannelType((ChannelType)S3ChannelList[ch].channelType);
                    for (int i = 0; i < S3ChannelList[ch].numFrames; i++)
                    {
                        w.Write(S3ChannelList[ch].frames[i].startTick);
                        w.Write(S3ChannelList[ch].frames[i].signFlags);
                        switch (width)
                        {
                            case 1:
                                for (int j = 0; j < S3ChannelList[ch].frames[i].indices.Length; j++)
                                {
                                    w.Write((byte)S3ChannelList[ch].frames[i].indices[j]);
                                }
                                for (int k = 0; k < (4 - S3ChannelList[ch].frames[i].indices.Length); k++)
                                {
                                    w.Write(S3ChannelList[ch].frames[i].pad[k]);
                                }
                                break;
                            case 2:
                                for (int j = 0; j < S3ChannelList[ch].frames[i].indices.Length; j++)
                                {
                                    w.Write(S3ChannelList[ch].frames[i].indices[j]);
                                }
                                if ((S3ChannelList[ch].frames[i].indices.Length) % 2 != 0)
                                {
                                    w.Write(S3ChannelList[ch].frames[i].pad[0]);
                                    w.Write(S3ChannelList[ch].frames[i].pad[1]);
                                }
                                break;
                            case 10:
                                // Packs indices[2], [1] and [0] into bits 20-29, 10-19 and 0-9, so
                                // 1, 3 and 3 give 0x00100C03; indices must hold at least three
                                // entries.
                                UInt32 value = ((UInt32)(S3ChannelList[ch].frames[i].indices[2]) << 20) + ((UInt32)(S3ChannelList[ch].frames[i].indices[1]) << 10) + (S3ChannelList[ch].frames[i].indices[0]);
                                w.Write(value);
                                break;                                
                        }
                    }
                }
                /* Update offsets and sizes at the beginning of the clip header. */
                codecDataLength = (int)(w.BaseStream.Position - clipHeaderOffset);
                // codecDataLength counts the bytes from the header tag to the end of the frame
                // data, and goes into the slot just before the tag.
                w.Seek((int)codecDataPosition, SeekOrigin.Begin);
                w.Write(codecDataLength);

                // The four offset slots are contiguous, so one seek and four writes fill them in
                // order.
                w.Seek((int)channelDataPosition, SeekOrigin.Begin);
                w.Write(channelDataOffset);
                w.Write(f1PaletteDataOffset);
                w.Write(nameOffset);
                w.Write(sourceAssetNameOffset);

                // Each channel entry is 20 bytes, so channel 2 of a table at header offset 48 is
                // patched at clipHeaderOffset + 48 + 40.
                for (int ch = 0; ch < channelCount2; ch++)
                {
                    w.Seek((int)(channelDataOffset + clipHeaderOffset + (ch * 20) + 0), SeekOrigin.Begin); // +0 because we use offset 0 for data offset here!
                    w.Write(S3ChannelList[ch].dataOffset);
                }
            }
            #endregion

            #region Helper methods
            /* throws if the stream cannot hold count items of at least itemSize bytes each */
            private static void EnsureAvailable(BinaryReader br, long count, int itemSize)
            {
                // count is a long, so count * itemSize is computed in 64 bits and cannot wrap to a
                // small product. A negative count from a corrupt length field also throws. Only a
                // minimum size is checked, so later reads can still run short.
                long remaining = br.BaseStream.Length - br.BaseStream.Position;
                if (count < 0 || count * itemSize > remaining)
                {
                    throw new EndOfStreamException();
                }
            }

            /* size in bytes of each stored index for a channel type */
            public int GetWidthForChannelType(ChannelType t)
            {
                // Widths 1 and 2 are bytes per index, while 10 marks three 10-bit indices packed
                // in one 32-bit word rather than a byte count. Zero, One, Identity and any
                // unlisted value give 0, meaning no index data.
                switch (t)
                {
                    case ChannelType.F1_Normalized:
                    case ChannelType.F2_Normalized:
                    case ChannelType.F3_Normalized:
                    case ChannelType.F4_Normalized:
                        return 1;
                    case ChannelType.F3_HighPrecisionNormalized:
                    case ChannelType.F4_HighPrecisionNormalized_Quaternion:
                    case ChannelType.F3_HighPrecisionNormalized_Quaternion:
                        return 10;
                    case ChannelType.F1:
                    case ChannelType.F2:
                    case ChannelType.F3:
                    case ChannelType.F4:
                    case ChannelType.F4_SuperHighPrecision_Quaternion:
                        return 2;
                    case ChannelType.F1_Zero:
                    case ChannelType.F2_Zero:
                    case ChannelType.F3_Zero:
                    case ChannelType.F4_Zero:
                    case ChannelType.F1_One:
                    case ChannelType.F2_One:
                    case ChannelType.F3_One:
                    case ChannelType.F4_One:
                    case ChannelType.F4_QuaternionIdentity:
                        return 0;
                }
                return 0;
            }

            /* number of stored indices for a channel type */
            public int GetCountForChannelType(ChannelType t)
            {
                // The count pairs with the width: F3_Normalized gives width 1 and count 3. The
                // high-precision quaternion types report 4, but the width-10 branches of read and
                // write always handle three indices.
                switch (t)
                {
                    case ChannelType.F1:
                    case ChannelType.F1_Normalized:
                        return 1;
                    case ChannelType.F2:
                    case ChannelType.F2_Normalized:
                        return 2;
                    case ChannelType.F3:
                    case ChannelType.F3_Normalized:
                        return 3;
                    case ChannelType.F4:
                    case ChannelType.F4_Normalized:
                    case ChannelType.F4_HighPrecisionNormalized_Quaternion:
                    case ChannelType.F4_SuperHighPrecision_Quaternion:
                    case ChannelType.F3_HighPrecisionNormalized_Quaternion:
                        return 4;
                    case ChannelType.F3_HighPrecisionNormalized:
                        return 3;
                    case ChannelType.F1_Zero:
                    case ChannelType.F2_Zero:
                    case ChannelType.F3_Zero:
                    case ChannelType.F4_Zero:
                    case ChannelType.F1_One:
                    case ChannelType.F2_One:
                    case ChannelType.F3_One:
                    case ChannelType.F4_One:
                    case ChannelType.F4_QuaternionIdentity:
                        return 0;
                }
                return 0;
            }
            #endregion

            #region Clip Field data


            /// <summary>
            /// timeCode and eventName are not filled by the constructor. Write uses them only when
            /// eventName is non-null; otherwise it writes size and data.
            /// </summary>
            public struct Event
            {
                public Int16 eventType;
                public float timeCode;
                public string eventName;
                public int size;
                public byte[] data;
            }

            /// <summary>
            /// Read and written as two 2-byte indices followed by two length-prefixed strings.
            /// </summary>
            public struct SlotAssignment
            {
                public Int16 chainIdx;
                public Int16 slotIdx;
                public string targetObjectNamespace;
                public string targetJointName;
            }

            /// <summary>
            /// One entry of the channel table plus the frames decoded from its dataOffset; the
            /// stored fields occupy exactly 20 bytes.
            /// </summary>
            public struct S3Channel
            {
                /// <summary>
                /// Offset of the actual channel data.
                /// </summary>
                public int dataOffset;
                public uint target;
                public float offset;
                public float scale;
                /// <summary>
                /// Number of frames.
                /// </summary>
                public Int16 numFrames;
                public byte channelType;
                public byte channelSubTarget;

                public Frame[] frames;
            }

            public struct Frame
            {
                /// <summary>
                /// Read and written as the first two 2-byte fields of every frame, before any index
                /// data.
                /// </summary>
                public Int16 startTick;

                public Int16 signFlags;

                public ushort[] indices;
                
                /// <summary>
                /// Used when indices are less than four to keep blocks aligned.
                /// </summary>
                public byte[] pad;  
            }
            #endregion
        }
        #endregion


        #region AnimationPackage data
        /// <summary>
        /// Field order W, X, Y, Z differs from the constructor's x, y, z, w and from the X, Y, Z, W
        /// order Clip reads and writes. Set fields by name rather than relying on layout.
        /// </summary>
        public struct Quaternion
        {
            public float W;
            public float X;
            public float Y;
            public float Z;
            public Quaternion(float x, float y, float z, float w)
            {
                X = x; Y = y; Z = z; W = w;
            }
        }
        #endregion


        #region AUDIO data

        public partial class AUD
        {
            /* standard definitions */
            public UInt32 ResourceType;
            /// <summary>
            /// TotalSamples1 comes from the optional loop section and TotalSamples2 from the block
            /// header read by ReadSingleBlock; the final count ends up in TotalSamples.
            /// </summary>
            public UInt32 TotalSamples1, SingleBlockSize, TotalSamples2;
            /// <summary>
            /// These defaults hold until a parser runs. Codec 5 selects the granule path, and
            /// isLooped and isHeaderless are 0/1 flags taken from Reserved.
            /// </summary>
            public byte isLooped = 0, isHeaderless = 0, Codec = 5, ChannelValue = 0;
            public ushort SampleRate = 0;
            public UInt32 Reserved = 0;
            /* essential for header rebuild */
            public int Parts;
            public long Offset;
            public UInt32 Block;
            public UInt16 Flags, BlockSize;
            public uint Samples, TotalSamples;
            public long FileSize;

            /// <summary>
            /// Dispatches on the resource type: one value is parsed as a single block, the other as
            /// headerless audio with part 0. Any other type leaves every field at its default.
            /// </summary>
            public AUD(Stream s, UInt32 resourceType)
            {
                #region Chunk internal properties from s
                ResourceType = resourceType;

                if (ResourceType == 0x01A527DB) ReadSingleBlock(s);
                else if (ResourceType == 0x01EEF63A) ReadHeaderless(s, 0);
                #endregion
            }
            /// <summary>
            /// Same dispatch, but passes part to the headerless reader; the single-block reader
            /// takes no part.
            /// </summary>
            public AUD(Stream s, UInt32 resourceType, int part)
            {
                #region Chunk internal properties from s
                ResourceType = resourceType;

                if (ResourceType == 0x01A527DB) ReadSingleBlock(s);
                else if (ResourceType == 0x01EEF63A) ReadHeaderless(s, part);
                #endregion
            }

            #region Extras
            #region Header + Data
            /* data is an XAS_Block 16bytes header + 60bytes audio data */
            public List<XAS_Block> XAS_Blocks;
            #endregion

            #region MSADPCM + Formats
            /// <summary>
            /// Created empty by ReadSingleBlock for every codec and filled only on the codec 5
            /// path.
            /// </summary>
            public List<Granule> Granules;
            #endregion
            #endregion

            /// <summary>
            /// Parses from position 0 in this order: a small big-endian header, an optional loop
            /// section, then the block size and sample count, and finally the body. The body
            /// becomes XAS blocks for codec 4 or granules for codec 5; any other codec sets only
            /// the header fields.
            /// </summary>
            public void ReadSingleBlock(Stream s)
            {
                s.Position = 0;
                BinaryReader binReader = new BinaryReader(s);

                //Initial bytes....
                Codec = binReader.ReadByte();
                // Multi-byte header values are big-endian. Each is reversed before BitConverter,
                // which on a little-endian machine reads the low byte first.
                ChannelValue = binReader.ReadByte();
                byte[] SampleRateBytes = binReader.ReadBytes(2);
                byte[] ReservedTotalSamplesBytes = binReader.ReadBytes(4);
                // The first of these four bytes doubles as a flag byte: it is kept in Reserved,
                // and only its low nibble stays in the count. So bytes 21 00 10 00 give Reserved
                // 0x21 (looped) and TotalSamples 0x01001000.
                Reserved = ReservedTotalSamplesBytes[0];
                ReservedTotalSamplesBytes[0] = (byte)(Reserved & 0x0F);
                Array.Reverse(SampleRateBytes);
                Array.Reverse(ReservedTotalSamplesBytes);
                SampleRate = BitConverter.ToUInt16(SampleRateBytes, 0);
                TotalSamples = BitConverter.ToUInt32(ReservedTotalSamplesBytes, 0);

                //get bit flags
                if ((Reserved & 0x20) != 0) isLooped = 1;
                if ((Reserved & 0x40) != 0) isHeaderless = 1;

                // Streams of 16 bytes or less skip this section, leaving SingleBlockSize and
                // TotalSamples2 at zero.
                if (s.Length > 16)
                {
                    // A looped stream carries an extra 4-byte sample count. When that count is
                    // non-zero, the next word is a block size, and reading jumps to
                    // SingleBlockSize + 12 before the second block header is read.
                    if (isLooped == 1)
                    {
                        byte[] TotalSamplesBytes = binReader.ReadBytes(4);
                        Array.Reverse(TotalSamplesBytes);
                        TotalSamples1 = BitConverter.ToUInt32(TotalSamplesBytes, 0);

                        if (TotalSamples1 != 0)
                        {
                            byte[] SingleBlockSizeBytes = binReader.ReadBytes(4);
                            Array.Reverse(SingleBlockSizeBytes);
                            SingleBlockSize = BitConverter.ToUInt32(SingleBlockSizeBytes, 0);
                            s.Position = SingleBlockSize + 12;
                        }
                    }
                    byte[] SingleBlockSizeBytes2 = binReader.ReadBytes(4);
                    byte[] TotalSamplesBytes2 = binReader.ReadBytes(4);
                    Array.Reverse(SingleBlockSizeBytes2);
                    Array.Reverse(TotalSamplesBytes2);
                    SingleBlockSize = BitConverter.ToUInt32(SingleBlockSizeBytes2, 0);
                    TotalSamples2 = BitConverter.ToUInt32(TotalSamplesBytes2, 0);

                    // After a loop section, the sample count from the second block header replaces
                    // the one from the main header.
                    if (TotalSamples1 != 0) TotalSamples = TotalSamples2;
                }
                
                #region Chunk next level down
                Granules = new List<Granule>();
                if (Codec == 4)
                {
                    // Each XAS block is 16 header + 60 data = 76 bytes, counted after subtracting
                    // 8 from the block size. SingleBlockSize 768 gives (768 - 8) / 76 = 10 blocks,
                    // or 20 when ChannelValue is 4. ReadBytes returns shorter arrays at the end of
                    // the stream rather than throwing.
                    int Count = (int)(SingleBlockSize - 8) / 76;
                    if (ChannelValue == 4) Count *= 2;

                    XAS_Blocks = new List<XAS_Block>();
                    for (int j = 0; j < Count; j++)
                    {
                        XAS_Block xasBlock = new XAS_Block();
                        xasBlock.XAS_Header = binReader.ReadBytes(16);
                        xasBlock.XAS_Data = binReader.ReadBytes(60);
                        XAS_Blocks.Add(xasBlock);
                    }
                }
                else if (Codec == 5)
                {
                    // The bit reader and binReader both work on s, and the granule loop ends once
                    // the stream position reaches its length.
                    BitReader bitReader = new BitReader(s);
                    while (s.Position < s.Length)
                    {
                        Granule granule = new Granule();
                        // The field widths passed to Read are 8, 2, 2, 2, 2 and 1. Mono mode gives
                        // one channel and any other mode two.
                        granule.UncompressedSamples = (byte)bitReader.Read(8);
                        granule.MPEGversion = (byte)bitReader.Read(2); //2bits
                        granule.MPEGsampleRateIndex = (byte)bitReader.Read(2);
                        granule.MPEGchannelMode = (byte)bitReader.Read(2);
                        granule.MPEGmodeExtension = (byte)bitReader.Read(2);
                        granule.Index = (byte)bitReader.Read(1); //1bit
                        granule.MPEGchannels = granule.MPEGchannelMode == (int)MPEG.Mode.Mono ? 1 : 2;
                        granule.channelInfo = new ChannelInfo[granule.MPEGchannels];

                        // The 4-bit Scfsi per channel is present only when Index is 1 and the
                        // version is MPEG1.
                        if (granule.Index == 1 && granule.MPEGversion == (int)MPEG.Version.MPEG1)
                        {
                            for (int j = 0; j < granule.MPEGchannels; j++)
                            {
                                granule.channelInfo[j].Scfsi = (uint)bitReader.Read(4);
                            }
                        }

                        for (int j = 0; j < granule.MPEGchannels; j++)
                        {
                            // Size is a 12-bit count, so at most 4095 per channel. The second
                            // side-info word is 15 bits for MPEG1 and 19 for other versions.
                            granule.channelInfo[j].Size = bitReader.Read(12);
                            granule.channelInfo[j].SideInfo0 = (uint)bitReader.Read(32);
                            if(granule.MPEGversion == (int)MPEG.Version.MPEG1) granule.channelInfo[j].SideInfo1 = (uint)bitReader.Read(15);
                            else granule.channelInfo[j].SideInfo1 = (uint)bitReader.Read(19);
                        }

                        // The sizes are summed and consumed in chunks of at most 8 bits, each
                        // stored as one byte, so 20 bits become bytes holding 8, 8 and 4 bits.
                        uint CumulativeSize = 0;
                        for (int j = 0; j < granule.MPEGchannels; j++)
                        {
                            CumulativeSize += (uint)granule.channelInfo[j].Size;
                        }

                        granule.Data = new MemoryStream();
                        while (CumulativeSize != 0)
                        {
                            int bits = Math.Min(8, (int)CumulativeSize);
                            int fb = bitReader.Read(bits);
                            granule.Data.WriteByte((byte)fb);
                            CumulativeSize -= (uint)bits;
                        }
                        granule.Data.Position = 0;

                        // Align is called before the next field. binReader then reads the
                        // uncompressed section from the same stream s.
                        bitReader.Align();

                        // A value of 238 in UncompressedSamples introduces big-endian count and
                        // offset words, then UncCount * channels 16-bit samples read in the
                        // reader's little-endian order. For example, 576 stereo samples are 1152
                        // values, or 2304 bytes. Their size is checked in 64 bits against the
                        // remaining bytes before allocating.
                        if (granule.UncompressedSamples == 238)
                        {
                            byte[] UncCountBytes = binReader.ReadBytes(4);
                            byte[] UncOffsetBytes = binReader.ReadBytes(4);
                            Array.Reverse(UncCountBytes);
                            Array.Reverse(UncOffsetBytes);
                            granule.UncCount = BitConverter.ToInt32(UncCountBytes, 0);
                            granule.UncOffset = BitConverter.ToInt32(UncOffsetBytes, 0);
                            if (granule.UncCount > 0)
                            {
                                if ((long)granule.UncCount * granule.MPEGchannels * 2 > s.Length - s.Position)
                                {
                                    throw new EndOfStreamException();
                                }
                                granule.UncData = new ushort[granule.UncCount * granule.MPEGchannels];
                                for (int j = 0; j < (granule.UncCount * granule.MPEGchannels); j++)
                                {
                                    granule.UncData[j] = binReader.ReadUInt16();
                                }
                            }
                        }
                        Granules.Add(granule);
                    }
                }
                #endregion
            }
        }
        #endregion
    }
}
