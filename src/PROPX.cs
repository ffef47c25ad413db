/*
 * Reads and writes one binary property record that describes sound samples, conditions, mood
 * tables, gain settings and typed configuration entries. The constructor parses the whole stream
 * from the start in a fixed field order, and WriteFile emits the same fields in the same order, so
 * the two methods must be changed together. Most sections are a 32-bit count followed by that many
 * fixed-size entries. Typed configuration values go through ReadDataType and WriteDataType, which
 * pick the payload layout from a ushort tag. The `version` field gates trailing sections: a
 * section is present only when the version is at least 2, 3, 4, 5 or 6.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing.Design;

namespace TS4SoundTool
{
    public class PROPX
    {
        /// <summary>
        /// Read first. It decides which trailing sections the constructor reads and WriteFile
        /// writes, so changing it on a loaded record changes the output layout.
        /// </summary>
        public short version { get; set; }
        /// <summary>
        /// The TypeConverter attribute sends display and editing of this value in a property grid
        /// through the named converter.
        /// </summary>
        [TypeConverter(typeof(ULongToHexTypeConverter))]
        public ulong parentKey { get; set; }
        public string name;
        public ulong instance;
        public byte isLooped;
        /// <summary>
        /// WriteFile writes this count and then loops over `samples` with it. It is not refreshed
        /// from the array, so `samples` must hold at least this many items when it is non-zero.
        /// </summary>
        public int sampleSize;
        /// <summary>
        /// Stays null when the stored count is zero or negative, because the constructor only
        /// allocates for a positive count.
        /// </summary>
        public ulong[] samples;

        /// <summary>
        /// One point of a curve value. It takes 20 bytes on disk, as five floats in the order the
        /// properties are declared here, so a two-point curve holds 40 bytes after its count.
        /// </summary>
        public class ResponseCurveData
        {
            public float inputValue { get; set; }
            public float outputValue { get; set; }
            public float previousInputValue { get; set; }
            public float previousOutputValue { get; set; }
            public float deltaRatio { get; set; }
        }

        /// <summary>
        /// A typed key/value pair stored as a uint key, a ushort type tag and then a payload whose
        /// layout depends on the tag.
        /// </summary>
        public class ConfigurationEntry
        {
            [TypeConverter(typeof(UIntToHexTypeConverter))]
            public uint key { get; set; }
            public eDataType dataType { get; set; }
            /// <summary>
            /// The runtime type follows dataType: byte for BOOL, uint, ulong, float, char[] for
            /// STRING, ResponseCurveData[] for CURVE, ulong[] for LONG_SET. It is null for UNKNOWN,
            /// for any untagged value and for empty variable-length payloads.
            /// </summary>
            [TypeConverter(typeof(ConfigurationEntryTypeConverter))]
            public object value { get; set; }
        }

        public class GlobalCondition
        {
            /// <summary>
            /// WriteFile uses this stored count, not the array length, so `configEntries` must hold
            /// at least this many entries when it is non-zero.
            /// </summary>
            public uint numConfigEntries { get; set; }
            public ConfigurationEntry[] configEntries { get; set; }
        }
        /// <summary>
        /// The count fields here follow one rule. On read they hold the count from the stream. On
        /// write they are overwritten with the array length when the array is non-null, and
        /// otherwise the stored count is written unchanged.
        /// </summary>
        public int globalConditionSize;
        public GlobalCondition[] globalConditions { get; set; }

        /// <summary>
        /// On disk this is a uint key, a uint count and that many floats. An entry with size 3
        /// takes 4 + 4 + 12 = 20 bytes.
        /// </summary>
        public class InteractiveMusicEntry
        {
            [TypeConverter(typeof(UIntToHexTypeConverter))]
            public uint key { get; set; }
            /// <summary>
            /// Drives both loops in the same way that `numConfigEntries` does. WriteFile does not
            /// resync it from `data`.
            /// </summary>
            public uint size { get; set; }
            public float[] data { get; set; }
        }
        public int interactiveMusicSize;
        public InteractiveMusicEntry[] interactiveMusicEntries { get; set; }

        /// <summary>
        /// Each entry takes 12 bytes on disk: an 8-byte key followed by a 4-byte float.
        /// </summary>
        public class HashEntry64_Float
        {
            [TypeConverter(typeof(ULongToHexTypeConverter))]
            public ulong key { get; set; }
            public float value { get; set; }
        }
        /// <summary>
        /// The four mood tables that follow share this entry type and are stored one after another
        /// in this order.
        /// </summary>
        public int moodPitchChangeSize;
        public HashEntry64_Float[] moodPitchChanges { get; set; }
        public int moodFreqPeriodsSize;
        public HashEntry64_Float[] moodFreqPeriods { get; set; }
        public int moodFreqOffsetsSize;
        public HashEntry64_Float[] moodFreqOffsets { get; set; }
        public int moodAttenuationsSize;
        public HashEntry64_Float[] moodAttenuations { get; set; }

        /// <summary>
        /// The flag is kept as a raw byte, so any value from 0 to 255 is read and written back
        /// unchanged. Each entry takes 9 bytes on disk.
        /// </summary>
        public class HashEntry64_Bool
        {
            [TypeConverter(typeof(ULongToHexTypeConverter))]
            public ulong key { get; set; }
            public byte value { get; set; }
        }
        public int moodPlaysSize;
        public HashEntry64_Bool[] moodPlays { get; set; }

        /// <summary>
        /// Uses a 32-bit key, unlike the mood tables, so each entry takes 8 bytes on disk.
        /// </summary>
        public class HashEntry32_Float
        {
            [TypeConverter(typeof(UIntToHexTypeConverter))]
            public uint key { get; set; }
            public float value { get; set; }
        }
        public int vuMeterFacialOverlayModsOffsetSize;
        public HashEntry32_Float[] vuMeterFacialOverlayModsOffsets { get; set; }
        public int vuMeterFacialOverlayModsScaleSize;
        public HashEntry32_Float[] vuMeterFacialOverlayModsScales { get; set; }

        /// <summary>
        /// Stored on disk as a ushort. A tag that matches no branch in ReadDataType, including
        /// CEDT_UNKNOWN, produces no payload bytes and a null value.
        /// </summary>
        public enum eDataType : ushort
        {
            CEDT_UNKNOWN = 0x0,
            CEDT_FLOAT = 0x1,
            CEDT_UINT32 = 0x2,
            CEDT_UINT64 = 0x3,
            CEDT_BOOL = 0x4,
            CEDT_STRING = 0x5,
            CEDT_CURVE = 0x6,
            CEDT_LONG_SET = 0x7,
        }
        public float gain { get; set; }
        public float attenuation { get; set; }
        /// <summary>
        /// These four are read and written with BinaryReader.ReadChar and BinaryWriter.Write(char).
        /// Their byte width therefore depends on the stream encoding, which is one byte for ASCII
        /// values under the default UTF-8.
        /// </summary>
        public char bAggregateGain { get; set; }
        public char bPolyphonyDiffersFromBase1 { get; set; }
        public char bPolyphonyDiffersFromBase2 { get; set; }
        public char bPolyphonyDiffersFromBase3 { get; set; }
        /// <summary>
        /// Stored as a List rather than an array, so entries can be added or removed through the
        /// collection editor. WriteFile refreshes this count from `properties.Count`.
        /// </summary>
        public int numProperties;
        [Editor(typeof(MyCollectionEditor), typeof(UITypeEditor))]
        public List<ConfigurationEntry> properties { get; set; }

        /// <summary>
        /// Each entry takes 12 bytes on disk: an 8-byte key followed by a uint.
        /// </summary>
        public class HashEntry64_UINT32
        {
            [TypeConverter(typeof(ULongToHexTypeConverter))]
            public ulong key { get; set; }
            public uint value { get; set; }
        }
        /// <summary>
        /// Present only when version is at least 2.
        /// </summary>
        public int samplesWeightsSize;
        public HashEntry64_UINT32[] samplesWeights { get; set; }
        /// <summary>
        /// Present only when version is at least 3.
        /// </summary>
        public int unknown1Size;
        public HashEntry64_UINT32[] unknown1 { get; set; }
        /// <summary>
        /// unknown2 through unknown5 are present only when version is at least 4. They are stored
        /// in numeric order.
        /// </summary>
        public int unknown2Size;
        public HashEntry64_Bool[] unknown2 { get; set; }
        public int unknown3Size;
        public HashEntry64_Bool[] unknown3 { get; set; }
        public int unknown4Size;
        public HashEntry64_Bool[] unknown4 { get; set; }
        public int unknown5Size;
        public HashEntry64_Bool[] unknown5 { get; set; }
        /// <summary>
        /// Present only when version is at least 5.
        /// </summary>
        public int unknown6Size;
        public HashEntry64_Bool[] unknown6 { get; set; }
        /// <summary>
        /// Present only when version is at least 6.
        /// </summary>
        public int unknown7Size;
        public HashEntry64_Bool[] unknown7 { get; set; }
        /// <summary>
        /// Neither the constructor nor WriteFile sets this field, so a parsed record keeps this
        /// default until other code changes it.
        /// </summary>
        public AudioType audioType = AudioType.SoundEvent;
        public bool hasChanges = false;

        /// <summary>
        /// Parses the record in one pass. Each section's count must be read before its entries, and
        /// every later offset depends on all earlier sections having been fully consumed.
        /// </summary>
        public PROPX(BinaryReader br)
        {
            // Rewinds so parsing always starts at offset 0 wherever the reader was left. This
            // requires a seekable stream.
            br.BaseStream.Position = 0;
            version = br.ReadInt16();
            parentKey = br.ReadUInt64();
            sampleSize = br.ReadInt32();
            // A negative count is treated like zero here. The other sections test only `!= 0`, so
            // a negative count there makes the array allocation throw OverflowException.
            if (sampleSize > 0)
            {
                samples = new ulong[sampleSize];
                for (int i = 0; i < sampleSize; i++)
                {
                    samples[i] = br.ReadUInt64();
                }
            }
            globalConditionSize = br.ReadInt32();
            if (globalConditionSize != 0)
            {
                globalConditions = new GlobalCondition[globalConditionSize];
                for (int i = 0; i < globalConditionSize; i++)
                {
                    GlobalCondition globalCondition = new GlobalCondition();
                    // Each condition has its own entry count, so one condition can be empty while
                    // the next holds entries.
                    globalCondition.numConfigEntries = br.ReadUInt32();
                    if (globalCondition.numConfigEntries != 0)
                    {
                        globalCondition.configEntries = new ConfigurationEntry[globalCondition.numConfigEntries];
                        for (int u = 0; u < globalCondition.numConfigEntries; u++)
                        {
                            ConfigurationEntry configEntry = new ConfigurationEntry();
                            configEntry.key = br.ReadUInt32();
                            // The tag must be read before the value because ReadDataType needs it
                            // to know how many bytes to consume.
                            configEntry.dataType = (eDataType)br.ReadUInt16();
                            configEntry.value = ReadDataType(br, configEntry.dataType);
                            globalCondition.configEntries[u] = configEntry;
                        }
                    }
                    globalConditions[i] = globalCondition;
                }
            }
            interactiveMusicSize = br.ReadInt32();
            if (interactiveMusicSize != 0)
            {
                interactiveMusicEntries = new InteractiveMusicEntry[interactiveMusicSize];
                for (int i = 0; i < interactiveMusicSize; i++)
                {
                    InteractiveMusicEntry interactiveMusicEntry = new InteractiveMusicEntry();
                    interactiveMusicEntry.key = br.ReadUInt32();
                    interactiveMusicEntry.size = br.ReadUInt32();
                    // A zero size leaves `data` null. WriteFile then reads no floats because it
                    // loops on `size`.
                    if (interactiveMusicEntry.size != 0)
                    {
                        interactiveMusicEntry.data = new float[interactiveMusicEntry.size];
                        for (int j = 0; j < interactiveMusicEntry.size; j++)
                        {
                            interactiveMusicEntry.data[j] = br.ReadSingle();
                        }
                    }
                    interactiveMusicEntries[i] = interactiveMusicEntry;
                }
            }

            // The next four sections share one layout: count, then count × 12 bytes. Three entries
            // therefore take 4 + 36 = 40 bytes.
            moodPitchChangeSize = br.ReadInt32();
            if (moodPitchChangeSize != 0)
            {
                moodPitchChanges = new HashEntry64_Float[moodPitchChangeSize];
                for (int i = 0; i < moodPitchChangeSize; i++)
                {
                    HashEntry64_Float hashEntry = new HashEntry64_Float();
                    hashEntry.key = br.ReadUInt64();
                    hashEntry.value = br.ReadSingle();
                    moodPitchChanges[i] = hashEntry;
                }
            }
            moodFreqPeriodsSize = br.ReadInt32();
            if (moodFreqPeriodsSize != 0)
            {
                moodFreqPeriods = new HashEntry64_Float[moodFreqPeriodsSize];
                for (int i = 0; i < moodFreqPeriodsSize; i++)
                {
                    HashEntry64_Float hashEntry = new HashEntry64_Float();
                    hashEntry.key = br.ReadUInt64();
                    hashEntry.value = br.ReadSingle();
                    moodFreqPeriods[i] = hashEntry;
                }
            }
            moodFreqOffsetsSize = br.ReadInt32();
            if (moodFreqOffsetsSize != 0)
            {
                moodFreqOffsets = new HashEntry64_Float[moodFreqOffsetsSize];
                for (int i = 0; i < moodFreqOffsetsSize; i++)
                {
                    HashEntry64_Float hashEntry = new HashEntry64_Float();
                    hashEntry.key = br.ReadUInt64();
                    hashEntry.value = br.ReadSingle();
                    moodFreqOffsets[i] = hashEntry;
                }
            }
            moodAttenuationsSize = br.ReadInt32();
            if (moodAttenuationsSize != 0)
            {
                moodAttenuations = new HashEntry64_Float[moodAttenuationsSize];
                for (int i = 0; i < moodAttenuationsSize; i++)
                {
                    HashEntry64_Float hashEntry = new HashEntry64_Float();
                    hashEntry.key = br.ReadUInt64();
                    hashEntry.value = br.ReadSingle();
                    moodAttenuations[i] = hashEntry;
                }
            }
            moodPlaysSize = br.ReadInt32();
            if (moodPlaysSize != 0)
            {
                moodPlays = new HashEntry64_Bool[moodPlaysSize];
                for (int i = 0; i < moodPlaysSize; i++)
                {
                    HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                    hashEntry.key = br.ReadUInt64();
                    // A single byte per flag, so each entry is 8 + 1 bytes.
                    hashEntry.value = br.ReadByte();
                    moodPlays[i] = hashEntry;
                }
            }
            // These two sections use 4-byte keys, so each entry is 8 bytes after the count.
            vuMeterFacialOverlayModsOffsetSize = br.ReadInt32();
            if (vuMeterFacialOverlayModsOffsetSize != 0)
            {
                vuMeterFacialOverlayModsOffsets = new HashEntry32_Float[vuMeterFacialOverlayModsOffsetSize];
                for (int i = 0; i < vuMeterFacialOverlayModsOffsetSize; i++)
                {
                    HashEntry32_Float hashEntry = new HashEntry32_Float();
                    hashEntry.key = br.ReadUInt32();
                    hashEntry.value = br.ReadSingle();
                    vuMeterFacialOverlayModsOffsets[i] = hashEntry;
                }
            }
            vuMeterFacialOverlayModsScaleSize = br.ReadInt32();
            if (vuMeterFacialOverlayModsScaleSize != 0)
            {
                vuMeterFacialOverlayModsScales = new HashEntry32_Float[vuMeterFacialOverlayModsScaleSize];
                for (int i = 0; i < vuMeterFacialOverlayModsScaleSize; i++)
                {
                    HashEntry32_Float hashEntry = new HashEntry32_Float();
                    hashEntry.key = br.ReadUInt32();
                    hashEntry.value = br.ReadSingle();
                    vuMeterFacialOverlayModsScales[i] = hashEntry;
                }
            }
            // A fixed block with no count: two floats and then four characters.
            gain = br.ReadSingle();
            attenuation = br.ReadSingle();
            bAggregateGain = br.ReadChar();
            bPolyphonyDiffersFromBase1 = br.ReadChar();
            bPolyphonyDiffersFromBase2 = br.ReadChar();
            bPolyphonyDiffersFromBase3 = br.ReadChar();
            numProperties = br.ReadInt32();
            // Unlike the arrays, the list is always created, even for zero entries. A negative
            // count simply skips the loop and leaves the list empty.
            properties = new List<ConfigurationEntry>();
            for (int u = 0; u < numProperties; u++)
            {
                ConfigurationEntry configEntry = new ConfigurationEntry();
                configEntry.key = br.ReadUInt32();
                configEntry.dataType = (eDataType)br.ReadUInt16();
                configEntry.value = ReadDataType(br, configEntry.dataType);
                properties.Add(configEntry);
            }

            // Older versions end after the properties, so these checks stop reading before data
            // that such a record does not contain.
            if (version >= 2)
            {
                samplesWeightsSize = br.ReadInt32();
                if (samplesWeightsSize != 0)
                {
                    samplesWeights = new HashEntry64_UINT32[samplesWeightsSize];
                    for (int i = 0; i < samplesWeightsSize; i++)
                    {
                        HashEntry64_UINT32 hashEntry = new HashEntry64_UINT32();
                        hashEntry.key = br.ReadUInt64();
                        hashEntry.value = br.ReadUInt32();
                        samplesWeights[i] = hashEntry;
                    }
                }
            }
            if (version >= 3)
            {
                unknown1Size = br.ReadInt32();
                if (unknown1Size != 0)
                {
                    unknown1 = new HashEntry64_UINT32[unknown1Size];
                    for (int i = 0; i < unknown1Size; i++)
                    {
                        HashEntry64_UINT32 hashEntry = new HashEntry64_UINT32();
                        hashEntry.key = br.ReadUInt64();
                        hashEntry.value = br.ReadUInt32();
                        unknown1[i] = hashEntry;
                    }
                }
            }
            if (version >= 4)
            {
                unknown2Size = br.ReadInt32();
                if (unknown2Size != 0)
                {
                    unknown2 = new HashEntry64_Bool[unknown2Size];
                    for (int i = 0; i < unknown2Size; i++)
                    {
                        HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                        hashEntry.key = br.ReadUInt64();
                        hashEntry.value = br.ReadByte();
                        unknown2[i] = hashEntry;
                    }
                }
                unknown3Size = br.ReadInt32();
                if (unknown3Size != 0)
                {
                    unknown3 = new HashEntry64_Bool[unknown3Size];
                    for (int i = 0; i < unknown3Size; i++)
                    {
                        HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                        hashEntry.key = br.ReadUInt64();
                        hashEntry.value = br.ReadByte();
                        unknown3[i] = hashEntry;
                    }
                }
                unknown4Size = br.ReadInt32();
                if (unknown4Size != 0)
                {
                    unknown4 = new HashEntry64_Bool[unknown4Size];
                    for (int i = 0; i < unknown4Size; i++)
                    {
                        HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                        hashEntry.key = br.ReadUInt64();
                        hashEntry.value = br.ReadByte();
                        unknown4[i] = hashEntry;
                    }
                }
                unknown5Size = br.ReadInt32();
                if (unknown5Size != 0)
                {
                    unknown5 = new HashEntry64_Bool[unknown5Size];
                    for (int i = 0; i < unknown5Size; i++)
                    {
                        HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                        hashEntry.key = br.ReadUInt64();
                        hashEntry.value = br.ReadByte();
                        unknown5[i] = hashEntry;
                    }
                }
                // Nested inside the version 4 block, so versions 5 and 6 add one section each on
                // top of the four sections that version 4 adds.
                if (version >= 5)
                {
                    unknown6Size = br.ReadInt32();
                    if (unknown6Size != 0)
                    {
                        unknown6 = new HashEntry64_Bool[unknown6Size];
                        for (int i = 0; i < unknown6Size; i++)
                        {
                            HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                            hashEntry.key = br.ReadUInt64();
                            hashEntry.value = br.ReadByte();
                            unknown6[i] = hashEntry;
                        }
                    }
                }
                if (version >= 6)
                {
                    unknown7Size = br.ReadInt32();
                    if (unknown7Size != 0)
                    {
                        unknown7 = new HashEntry64_Bool[unknown7Size];
                        for (int i = 0; i < unknown7Size; i++)
                        {
                            HashEntry64_Bool hashEntry = new HashEntry64_Bool();
                            hashEntry.key = br.ReadUInt64();
                            hashEntry.value = br.ReadByte();
                            unknown7[i] = hashEntry;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the record in the exact order the constructor reads it. Counts are synced from
        /// arrays where the code does so, and the version gates match the constructor's gates. The
        /// writer's position is not reset, so output starts wherever the stream currently is.
        /// </summary>
        public void WriteFile(BinaryWriter bw)
        {
            bw.Write(version);
            bw.Write(parentKey);
            // Written from the stored count, not from `samples.Length`, because this section has
            // no array-length sync step.
            bw.Write(sampleSize);
            for (int i = 0; i < sampleSize; i++)
            {
                bw.Write(samples[i]);
            }
            // Syncing the count from the array lets edits that replace the array keep the count
            // consistent. When the array is null, the stored count is written, which is 0 for a
            // section read as empty.
            if (globalConditions != null)
                globalConditionSize = globalConditions.Length;
            bw.Write(globalConditionSize);
            for (int i = 0; i < globalConditionSize; i++)
            {
                // The per-condition count is written as stored, and the inner loop indexes
                // `configEntries` up to that count.
                bw.Write(globalConditions[i].numConfigEntries);
                for (int u = 0; u < globalConditions[i].numConfigEntries; u++)
                {
                    bw.Write(globalConditions[i].configEntries[u].key);
                    // The tag is written as a ushort right before the payload, mirroring the read
                    // order that WriteDataType relies on.
                    bw.Write((ushort)globalConditions[i].configEntries[u].dataType);
                    WriteDataType(bw, globalConditions[i].configEntries[u].dataType, globalConditions[i].configEntries[u].value);
                }
            }

            if (interactiveMusicEntries != null)
                interactiveMusicSize = interactiveMusicEntries.Length;
            bw.Write(interactiveMusicSize);
            for (int i = 0; i < interactiveMusicSize; i++)
            {
                bw.Write(interactiveMusicEntries[i].key);
                // The stored size, not `data.Length`, controls how many floats are written.
                bw.Write(interactiveMusicEntries[i].size);
                for (int j = 0; j < interactiveMusicEntries[i].size; j++)
                {
                    bw.Write(interactiveMusicEntries[i].data[j]);
                }
            }

            if (moodPitchChanges != null)
                moodPitchChangeSize = moodPitchChanges.Length;
            bw.Write(moodPitchChangeSize);
            for (int i = 0; i < moodPitchChangeSize; i++)
            {
                bw.Write(moodPitchChanges[i].key);
                bw.Write(moodPitchChanges[i].value);
            }
            if (moodFreqPeriods != null)
                moodFreqPeriodsSize = moodFreqPeriods.Length;
            bw.Write(moodFreqPeriodsSize);
            for (int i = 0; i < moodFreqPeriodsSize; i++)
            {
                bw.Write(moodFreqPeriods[i].key);
                bw.Write(moodFreqPeriods[i].value);
            }
            if (moodFreqOffsets != null)
                moodFreqOffsetsSize = moodFreqOffsets.Length;
            bw.Write(moodFreqOffsetsSize);
            for (int i = 0; i < moodFreqOffsetsSize; i++)
            {
                bw.Write(moodFreqOffsets[i].key);
                bw.Write(moodFreqOffsets[i].value);
            }
            if (moodAttenuations != null)
                moodAttenuationsSize = moodAttenuations.Length;
            bw.Write(moodAttenuationsSize);
            for (int i = 0; i < moodAttenuationsSize; i++)
            {
                bw.Write(moodAttenuations[i].key);
                bw.Write(moodAttenuations[i].value);
            }
            if (moodPlays != null)
                moodPlaysSize = moodPlays.Length;
            bw.Write(moodPlaysSize);
            for (int i = 0; i < moodPlaysSize; i++)
            {
                bw.Write(moodPlays[i].key);
                bw.Write(moodPlays[i].value);
            }
            if (vuMeterFacialOverlayModsOffsets != null)
                vuMeterFacialOverlayModsOffsetSize = vuMeterFacialOverlayModsOffsets.Length;
            bw.Write(vuMeterFacialOverlayModsOffsetSize);
            for (int i = 0; i < vuMeterFacialOverlayModsOffsetSize; i++)
            {
                bw.Write(vuMeterFacialOverlayModsOffsets[i].key);
                bw.Write(vuMeterFacialOverlayModsOffsets[i].value);
            }
            if (vuMeterFacialOverlayModsScales != null)
                vuMeterFacialOverlayModsScaleSize = vuMeterFacialOverlayModsScales.Length;
            bw.Write(vuMeterFacialOverlayModsScaleSize);
            for (int i = 0; i < vuMeterFacialOverlayModsScaleSize; i++)
            {
                bw.Write(vuMeterFacialOverlayModsScales[i].key);
                bw.Write(vuMeterFacialOverlayModsScales[i].value);
            }

            // Same fixed block as on read: two floats and four characters, with no count prefix.
            bw.Write(gain);
            bw.Write(attenuation);
            bw.Write(bAggregateGain);
            bw.Write(bPolyphonyDiffersFromBase1);
            bw.Write(bPolyphonyDiffersFromBase2);
            bw.Write(bPolyphonyDiffersFromBase3);
            if (properties != null)
                numProperties = properties.Count;
            bw.Write(numProperties);
            for (int u = 0; u < numProperties; u++)
            {
                bw.Write(properties[u].key);
                bw.Write((ushort)properties[u].dataType);
                WriteDataType(bw, properties[u].dataType, properties[u].value);
            }

            // These version checks match the constructor's, so a record written with a given
            // version can be read back with the same section layout.
            if (version >= 2)
            {
                if (samplesWeights != null)
                    samplesWeightsSize = samplesWeights.Length;
                bw.Write(samplesWeightsSize);
                for (int i = 0; i < samplesWeightsSize; i++)
                {
                    bw.Write(samplesWeights[i].key);
                    bw.Write(samplesWeights[i].value);
                }
            }
            if (version >= 3)
            {
                if (unknown1 != null)
                    unknown1Size = unknown1.Length;
                bw.Write(unknown1Size);
                for (int i = 0; i < unknown1Size; i++)
                {
                    bw.Write(unknown1[i].key);
                    bw.Write(unknown1[i].value);
                }
            }
            if (version >= 4)
            {
                if (unknown2 != null)
                    unknown2Size = unknown2.Length;
                bw.Write(unknown2Size);
                for (int i = 0; i < unknown2Size; i++)
                {
                    bw.Write(unknown2[i].key);
                    bw.Write(unknown2[i].value);
                }
                if (unknown3 != null)
                    unknown3Size = unknown3.Length;
                bw.Write(unknown3Size);
                for (int i = 0; i < unknown3Size; i++)
                {
                    bw.Write(unknown3[i].key);
                    bw.Write(unknown3[i].value);
                }
                if (unknown4 != null)
                    unknown4Size = unknown4.Length;
                bw.Write(unknown4Size);
                for (int i = 0; i < unknown4Size; i++)
                {
                    bw.Write(unknown4[i].key);
                    bw.Write(unknown4[i].value);
                }
                if (unknown5 != null)
                    unknown5Size = unknown5.Length;
                bw.Write(unknown5Size);
                for (int i = 0; i < unknown5Size; i++)
                {
                    bw.Write(unknown5[i].key);
                    bw.Write(unknown5[i].value);
                }
                // As on read, version 5 and 6 sections are written only inside the version 4
                // block.
                if (version >= 5)
                {
                    if (unknown6 != null)
                        unknown6Size = unknown6.Length;
                    bw.Write(unknown6Size);
                    for (int i = 0; i < unknown6Size; i++)
                    {
                        bw.Write(unknown6[i].key);
                        bw.Write(unknown6[i].value);
                    }
                }
                if (version >= 6)
                {
                    if (unknown7 != null)
                        unknown7Size = unknown7.Length;
                    bw.Write(unknown7Size);
                    for (int i = 0; i < unknown7Size; i++)
                    {
                        bw.Write(unknown7[i].key);
                        bw.Write(unknown7[i].value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads one payload for the given tag and returns it boxed as an object. The caller must
        /// already have read the key and the tag, and the stream must sit at the payload's first
        /// byte.
        /// </summary>
        public object ReadDataType(BinaryReader br, eDataType dataType)
        {
            object result = null;

            if (dataType == eDataType.CEDT_BOOL)
            {
                // The BOOL tag keeps a raw byte rather than converting to bool, so WriteDataType
                // can unbox it as a byte.
                result = br.ReadByte();
            }
            else if (dataType == eDataType.CEDT_UINT32)
            {
                result = br.ReadUInt32();
            }
            else if (dataType == eDataType.CEDT_UINT64)
            {
                result = br.ReadUInt64();
            }
            else if (dataType == eDataType.CEDT_FLOAT)
            {
                result = br.ReadSingle();
            }
            else if (dataType == eDataType.CEDT_STRING)
            {
                // A 32-bit count followed by that many characters decoded with the reader's
                // encoding. A zero count yields null, not an empty array.
                int length = br.ReadInt32();
                if (length != 0)
                    result = br.ReadChars(length);
            }
            else if (dataType == eDataType.CEDT_CURVE)
            {
                // A count followed by count × 20 bytes. A count of 2 consumes 4 + 40 = 44 bytes,
                // and a zero count leaves the result null.
                int length = br.ReadInt32();
                if (length != 0)
                {
                    ResponseCurveData[] temp = new ResponseCurveData[length];
                    for (int i = 0; i < length; i++)
                    {
                        temp[i] = new ResponseCurveData();
                        temp[i].inputValue = br.ReadSingle();
                        temp[i].outputValue = br.ReadSingle();
                        temp[i].previousInputValue = br.ReadSingle();
                        temp[i].previousOutputValue = br.ReadSingle();
                        temp[i].deltaRatio = br.ReadSingle();
                    }
                    result = temp;
                }
            }
            else if (dataType == eDataType.CEDT_LONG_SET)
            {
                // A count followed by count × 8 bytes of ulong values. A zero count leaves the
                // result null.
                int length = br.ReadInt32();
                if (length != 0)
                {
                    ulong[] temp = new ulong[length];
                    for (int i = 0; i < length; i++)
                    {
                        temp[i] = br.ReadUInt64();
                    }
                    result = temp;
                }
            }
            // Null when the tag matched no branch; in that case nothing was read from the stream.
            return result;
        }

        /// <summary>
        /// The inverse of ReadDataType. The value must be boxed as the exact type that ReadDataType
        /// produces for the tag, because an unboxing cast to any other type throws
        /// InvalidCastException, for example an int under CEDT_UINT32.
        /// </summary>
        public void WriteDataType(BinaryWriter bw, eDataType dataType, object value)
        {
            if (dataType == eDataType.CEDT_BOOL)
            {
                bw.Write((byte)value);
            }
            else if (dataType == eDataType.CEDT_UINT32)
            {
                // A value edited as a boxed uint writes 4 bytes. Any other boxed type, even one
                // with the same numeric value, fails this cast.
                bw.Write((uint)value);
            }
            else if (dataType == eDataType.CEDT_UINT64)
            {
                bw.Write((ulong)value);
            }
            else if (dataType == eDataType.CEDT_FLOAT)
            {
                bw.Write((float)value);
            }
            else if (dataType == eDataType.CEDT_STRING)
            {
                // A null value writes just a zero count. This matches ReadDataType, which turns a
                // zero count back into null, so an empty string round-trips as null.
                if (value != null)
                {
                    // The `as` cast requires a char[]. Any other value, such as a System.String,
                    // becomes null and makes Count() throw.
                    char[] temp = value as char[];
                    int length = temp.Count();
                    // The prefix is the character count, and BinaryWriter.Write(char[]) then
                    // encodes those characters with the writer's encoding.
                    bw.Write(length);
                    bw.Write(temp);
                }
                else
                    bw.Write(0);
            }
            else if (dataType == eDataType.CEDT_CURVE)
            {
                if (value != null)
                {
                    ResponseCurveData[] temp = value as ResponseCurveData[];
                    // Each point is written as five floats in the same order ReadDataType reads
                    // them, so three points produce 4 + 60 = 64 bytes.
                    int length = temp.Count();
                    bw.Write(length);
                    for (int i = 0; i < length; i++)
                    {
                        bw.Write(temp[i].inputValue);
                        bw.Write(temp[i].outputValue);
                        bw.Write(temp[i].previousInputValue);
                        bw.Write(temp[i].previousOutputValue);
                        bw.Write(temp[i].deltaRatio);
                    }
                }
                else
                    bw.Write(0);
            }
            else if (dataType == eDataType.CEDT_LONG_SET)
            {
                if (value != null)
                {
                    // Requires a ulong[]. The count prefix and one 8-byte value per element match
                    // the read side, so two values produce 4 + 16 = 20 bytes.
                    ulong[] temp = value as ulong[];
                    int length = temp.Count();
                    bw.Write(length);
                    for (int i = 0; i < length; i++)
                    {
                        bw.Write(temp[i]);
                    }
                }
                else
                    bw.Write(0);
            }
        }
    }
}
