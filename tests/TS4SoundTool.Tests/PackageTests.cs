using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using s4pi.Interfaces;
using s4pi.Package;
using Xmods.DataLib;
using Xunit;

namespace TS4SoundTool.Tests
{
    public class PackageTests
    {
        static string NewFile(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        static Form1 Clone(string box, string name)
        {
            Form1 form = App.Start();
            form.Get<ComboBox>(box).SelectedItem = name;
            form.Press("btnClone_Click");
            return form;
        }

        static string Save(Form1 form)
        {
            string file = NewFile(".package");
            App.AnswerFile("Save Package", file);
            form.Press("btnSavePackage_Click");
            return file;
        }

        static void Open(Form1 form, string file)
        {
            App.AnswerFile("Open Package", file);
            form.Press("btnPackage_Click");
        }

        /// <summary>
        /// Saves the new package, closes it and opens its file again.
        /// </summary>
        static string Reopen(Form1 form)
        {
            string file = Save(form);
            form.Press("btnCancel_Click");
            Open(form, file);
            return file;
        }

        static PROPX Entry(string file, ulong instance)
        {
            Package package = Package.OpenPackage(0, file, false);
            IResourceIndexEntry rie = package.Find(r => r.ResourceType == 0xFD04E3BE && r.Instance == instance);
            return rie == null ? null : new PROPX(new BinaryReader(package.GetResource(rie)));
        }

        static void Add(Form1 form, string file)
        {
            App.AnswerFile("Import Sound File(s)", file);
            form.Press("btnAdd_Click");
        }

        static void SelectRow(Form1 form, int row)
        {
            DataGridView grid = form.Get<DataGridView>("dgAUD");
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
        }

        static ulong Instance(Form1 form, int row)
        {
            return Convert.ToUInt64((string)form.Get<DataGridView>("dgAUD").Rows[row].Cells[0].Value, 16);
        }

        [Fact]
        public void CloneCopiesTheEntryIntoANewPackageWithItsName()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_greet");

            Package package = form.Get<Package>("package");
            Assert.True(form.Get<bool>("packageIsNew"));
            Assert.Same(package, form.Get<Package[]>("lookupCPacks")[0]);
            Assert.True(form.Get<Button>("btnSavePackage").Enabled);
            Assert.NotNull(package.Find(r => r.ResourceType == 0xFD04E3BE && r.Instance == FNVhash.FNV64("vo_greet_fa")));
            BinaryReader map = new BinaryReader(package.GetResource(package.Find(r => r.ResourceType == 0x0166038C)));
            map.ReadUInt32();
            Assert.Equal(2, map.ReadInt32());
            Assert.Equal(FNVhash.FNV64("vo_greet_fa"), map.ReadUInt64());
            Assert.Equal("vo_greet_fa", new string(map.ReadChars(map.ReadInt32())));
            Assert.Equal((ulong)AudioType.SoundEvent, map.ReadUInt64());
        }

        [Fact]
        public void OpenPackageListsItsNamesUnderTheirTab()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_laugh");
            // A shown window's tab control raises its change events.
            form.Show();
            string voices = Save(form);
            form.Press("btnCancel_Click");
            // A second name map that repeats the first one's ids.
            Package merged = Package.OpenPackage(0, voices, true);
            merged.AddResource(new TGIBlock(0, null, 0x0166038C, 0, 1), merged.GetResource(merged.Find(r => r.ResourceType == 0x0166038C)), true);
            merged.SavePackage();
            form.Get<ComboBox>("AudioBumper_comboBox").SelectedItem = "bumper_news";
            form.Press("btnClone_Click");
            string bumper = Save(form);
            Open(form, voices);
            Assert.Equal(FNVhash.FNV64("vo_laugh_fa"), form.Get<PROPX>("propx").instance);
            // The voice type of the first package's event is not added to the second's names.
            Open(form, bumper);

            Assert.Equal(2, form.Get<TabControl>("tabControl1").SelectedIndex);
            Assert.Equal(new[] { "bumper_news" }, form.Items("AudioBumper_comboBox"));
            Assert.Equal(FNVhash.FNV64("bumper_news"), form.Get<PROPX>("propx").instance);

            // A modal name is read as the instance it carries, also from a package.
            form.Press("btnCancel_Click");
            form.Get<ComboBox>("ModalMusic_comboBox").SelectedItem = "modal_romance_BG_00000000ABCD0001";
            form.Press("btnClone_Click");
            Reopen(form);
            Assert.Equal(1, form.Get<TabControl>("tabControl1").SelectedIndex);
            Assert.Equal(0xABCD0001UL, form.Get<PROPX>("propx").instance);
        }

        [Fact]
        public void SaveWritesANewPackageAsAndAnOpenedOneInPlace()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_greet");
            string file = Save(form);
            Assert.Equal(file, form.Get<TextBox>("txtPackage").Text);
            Assert.False(form.Get<bool>("packageIsNew"));
            Assert.Equal(2, Entry(file, FNVhash.FNV64("vo_greet_fa")).sampleSize);

            form.Press("btnCancel_Click");
            Open(form, file);
            form.Get<TextBox>("txtGain").Text = "0.5";
            SelectRow(form, 0);
            form.Press("btnDelete_Click");
            // A file that is not a package is refused, and the package open before stays open.
            string wav = NewFile(".wav");
            File.WriteAllBytes(wav, new byte[64]);
            App.Answer("", m => m.Press("OK"));
            Open(form, wav);
            form.Press("btnSavePackage_Click");

            PROPX saved = Entry(file, FNVhash.FNV64("vo_greet_fa"));
            Assert.Equal(0.5f, saved.gain);
            Assert.Equal(1, saved.sampleSize);
        }

        [Fact]
        public void CancelClosesThePackageUnsavedAndShowsTheGameLists()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_greet");
            string file = Save(form);
            Open(form, file);
            Assert.Equal(new[] { "vo_greet" }, form.Items("SoundEvent_comboBox"));
            form.Press("btnDeleteAll_Click");
            form.Press("btnCancel_Click");

            Assert.Null(form.Get<Package>("package"));
            Assert.Null(form.Get<Package[]>("lookupCPacks")[0]);
            Assert.Equal(string.Empty, form.Get<TextBox>("txtPackage").Text);
            Assert.False(form.Get<Button>("btnSavePackage").Enabled);
            Assert.Contains("vo_cheer", form.Items("SoundEvent_comboBox"));
            Assert.Equal(2, Entry(file, FNVhash.FNV64("vo_greet_fa")).sampleSize);
        }

        [Fact]
        public void AddedMp3IsEncodedIntoThePackageAndPlays()
        {
            Form1 form = Clone("AudioSFX_comboBox", "sfx_door_open");
            // The extension is matched whatever its case.
            string upper = NewFile(".MP3");
            File.Copy(Path.Combine(App.ProgramFolder, "tone440.mp3"), upper);
            Add(form, upper);
            Add(form, Path.Combine(App.ProgramFolder, "tone880.mp3"));

            DataGridView grid = form.Get<DataGridView>("dgAUD");
            Assert.Equal(3, grid.Rows.Count);
            IResourceIndexEntry rie = form.Get<Package>("package").Find(r => r.ResourceType == 0x01A527DB && r.Instance == Instance(form, 1));
            Assert.Equal(0x5A42, rie.Compressed);
            // Encoded: the sound starts with its codec, not with the MP3's frame sync.
            Assert.Equal(5, form.Get<Package>("package").GetResource(rie).ReadByte());

            // Every row, the entry's own and the added ones, plays from a slot of its own.
            (double pitch, double seconds)[] played = Enumerable.Range(0, 3).Select(row =>
            {
                form.Call("dgAUD_CellContentClick", grid, new DataGridViewCellEventArgs(grid.Columns["btnPlay"].Index, row));
                return App.Wav(form.Get<List<TempAUD>>("destinationFiles").First(d => d.sInstance == Instance(form, row).ToString("X16")).tempFileName);
            }).ToArray();
            Assert.InRange(played[1].pitch, 430, 450);
            Assert.InRange(played[1].seconds, 0.35, 0.5);
            Assert.InRange(played[2].pitch, 870, 890);
        }

        [Fact]
        public void AddedSnsLeavesAStubWithTheHeaderlessFlagAndSampleCount()
        {
            Form1 form = App.Start();
            form.Get<ComboBox>("AudioSting_comboBox").SelectedItem = "sting_fanfare";
            string sns = NewFile(".sns");
            App.AnswerFile("Save Sound File", sns);
            DataGridView grid = form.Get<DataGridView>("dgAUD");
            form.Call("dgAUD_CellContentClick", grid, new DataGridViewCellEventArgs(grid.Columns["btnSaveAUD"].Index, 0));
            form.Press("btnClone_Click");
            form.Press("btnDeleteAll_Click");
            Add(form, sns);

            ulong instance = Instance(form, 0);
            Package package = form.Get<Package>("package");
            Stream stub = package.GetResource(package.Find(r => r.ResourceType == 0x01A527DB && r.Instance == instance));
            Assert.Equal(8, stub.Length);
            Form1.AUD header = new Form1.AUD(stub, 0x01A527DB);
            Form1.AUD stream = new Form1.AUD(package.GetResource(package.Find(r => r.ResourceType == 0x01EEF63A && r.Instance == instance)), 0x01EEF63A);
            Assert.Equal(1, header.isHeaderless);
            Assert.Equal(stream.TotalSamples, header.TotalSamples);
        }

        [Fact]
        public void EightMp3sBecomeOneModalTrack()
        {
            Form1 form = App.Start();
            form.Press("btnMaster_Click");
            form.Press("btnClone_Click");
            string folder = Directory.CreateDirectory(NewFile("")).FullName;
            for (int i = 0; i < 8; i++)
                File.Copy(Path.Combine(App.ProgramFolder, i % 2 == 0 ? "tone440.mp3" : "tone880.mp3"), Path.Combine(folder, "t" + i + ".mp3"));
            App.Answer("Single Modal Track", m => m.Press("Yes"));
            Add(form, string.Join(" ", Enumerable.Range(0, 8).Select(i => "\"" + Path.Combine(folder, "t" + i + ".mp3") + "\"")));

            ulong instance = Instance(form, 2);
            Package package = form.Get<Package>("package");
            Stream sound = package.GetResource(package.Find(r => r.ResourceType == 0x01A527DB && r.Instance == instance));
            sound.ReadByte();
            // The channel byte counts all channels of the eight stereo streams.
            Assert.Equal((16 - 1) << 2, sound.ReadByte());

            // The Master clone is listed under its instance in hex, which is read back as such.
            Reopen(form);
            Assert.Equal(instance, Instance(form, 2));
            // Master shows the opened package's copy, not the game's.
            form.Press("btnMaster_Click");
            Assert.Equal(instance, Instance(form, 2));
        }

        [Fact]
        public void DeleteRemovesSelectedOrAllSamples()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_greet");
            ulong kept = Instance(form, 1);
            SelectRow(form, 0);
            form.Press("btnDelete_Click");
            Assert.Equal(kept, Instance(form, 0));
            Assert.True(form.Get<PROPX>("propx").hasChanges);

            form.Press("btnDeleteAll_Click");
            Assert.Equal(0, form.Get<DataGridView>("dgAUD").Rows.Count);
            string file = Save(form);
            // An entry left without samples is removed from the package.
            Assert.Null(Entry(file, FNVhash.FNV64("vo_greet_fa")));
        }

        [Fact]
        public void SaveAllAndExportAllWriteEverySampleToTheFolder()
        {
            Form1 form = App.Start();
            form.Get<ComboBox>("SoundEvent_comboBox").SelectedItem = "vo_greet";
            string folder = Directory.CreateDirectory(NewFile("")).FullName;
            form.Set("GlobalDirectoryName", folder);

            App.Answer("Browse For Folder", f => f.Press("OK"));
            form.Press("btnSaveAll_Click");
            string[] raw = Directory.GetFiles(folder, "S4_01A527DB_001407EC_*.snr");
            Assert.Equal(2, raw.Length);
            Assert.Equal(5, File.ReadAllBytes(raw[0])[0]);

            App.Answer("Browse For Folder", f => f.Press("OK"));
            form.Press("btnExportAll_Click");
            string[] mp3 = Directory.GetFiles(folder, "*.mp3");
            Assert.Equal(2, mp3.Length);
            Assert.Equal(0xFF, File.ReadAllBytes(mp3[0])[0]);
        }

        [Fact]
        public void PropertyGridEditsAreSavedWithTheEntry()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_greet");
            string file = Reopen(form);
            App.Answer("Audio Configuration Properties", f =>
            {
                PROPX entry = (PROPX)f.Controls.OfType<PropertyGrid>().Single().SelectedObject;
                PropertyDescriptor parentKey = TypeDescriptor.GetProperties(entry)["parentKey"];
                parentKey.SetValue(entry, parentKey.Converter.ConvertFromString("0x00000000DEADBEEF"));
                // Mono's grid sets typed text into the object-typed value as it is.
                TypeDescriptor.GetProperties(typeof(PROPX.ConfigurationEntry))["value"].SetValue(entry.properties[0], "abc");
                entry.properties.Add(new PROPX.ConfigurationEntry() { key = 0xBEEF, dataType = PROPX.eDataType.CEDT_FLOAT, value = "1.5" });
                f.Press("Close");
                // The UINT32 property's text is refused, and it keeps its value.
                App.Answer("", m => m.Press("OK"));
            });
            form.Press("btnPropertyGrid_Click");
            Assert.Equal("00000000DEADBEEF", form.Get<TextBox>("txtParentKey").Text);
            form.Press("btnSavePackage_Click");

            PROPX saved = Entry(file, FNVhash.FNV64("vo_greet_fa"));
            Assert.Equal(0xDEADBEEFUL, saved.parentKey);
            Assert.Equal(7u, saved.properties[0].value);
            Assert.Equal(1.5f, saved.properties[1].value);
        }

        [Fact]
        public void ExportListWritesTheSoundEvents()
        {
            Form1 form = App.Start();
            string file = NewFile(".txt");
            App.AnswerFile("Export Sound Event List", file);
            form.Press("btnExport_Click");

            Assert.Equal(form.Items("SoundEvent_comboBox"), File.ReadAllLines(file));
        }

        [Fact]
        public void TabChangeSavesAndClearsTheShownEntryAndExitCloses()
        {
            Form1 form = Clone("SoundEvent_comboBox", "vo_greet");
            form.Show();
            SelectRow(form, 0);
            form.Press("btnDelete_Click");
            form.Get<TabControl>("tabControl1").SelectedIndex = 1;

            Assert.Null(form.Get<PROPX>("propx"));
            Assert.Equal(0, form.Get<DataGridView>("dgAUD").Rows.Count);
            Assert.Equal(string.Empty, form.Get<TextBox>("txtHash").Text);
            Assert.Equal(1, Entry(Save(form), FNVhash.FNV64("vo_greet_fa")).sampleSize);

            form.Press("btnExit_Click");
            Assert.True(form.IsDisposed);
        }
    }
}
