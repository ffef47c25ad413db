using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xmods.DataLib;
using Xunit;

namespace TS4SoundTool.Tests
{
    public class ListTests
    {
        /// <summary>
        /// The nine category boxes. Each must list something with no pack filter set, and each is
        /// searched when checking what a filter keeps.
        /// </summary>
        static readonly string[] Boxes = { "SoundEvent_comboBox", "MusicData_comboBox", "ModalMusic_comboBox", "MusicClip_comboBox",
            "AudioBumper_comboBox", "AudioSting_comboBox", "AudioSFX_comboBox", "Ambience_ComboBox", "UISounds_ComboBox" };

        /// <summary>
        /// Items of every box, joined in the order of Boxes; a name listed in two boxes appears
        /// twice.
        /// </summary>
        static string[] AllNames(Form1 form)
        {
            return Boxes.SelectMany(b => form.Items(b)).ToArray();
        }

        [Fact]
        public void PackFilterShowsTheNamesOfTheChosenPacks()
        {
            Form1 form = App.Start();
            string[] all = AllNames(form);
            Assert.Contains("vo_greet", all);
            Assert.Contains("vo_cheer", all);
            // A music instance keyed by the hash of a track name is listed too.
            Assert.Contains("modal_romance_BG_" + FNVhash.FNV64("modal_romance_intro").ToString("X16"), all);
            Assert.All(Boxes, b => Assert.NotEmpty(form.Items(b)));

            // Setting SelectedItem raises the form's selection handler, which refills the boxes.
            // Base-game names stay, and names from the Get to Work pack drop out.
            form.Get<ComboBox>("PackFilter_comboBox").SelectedItem = "Base Game";
            string[] baseGame = AllNames(form);
            Assert.Contains("vo_greet", baseGame);
            Assert.Contains("ui_click", baseGame);
            Assert.DoesNotContain("vo_cheer", baseGame);
            Assert.DoesNotContain("ui_ep01_confirm", baseGame);

            form.Get<ComboBox>("PackFilter_comboBox").SelectedItem = "Get to Work";
            string[] pack = AllNames(form);
            Assert.Contains("vo_cheer", pack);
            Assert.Contains("amb_ep01_beach", pack);
            Assert.DoesNotContain("vo_greet", pack);
            Assert.Equal(2 + 2, form.Get<s4pi.Package.Package[]>("lookupCPacks").Length);
        }

        [Fact]
        public void PickedVoiceEventShowsItsVariantEntry()
        {
            Form1 form = App.Start();
            form.Get<ComboBox>("SoundEvent_comboBox").SelectedItem = "vo_greet";

            // Picking the event selects the "_fa" voice type. The hash box then shows the FNV-64
            // of the event name plus that suffix as 16 hex digits, not the hash of the bare name.
            Assert.Equal("_fa", form.Get<ComboBox>("VoiceType_comboBox").SelectedValue);
            Assert.Equal(FNVhash.FNV64("vo_greet_fa").ToString("X16"), form.Get<TextBox>("txtHash").Text);
            Assert.Equal("1", form.Get<TextBox>("txtGain").Text);
            Assert.Equal(2, form.Get<DataGridView>("dgAUD").Rows.Count);

            form.Get<ComboBox>("VoiceType_comboBox").SelectedIndex = 1;
            Assert.Equal("Not found", form.Get<TextBox>("txtHash").Text);
            Assert.Equal(Color.Red, form.Get<TextBox>("txtHash").ForeColor);
            Assert.Equal(0, form.Get<DataGridView>("dgAUD").Rows.Count);
        }

        [Theory]
        [InlineData("MusicData_comboBox", "radio_pop_01", "radio_pop_01_song")]
        [InlineData("ModalMusic_comboBox", "modal_romance_BG_00000000ABCD0001", null)]
        [InlineData("MusicClip_comboBox", "guitar_strum", null)]
        [InlineData("AudioBumper_comboBox", "bumper_news", null)]
        [InlineData("AudioSting_comboBox", "sting_fanfare", null)]
        [InlineData("AudioSFX_comboBox", "sfx_door_open", null)]
        [InlineData("Ambience_ComboBox", "amb_forest", null)]
        [InlineData("UISounds_ComboBox", "ui_click", null)]
        public void PickedNameShowsItsEntryAndSamples(string box, string name, string sampleName)
        {
            Form1 form = App.Start();
            form.Get<ComboBox>(box).SelectedItem = name;

            PROPX entry = form.Get<PROPX>("propx");
            Assert.NotNull(entry);
            DataGridView grid = form.Get<DataGridView>("dgAUD");
            // The grid holds one row per sample of the loaded entry. Its first cell is the
            // sample's instance as 16 uppercase hex digits, in the entry's own order.
            Assert.Equal(entry.sampleSize, grid.Rows.Count);
            Assert.Equal(entry.samples[0].ToString("X16"), grid.Rows[0].Cells[0].Value);
            // A name in the second cell is checked only for music data, whose sample is given a
            // readable name in the install. The other rows pass null and skip this check.
            if (sampleName != null)
                Assert.Equal(sampleName, grid.Rows[0].Cells[1].Value);
        }
    }
}
