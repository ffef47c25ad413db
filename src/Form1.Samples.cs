/*
 * Moves sounds between files on disk, the open package and a grid whose rows are keyed by a
 * 16-digit hex instance. Importing takes an instance from the file name or hashes the name. If any
 * package in lookupCPacks already holds that key, nothing is added; otherwise the file is encoded
 * or copied into a pooled temp slot, its granules are reshaped, and one or two compressed
 * resources go into package. Exporting walks the grid, has CreateSourceFile extract each row's
 * resource into a temp slot, then copies it out or decodes it to MP3. sourceFiles and
 * destinationFiles are shared slot pools read by the same index, and a slot whose sInstance is
 * empty counts as free.
 */
using System;
using System.Windows.Forms;

using System.Linq;
using System.Globalization;
using System.IO;
using s4pi.Interfaces;
using s4pi.Package;
using Xmods.DataLib;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Makes sure a sourceFiles slot holds the extracted sound for a grid row and returns that
        /// slot's index. A slot already tagged with the row's instance is reused as is, so a second
        /// call for the same row does no package work. Otherwise the first free slot is claimed. It
        /// is tagged only after a resource is found and written, so when no lookup package has the
        /// key, the free slot's index is still returned with its temp file unchanged. Null comes
        /// back only when the cell text is null.
        /// </summary>
        private int? CreateSourceFile(int RowIndex)
        {
            // Cell 0 holds the instance as hex text, in the X16 form that ImportSound writes.
            string sInstance = dgAUD.Rows[RowIndex].Cells[0].Value.ToString();

            if (sInstance != null)
            {
                TempAUD MyTempFile = sourceFiles.FirstOrDefault(c => c.sInstance == sInstance);

                if (MyTempFile == null)
                {
                    ulong instance;

                    MyTempFile = sourceFiles.FirstOrDefault(delegate (TempAUD c)
                    {
                        return c.sInstance == string.Empty;
                    });

                    int RecordPosition = sourceFiles.IndexOf(MyTempFile);

                    try
                    {
                        // The text is parsed as hex, so "00000000000000FF" gives 255, and text
                        // that does not parse becomes instance 0, which is then searched for like
                        // any other key. Through the cast, a full 16-digit value above
                        // long.MaxValue comes back from its negative Int64 form.
                        instance = (ulong)Convert.ToInt64(sInstance, 16);
                    }
                    catch
                    {
                        instance = 0UL;
                    }

                    uint resourceType = 0x01A527DB;
                    // The lambda captures the resourceType variable, not its value. When the stub
                    // branch below switches resourceType, the same predicate p matches the
                    // 0x01EEF63A entry in the second search.
                    Predicate<IResourceIndexEntry> p = (r => r.ResourceType == resourceType & r.ResourceGroup == 0x001407EC & r.Instance == instance);

                    IResourceIndexEntry toExtract = null;
                    Stream stream = null;

                    // Packages are searched in list order, null entries are skipped, and the first
                    // match wins.
                    foreach (Package p1 in lookupCPacks)
                    {

                        if (p1 != null)
                        {

                            toExtract = p1.Find(p);

                            if (toExtract != null)
                            {

                                stream = p1.GetResource(toExtract);
                                stream.Position = 0L;

                                // A 0x01A527DB entry of 8 or 16 bytes is treated as a stub for a
                                // split sound. Its Reserved value is kept and the audio is read
                                // from the 0x01EEF63A entry. An entry of any other length is read
                                // directly as the sound.
                                if (stream.Length == 8L || stream.Length == 16L)
                                {

                                    AUD stub = new AUD(stream, resourceType, 1);

                                    // Reserved has to be stored here, because the later write of
                                    // the 0x01EEF63A sound does not set it (see the type check
                                    // after the write).
                                    sourceFiles[RecordPosition].Reserved = stub.Reserved;



                                    resourceType = 0x01EEF63A;
                                    // With toExtract cleared, nothing is written if the second
                                    // search finds no 0x01EEF63A entry.
                                    toExtract = null;
                                }

                                // The search stops at the first package with a match, stub or not.
                                break;
                            }
                        }
                    }

                    // This pass runs only after a stub was seen, and it may find the twin in a
                    // different package from the one holding the stub.
                    if (resourceType == 0x01EEF63A)
                    {

                        foreach (Package p1 in lookupCPacks)
                        {

                            if (p1 != null)
                            {

                                toExtract = p1.Find(p);

                                if (toExtract != null)
                                {

                                    stream = p1.GetResource(toExtract);
                                    stream.Position = 0L;

                                    break;
                                }
                            }
                        }
                    }


                    // toExtract is non-null here only for a playable entry: a 0x01A527DB entry
                    // that is not a stub, or the 0x01EEF63A twin that was found.
                    if (toExtract != null)
                    {


                        AUD sound = new AUD(stream, resourceType,1);

                        // FileMode.Truncate requires the slot's temp file to exist already, and it
                        // empties the file before the write.
                        using (FileStream FileStreamOut = new FileStream(MyTempFile.tempFileName, FileMode.Truncate, FileAccess.Write))
                        {
                            sound.WriteFile(FileStreamOut, null,true);
                            
                        }

                        // Tagging the slot with the instance is what lets later calls for the same
                        // row hit the cache lookup at the top.
                        sourceFiles[RecordPosition].sInstance = sInstance;
                        sourceFiles[RecordPosition].Instance = instance;
                        // For a split sound, Reserved already came from the stub, so it is not
                        // overwritten from the 0x01EEF63A data.
                        if(resourceType ==0x01A527DB) sourceFiles[RecordPosition].Reserved = sound.Reserved;

                    }
                }

                // This is either the cached slot or the free slot claimed above.
                return sourceFiles.IndexOf(MyTempFile);
            }

            return null;
        }

        /// <summary>
        /// Lets the user pick several sound files and imports each one on its own. The exception is
        /// a MusicModal audio type with exactly eight selected files that are all .mp3, where the
        /// user may instead import them together as one track.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
         

            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.FilterIndex = 1;
            openFileDialog1.Multiselect = true;
            openFileDialog1.Title = "Import Sound File(s)";
            openFileDialog1.Filter = "MP3 files (*.mp3)|*.mp3|SNR files (*.snr)|*.snr|SNS files (*.sns)|*.sns";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {

                if (propx.audioType == AudioType.MusicModal && openFileDialog1.FileNames.Length == 8)
                {
                    int mp3Count = 0;

                    foreach (string f in openFileDialog1.FileNames)
                    {
                        FileInfo fi = new FileInfo(f);
                        // The extension comparison ignores case, so ".MP3" files are counted.
                        if (fi.Extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase)) mp3Count++;
                    }

                    if (mp3Count == 8)
                    {
                        DialogResult result = MessageBox.Show("Import mp3 files as a single track ?", "Single Modal Track", MessageBoxButtons.YesNo);

                        if (result == DialogResult.Yes)
                        {
                            // The eight names are stored in reverse selection order, so the first
                            // name in FileNames becomes fileList[7]. The whole array goes to one
                            // ImportSound call, which keys and names the track after fileList[0],
                            // the last name in FileNames.
                            string[] fileList = new string[8];

                            fileList[7] = openFileDialog1.FileNames[0];
                            fileList[6] = openFileDialog1.FileNames[1];
                            fileList[5] = openFileDialog1.FileNames[2];
                            fileList[4] = openFileDialog1.FileNames[3];
                            fileList[3] = openFileDialog1.FileNames[4];
                            fileList[2] = openFileDialog1.FileNames[5];
                            fileList[1] = openFileDialog1.FileNames[6];
                            fileList[0] = openFileDialog1.FileNames[7];

                            ImportSound(fileList);
                        }
                        else
                        {
                            // Declining falls back to one import per file, as in every other case.
                            foreach (string f in openFileDialog1.FileNames)
                            {
                                ImportSound(new string[] { f });
                            }
                        }
                    }
                    else
                    {
                        foreach (string f in openFileDialog1.FileNames)
                        {
                            ImportSound(new string[] { f });
                        }
                    }
                }
                else
                {
                    foreach (string f in openFileDialog1.FileNames)
                    {
                        ImportSound(new string[] { f });
                    }
                }
            }
        }

        
        /// <summary>
        /// Imports one sound, or several MP3s encoded into one, under a key derived from the first
        /// file name, and adds a grid row for it. When a package in lookupCPacks already has a
        /// resource with that key, the file is not read and nothing is added to package; the row
        /// then refers to the existing resource.
        /// </summary>
        private void ImportSound(string[] openFileNames)
        {
            string openFileName = openFileNames[0];
            FileInfo fi = new FileInfo(openFileName);
            SoundFormat toConvertFormat;
            uint resourceType;
            ulong instance;

            // The cursor is reset only at the end. The early return after a failed encode leaves
            // the wait cursor set and adds no row.
            Cursor.Current = Cursors.WaitCursor;

            // Only .sns is imported as a split sound. Both .mp3 and .snr take the 0x01A527DB route,
            // and mp3 is encoded first.
            if (fi.Extension.Equals(".sns", StringComparison.InvariantCultureIgnoreCase))
            {
                toConvertFormat = SoundFormat.sns;
                resourceType = 0x01EEF63A;
            }
            else
            {
                toConvertFormat = SoundFormat.snr;
                resourceType = 0x01A527DB;
            }

            // MusicStation keys by the FNV-64 hash of the bare file name, and that bare name, with
            // no folder or extension, is also what the grid row shows.
            switch(propx.audioType)
            {
                case AudioType.MusicStation:
                    openFileName = Path.GetFileNameWithoutExtension(fi.Name);
                    instance = FNVhash.FNV64(openFileName);
                    break;

                default:

                    // Other types first try to take the instance from a name such as
                    // "S4_01A527DB_001407EC_0123456789ABCDEF.snr". The prefix is 21 characters, so
                    // Substring(21, 16) reads the 16 digits, and Length > 37 asks for at least one
                    // character after them. The type in the prefix is ignored; the extension alone
                    // chose resourceType. ExportAll writes names in this form, so for these types
                    // a re-imported export keeps its 16-digit instance.
                    if ((fi.Name.StartsWith("S3_01A527DB_001407EC_", true, CultureInfo.InvariantCulture)
                    || fi.Name.StartsWith("S3_01EEF63A_001407EC_", true, CultureInfo.InvariantCulture)
                    || fi.Name.StartsWith("S4_01A527DB_001407EC_", true, CultureInfo.InvariantCulture)
                    || fi.Name.StartsWith("S4_01EEF63A_001407EC_", true, CultureInfo.InvariantCulture))
                    && fi.Name.Length > 37
                    )
                    {
                        // When those 16 characters are not hex, or the name lacks a prefix, the
                        // hash is taken of openFileName. Here that is still the full path from the
                        // dialog, so the same file in another folder gets another instance.
                        if (!ulong.TryParse(fi.Name.Substring(21, 16), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out instance))
                            instance = FNVhash.FNV64(openFileName);
                    }
                    else
                        instance = FNVhash.FNV64(openFileName);

                    break;
            }

            // X16 gives 16 uppercase digits with leading zeros, the form that CreateSourceFile and
            // ExportAll parse back from the grid cell.
            string sInstance = instance.ToString("X16");
            TGI tgi = new TGI(resourceType, 0x001407ECu, instance);

            // The match is on the full type, group and instance, and the group is always
            // 0x001407EC here.
            Predicate<IResourceIndexEntry> p = (r => r.ResourceType == tgi.Type & r.ResourceGroup == tgi.Group & r.Instance == tgi.Instance);
            IResourceIndexEntry searchResult = null;

            foreach (Package p1 in lookupCPacks)
            {

                if (p1 != null)
                {

                    searchResult = p1.Find(p);

                    if (searchResult != null)
                    {

                        break;
                    }
                }
            }

            if (searchResult == null)
            {

                // A free source slot is reused when there is one. Otherwise a new pair is made,
                // one slot in destinationFiles and one in sourceFiles, each with its own temp
                // file.
                TempAUD MyTempFile = sourceFiles.FirstOrDefault(c => c.sInstance == string.Empty);

                if (MyTempFile == null)
                {

                    MyTempFile = new TempAUD();
                    MyTempFile.sInstance = string.Empty;
                    MyTempFile.tempFileName = Path.GetTempFileName();
                    destinationFiles.Add(MyTempFile);

                    MyTempFile = new TempAUD();
                    MyTempFile.sInstance = string.Empty;
                    MyTempFile.tempFileName = Path.GetTempFileName();
                    sourceFiles.Add(MyTempFile);
                }

                int RecordPosition = sourceFiles.IndexOf(MyTempFile);

                if (fi.Extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase))
                {

                    // Every name in openFileNames goes to the encoder, with the slot's temp file
                    // as output, so eight modal MP3s become one sound. An .mp3 always arrives here
                    // with toConvertFormat snr, and a nonzero result ends the import.
                    if (RunEALayer3(EALayer3Action.Encode, toConvertFormat, null, openFileNames, sourceFiles[RecordPosition].tempFileName) != 0)
                        return;

                }
                else
                {

                    // SNR and SNS files are copied as they are; overwrite is allowed because the
                    // slot file already exists.
                    fi.CopyTo(sourceFiles[RecordPosition].tempFileName, true);
                }

                TGIBlock PackageTGI = new TGIBlock(0, null, tgi.Type, tgi.Group, tgi.Instance);

                // Both .snr and .mp3 input build a single 0x01A527DB resource.
                if (toConvertFormat == SoundFormat.snr)
                {

                    MemoryStream FileSNR = new MemoryStream();

                    using (FileStream fileStream = new FileStream(sourceFiles[RecordPosition].tempFileName, FileMode.Open))
                    {
                        // For .snr input the granule edits below are skipped, and only the loop
                        // flag is set before the rewrite.
                        AUD aud = new AUD(fileStream, resourceType);

                        if (fi.Extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase))
                        {
                            
                            // Walks the granules from the start. Each one visited has its
                            // uncompressed-sample data dropped, which takes 94 bytes per channel
                            // plus 8 off SingleBlockSize (196 for stereo). NumRepeat counts the
                            // leading run with Index 0, and the loop stops at the first granule
                            // with another Index, after clearing that one too.
                            int NumRepeat = 0;
                            foreach (var granule in aud.Granules)
                            {

                                if (granule.UncompressedSamples > 0)
                                {
                                    granule.UncompressedSamples = 0;
                                    granule.UncCount = 0;
                                    granule.UncOffset = 0;
                                    aud.SingleBlockSize -= (uint)((94 * granule.MPEGchannels) + 4 + 4);
                                }

                                if (granule.Index == 0)
                                    NumRepeat++;
                                else
                                {
                                    break;
                                }
                            }
                            // With no leading Index 0 granule, one pair is still appended.
                            if (NumRepeat == 0) NumRepeat = 1;

                            int GranuleCount = aud.Granules.Count;
                            // refGranule0 sits NumRepeat places before the last granule: with 10
                            // granules and NumRepeat 2 it is Granules[7], and refGranule1 is
                            // Granules[9]. Both are taken before any appends, so the new granules
                            // do not shift them.
                            AUD.Granule refGranule0 = aud.Granules[(GranuleCount - 1) - NumRepeat];
                            AUD.Granule refGranule1 = aud.Granules[GranuleCount - 1];

                            // Appends NumRepeat granules with refGranule0's MPEG header and empty
                            // channel data with Scfsi 0. Each costs 17 bits plus 59 per channel
                            // for MPEG1 or 63 otherwise, rounded up to whole bytes. MPEG1 stereo
                            // is 17 + 118 = 135 bits, so SingleBlockSize grows by 16 + 1 = 17
                            // bytes.
                            for (int j = 0; j < NumRepeat; j++)
                            {
                                AUD.Granule granule = new AUD.Granule();
                                granule.UncompressedSamples = refGranule0.UncompressedSamples;
                                granule.MPEGversion = refGranule0.MPEGversion;
                                granule.MPEGsampleRateIndex = refGranule0.MPEGsampleRateIndex;
                                granule.MPEGchannelMode = refGranule0.MPEGchannelMode;
                                granule.MPEGmodeExtension = refGranule0.MPEGmodeExtension;
                                granule.MPEGchannels = refGranule0.MPEGchannels;
                                granule.Index = refGranule0.Index;
                                granule.channelInfo = new AUD.ChannelInfo[refGranule0.MPEGchannels];
                                granule.UncCount = 0;
                                granule.UncOffset = 0;
                                int GranuleSize = 17;

                                for (int i = 0; i < granule.channelInfo.Count(); i++)
                                {
                                    granule.channelInfo[i].Scfsi = 0;
                                    granule.channelInfo[i].Size = 0;
                                    granule.channelInfo[i].SideInfo0 = 0x690000;
                                    granule.channelInfo[i].SideInfo1 = 4;
                                    if (granule.MPEGversion == (int)MPEG.Version.MPEG1)
                                        GranuleSize += 59;
                                    else
                                        GranuleSize += 63;
                                }

                                aud.SingleBlockSize += (uint)(GranuleSize / 8);
                                if (GranuleSize % 8 != 0) aud.SingleBlockSize++;

                                aud.Granules.Add(granule);
                            }

                            // Then NumRepeat more are appended, modelled on the last granule, with
                            // Scfsi 15 and, for an MPEG1 granule with Index 1, 4 extra bits per
                            // channel. MPEG1 stereo then gives 17 + 8 + 118 = 143 bits, rounded up
                            // to 18 bytes.
                            for (int j = 0; j < NumRepeat; j++)
                            {
                                AUD.Granule granule = new AUD.Granule();
                                granule.UncompressedSamples = refGranule1.UncompressedSamples;
                                granule.MPEGversion = refGranule1.MPEGversion;
                                granule.MPEGsampleRateIndex = refGranule1.MPEGsampleRateIndex;
                                granule.MPEGchannelMode = refGranule1.MPEGchannelMode;
                                granule.MPEGmodeExtension = refGranule1.MPEGmodeExtension;
                                granule.MPEGchannels = refGranule1.MPEGchannels;
                                granule.Index = refGranule1.Index;
                                granule.channelInfo = new AUD.ChannelInfo[refGranule1.MPEGchannels];
                                granule.UncCount = 0;
                                granule.UncOffset = 0;
                                int GranuleSize = 17;

                                if (granule.Index == 1 && granule.MPEGversion == (int)MPEG.Version.MPEG1)
                                {
                                    for (int i = 0; i < granule.MPEGchannels; i++)
                                    {
                                        GranuleSize += 4;
                                    }
                                }

                                for (int i = 0; i < granule.channelInfo.Count(); i++)
                                {
                                    granule.channelInfo[i].Scfsi = 15;
                                    granule.channelInfo[i].Size = 0;
                                    granule.channelInfo[i].SideInfo0 = 0x690000;
                                    granule.channelInfo[i].SideInfo1 = 4;
                                    if (granule.MPEGversion == (int)MPEG.Version.MPEG1)
                                        GranuleSize += 59;
                                    else
                                        GranuleSize += 63;
                                }

                                aud.SingleBlockSize += (uint)(GranuleSize / 8);
                                if (GranuleSize % 8 != 0) aud.SingleBlockSize++;

                                aud.Granules.Add(granule);
                            }
                        }

                        // The loop flag comes from the current properties, for both .mp3 and .snr
                        // input.
                        aud.isLooped = propx.isLooped;

                        // The second stream is null, so the whole sound lands in FileSNR.
                        aud.WriteFile(FileSNR, null, false);
                        
                    }

                    // The stream is rewound so AddResource reads it from the start.
                    FileSNR.Position = 0;

                    IResourceIndexEntry resource = package.AddResource(PackageTGI, FileSNR, true);
                    // Compression 0x5A42 is set only when AddResource returns an entry.
                    if (resource != null) resource.Compressed = 0x5A42;

                }
                else if (toConvertFormat == SoundFormat.sns)
                {

                    // For .sns input, the sound is split across two streams.
                    MemoryStream FileSNS = new MemoryStream();
                    MemoryStream FileSNR = new MemoryStream();
                    using (FileStream fileStream = new FileStream(sourceFiles[RecordPosition].tempFileName, FileMode.Open))
                    {
                        AUD aud = new AUD(fileStream, resourceType);

                        if (fi.Extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase))
                        {

                            // Only the first two granules have their uncompressed-sample data
                            // dropped, 94 bytes per channel plus 8 each time. Both deductions are
                            // taken from granule 0's BlockSize and from FileSize, and at least two
                            // granules must exist.
                            if (aud.Granules[0].UncompressedSamples > 0)
                            {
                                aud.Granules[0].UncompressedSamples = 0;
                                aud.Granules[0].UncCount = 0;
                                aud.Granules[0].UncOffset = 0;
                                aud.Granules[0].BlockSize -= (ushort)((94 * aud.Granules[0].MPEGchannels) + 4 + 4);
                                aud.FileSize -= (94 * aud.Granules[0].MPEGchannels) + 4 + 4;
                            }

                            if (aud.Granules[1].UncompressedSamples > 0)
                            {
                                aud.Granules[1].UncompressedSamples = 0;
                                aud.Granules[1].UncCount = 0;
                                aud.Granules[1].UncOffset = 0;
                                aud.Granules[0].BlockSize -= (ushort)((94 * aud.Granules[0].MPEGchannels) + 4 + 4);
                                aud.FileSize -= (94 * aud.Granules[0].MPEGchannels) + 4 + 4;
                            }


                            // The last two granules are the models for the appended ones. All size
                            // growth, including for the copy of the last granule, goes onto
                            // refGranule0.BlockSize as well as FileSize.
                            int GranuleCount = aud.Granules.Count;
                            AUD.Granule refGranule0 = aud.Granules[GranuleCount - 2];
                            AUD.Granule refGranule1 = aud.Granules[GranuleCount - 1];


                            // This is a copy of the second-to-last granule with BlockSize 0 and
                            // empty channel data, sized as in the .snr path: 17 bits plus 59 or 63
                            // per channel, rounded up to whole bytes.
                            AUD.Granule granule = new AUD.Granule();
                            granule.Block = refGranule0.Block;
                            granule.Flags = refGranule0.Flags;
                            granule.BlockSize = 0;
                            granule.Samples = refGranule0.Samples;
                            granule.UncompressedSamples = refGranule0.UncompressedSamples;
                            granule.MPEGversion = refGranule0.MPEGversion;
                            granule.MPEGsampleRateIndex = refGranule0.MPEGsampleRateIndex;
                            granule.MPEGchannelMode = refGranule0.MPEGchannelMode;
                            granule.MPEGmodeExtension = refGranule0.MPEGmodeExtension;
                            granule.MPEGchannels = refGranule0.MPEGchannels;
                            granule.Index = refGranule0.Index;
                            granule.channelInfo = new AUD.ChannelInfo[refGranule0.MPEGchannels];
                            granule.UncCount = 0;
                            granule.UncOffset = 0;
                            int GranuleSize = 17;

                            for (int i = 0; i < granule.channelInfo.Count(); i++)
                            {
                                granule.channelInfo[i].Scfsi = 0;
                                granule.channelInfo[i].Size = 0;
                                granule.channelInfo[i].SideInfo0 = 0x690000;
                                granule.channelInfo[i].SideInfo1 = 4;
                                if (granule.MPEGversion == (int)MPEG.Version.MPEG1)
                                    GranuleSize += 59;
                                else
                                    GranuleSize += 63;
                            }
                            refGranule0.BlockSize += (ushort)(GranuleSize / 8);
                             if(GranuleSize % 8 != 0) refGranule0.BlockSize++;
                                aud.FileSize += GranuleSize / 8;
                                if (GranuleSize % 8 != 0) aud.FileSize++;


                            aud.Granules.Add(granule);

                           // This is a copy of the last granule with Scfsi 15, plus 4 extra bits
                           // per channel for an MPEG1 granule with Index 1.
                           granule = new AUD.Granule();
                            granule.Block = refGranule1.Block;
                            granule.Flags = refGranule1.Flags;
                            granule.BlockSize = 0;
                            granule.Samples = refGranule1.Samples;
                            granule.UncompressedSamples = refGranule1.UncompressedSamples;
                            granule.MPEGversion = refGranule1.MPEGversion;
                            granule.MPEGsampleRateIndex = refGranule1.MPEGsampleRateIndex;
                            granule.MPEGchannelMode = refGranule1.MPEGchannelMode;
                            granule.MPEGmodeExtension = refGranule1.MPEGmodeExtension;
                            granule.MPEGchannels = refGranule1.MPEGchannels;
                            granule.Index = refGranule1.Index;
                            granule.channelInfo = new AUD.ChannelInfo[refGranule1.MPEGchannels];
                            granule.UncCount = 0;
                            granule.UncOffset = 0;
                           GranuleSize = 17;

                                if (granule.Index == 1 && granule.MPEGversion == (int)MPEG.Version.MPEG1)
                                {
                                    for (int i = 0; i < granule.MPEGchannels; i++)
                                    {
                                        GranuleSize += 4;
                                    }
                                }

                                for (int i = 0; i < granule.channelInfo.Count(); i++)
                                {
                                    granule.channelInfo[i].Scfsi = 15;
                                    granule.channelInfo[i].Size = 0;
                                    granule.channelInfo[i].SideInfo0 = 0x690000;
                                    granule.channelInfo[i].SideInfo1 = 4;
                                    if (granule.MPEGversion == (int)MPEG.Version.MPEG1)
                                        GranuleSize += 59;
                                    else
                                        GranuleSize += 63;
                                }
                            refGranule0.BlockSize += (ushort)(GranuleSize / 8);
                            if (GranuleSize % 8 != 0) refGranule0.BlockSize++;
                            aud.FileSize += GranuleSize / 8;
                            if (GranuleSize % 8 != 0) aud.FileSize++;

                            aud.Granules.Add(granule);

                            // A third granule carries only Block and Flags from the last one and
                            // reserves 16 bytes.
                            granule = new AUD.Granule();
                            granule.Block = refGranule1.Block;
                            granule.Flags = refGranule1.Flags;

                            refGranule0.BlockSize += 16;
                            aud.FileSize += 16;

                            // Pads FileSize up to the next multiple of 16 and adds the same amount
                            // to the block; the block goes first because the next line changes
                            // FileSize. For example, 1000 + 16 = 1016, and 1016 % 16 = 8, so 8
                            // more gives 1024. A size that is already a multiple adds a full 16:
                            // 1008 + 16 = 1024 becomes 1040.
                            refGranule0.BlockSize += (ushort)(16 - aud.FileSize % 16);
                            aud.FileSize += 16 - aud.FileSize % 16;

                            aud.Granules.Add(granule);


                        }

                        aud.isLooped = propx.isLooped;

                        // The two streams are stored under different types with the same group and
                        // instance: FileSNS under 0x01EEF63A and FileSNR under 0x01A527DB.
                        // CreateSourceFile and ExportAll rely on this pairing: they treat an 8 or
                        // 16 byte 0x01A527DB entry as pointing to its 0x01EEF63A twin.
                        aud.WriteFile(FileSNS, FileSNR, false);

                    }

                    FileSNS.Position = 0;
                    // The SNS stream goes under the 0x01EEF63A key built from tgi.
                    IResourceIndexEntry resource = package.AddResource(PackageTGI, FileSNS, true);
                    if (resource != null) resource.Compressed = 0x5A42;

                    // The header stream takes the same group and instance with type 0x01A527DB.
                    PackageTGI = new TGIBlock(0, null, 0x01A527DB, tgi.Group, tgi.Instance);

                    FileSNR.Position = 0;
                    resource = package.AddResource(PackageTGI, FileSNR, true);
                    if (resource != null) resource.Compressed = 0x5A42;

                }
                else
                {

                    MemoryStream FileSNR = new MemoryStream();

                    using (FileStream fileStream = new FileStream(sourceFiles[RecordPosition].tempFileName, FileMode.Open))
                    {
                        fileStream.CopyTo(FileSNR);

                    }

                    FileSNR.Position = 0;
                    IResourceIndexEntry resource = package.AddResource(PackageTGI, FileSNR, true);
                    if (resource != null) resource.Compressed = 0x5A42;
                }

                // This is set only when something was added to package.
                propx.hasChanges = true;

            }

            Cursor.Current = Cursors.Default;

            // A row is added whether the resource was new or already present in a lookup package.
            dgAUD.Rows.Add(new object[] { sInstance, openFileName, "Play", "Save As", "Info" });
            // Every row needs a slot to play from.
            CreateTempFiles(dgAUD.Rows.Count);
        }
        /// <summary>
        /// Removes the selected grid rows only; the package resources they refer to and the temp
        /// slots are not touched here.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            foreach(DataGridViewRow r in dgAUD.SelectedRows)
            {
                dgAUD.Rows.RemoveAt(r.Index);
                propx.hasChanges = true;

            }
            dgAUD.Refresh();
        }

        /// <summary>
        /// Exports every row in its stored form: ExportAll with snr writes .sns for split sounds
        /// and .snr for the rest.
        /// </summary>
        private void btnSaveAll_Click(object sender, EventArgs e)
        {

            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Output folder";

                // The chosen folder is kept in GlobalDirectoryName and offered again next time;
                // Save All and Export All share it.
                dialog.SelectedPath = GlobalDirectoryName;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    GlobalDirectoryName = dialog.SelectedPath;

                    Cursor.Current = Cursors.WaitCursor;

                    ExportAll(SoundFormat.snr);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Same as Save All, except that each row is decoded to an MP3.
        /// </summary>
        private void btnExportAll_Click(object sender, EventArgs e)
       {

            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Output folder";

                dialog.SelectedPath = GlobalDirectoryName;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    GlobalDirectoryName = dialog.SelectedPath;

                    Cursor.Current = Cursors.WaitCursor;

                    ExportAll(SoundFormat.mp3);
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Empties the grid only.
        /// </summary>
        private void btnDeleteAll_Click(object sender, EventArgs e)
        {
            dgAUD.Rows.Clear();
            dgAUD.Refresh();
            propx.hasChanges = true;
        }

        /// <summary>
        /// Writes one file per grid row into GlobalDirectoryName. The first lookup here only
        /// decides the name; CreateSourceFile then does its own lookup and extraction into a temp
        /// slot. MP3 output is decoded into the destinationFiles slot that has the same index as
        /// the source slot.
        /// </summary>
        private void ExportAll(SoundFormat TargetFormat)
        {

            foreach (DataGridViewRow r in dgAUD.Rows)
            {
                string sInstance = r.Cells[0].Value.ToString();

                if (sInstance != null)
                {
                    ulong instance;

                    try
                    {
                        // Uses the same hex parsing as CreateSourceFile, so unparsable text
                        // becomes 0.
                        instance = (ulong)Convert.ToInt64(sInstance, 16);
                    }
                    catch
                    {
                        instance = 0UL;
                    }

                    uint resourceType = 0x01A527DB;
                    Predicate<IResourceIndexEntry> p = (r1 => r1.ResourceType == resourceType & r1.ResourceGroup == 0x001407EC & r1.Instance == instance);
                    string nameSuffix;

                    foreach (Package p1 in lookupCPacks)
                    {

                        if (p1 != null)
                        {

                            IResourceIndexEntry searchResult = p1.Find(p);

                            if (searchResult != null)
                            {

                                Stream stream = p1.GetResource(searchResult);

                                // A stub of 8 or 16 bytes marks a split sound, which gets a
                                // 0x01EEF63A name.
                                if (stream.Length == 8L || stream.Length == 16L)
                                    resourceType = 0x01EEF63A;

                                break;
                            }
                        }
                    }

                    nameSuffix = string.Empty;

                    // When the key is missing, TryGetValue sets nameSuffix to null, and null
                    // interpolates as nothing.
                    if (audNameMap.TryGetValue(instance, out nameSuffix))

                        nameSuffix = "_" + nameSuffix;

                    // Names take the form S4_<type>_001407EC_<instance><suffix>%%+_AUD.<ext>
                    // inside the folder, for example
                    // S4_01A527DB_001407EC_0000000000000001_name%%+_AUD.snr. A row with no match
                    // in any lookup package keeps the 0x01A527DB form.
                    string outputFileName = GlobalDirectoryName + "\\";

                    switch (resourceType)
                    {
                        case 0x01EEF63A:

                            switch(TargetFormat)
                            {
                                case SoundFormat.mp3:
                                    outputFileName = $"{outputFileName}S4_01EEF63A_001407EC_{sInstance}{nameSuffix}%%+_AUD.mp3";
                                    break;

                                case SoundFormat.sns:
                                    outputFileName = $"{outputFileName}S4_01EEF63A_001407EC_{sInstance}{nameSuffix}%%+_AUD.sns";
                                    break;


                                default:
                                    outputFileName = $"{outputFileName}S4_01EEF63A_001407EC_{sInstance}{nameSuffix}%%+_AUD.sns";
                                    break;
                            }
                            break;

                        default:
                            switch (TargetFormat)
                            {
                                case SoundFormat.mp3:
                                    outputFileName = $"{outputFileName}S4_01A527DB_001407EC_{sInstance}{nameSuffix}%%+_AUD.mp3";
                                    break;

                                case SoundFormat.sns:
                                    outputFileName = $"{outputFileName}S4_01A527DB_001407EC_{sInstance}{nameSuffix}%%+_AUD.snr";
                                    break;

                                default:
                                    outputFileName = $"{outputFileName}S4_01A527DB_001407EC_{sInstance}{nameSuffix}%%+_AUD.snr";
                                    break;
                            }
                            break;
                    }

                    // Extracts the row's sound into a source slot, or reuses one already tagged
                    // with its instance.
                    int? RecordPosition = CreateSourceFile(r.Index);

                    if (RecordPosition != null)
                    {

                        if (TargetFormat == SoundFormat.mp3)
                        {

                            // A nonzero decode result returns at once, so the later rows are not
                            // exported.
                            if (RunEALayer3(EALayer3Action.Decode, SoundFormat.mp3, null, new string[] { sourceFiles[RecordPosition.Value].tempFileName}, destinationFiles[RecordPosition.Value].tempFileName) != 0)
                                return;

                            // The slot now holds an MP3, not the WAV that Play reuses.
                            destinationFiles[RecordPosition.Value].sInstance = string.Empty;

                            FileInfo fileInfo = new FileInfo(destinationFiles[RecordPosition.Value].tempFileName);
                            fileInfo.CopyTo(outputFileName, true);
                        }
                        else
                        {

                            // Any output other than MP3 copies the extracted file as
                            // CreateSourceFile wrote it, overwriting an existing file of the same
                            // name.
                            FileInfo fileInfo = new FileInfo(sourceFiles[RecordPosition.Value].tempFileName);
                            fileInfo.CopyTo(outputFileName, true);

                        }

                    }

                }
            }
        }
    }
}
