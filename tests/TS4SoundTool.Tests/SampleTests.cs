using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TS4SoundTool.Tests
{
    public class SampleTests
    {
        static Form1 Show(string box, string name)
        {
            Form1 form = App.Start();
            form.Get<ComboBox>(box).SelectedItem = name;
            return form;
        }

        static void ClickCell(Form1 form, string column, int row)
        {
            DataGridView grid = form.Get<DataGridView>("dgAUD");
            form.Call("dgAUD_CellContentClick", grid, new DataGridViewCellEventArgs(grid.Columns[column].Index, row));
        }

        static string PlayedWav(Form1 form)
        {
            return form.Get<List<TempAUD>>("destinationFiles").First(d => d.sInstance != string.Empty).tempFileName;
        }

        [Fact]
        public void PlayDecodesTheSampleToWav()
        {
            Form1 form = Show("AudioSFX_comboBox", "sfx_door_open");
            ClickCell(form, "btnPlay", 0);

            (double pitch, double seconds) = App.Wav(PlayedWav(form));
            Assert.InRange(seconds, 0.35, 0.5);
            Assert.Contains(new[] { 440, 660, 880 }, p => Math.Abs(p - pitch) < 10);

            // Save As .mp3 and Export all decode an MP3 into the same slot; Play decodes again.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            App.AnswerFile("Save Sound File", Path.Combine(folder, "door.mp3"));
            ClickCell(form, "btnSaveAUD", 0);
            ClickCell(form, "btnPlay", 0);
            Assert.InRange(App.Wav(PlayedWav(form)).pitch, pitch - 1, pitch + 1);

            form.Set("GlobalDirectoryName", folder);
            App.Answer("Browse For Folder", f => f.Press("OK"));
            form.Press("btnExportAll_Click");
            ClickCell(form, "btnPlay", 0);
            Assert.InRange(App.Wav(PlayedWav(form)).pitch, pitch - 1, pitch + 1);
        }

        [Fact]
        public void PlayOfModalMusicAsksForTheChannel()
        {
            Form1 form = Show("ModalMusic_comboBox", "modal_romance_BG_00000000ABCD0001");
            App.Answer("Select channel", f =>
            {
                f.Controls.OfType<NumericUpDown>().Single().Value = 2;
                f.Press("OK");
            });
            ClickCell(form, "btnPlay", 0);

            // The eight streams are 440, 660, 880, 440 … Hz: channel 2 is the third.
            Assert.InRange(App.Wav(PlayedWav(form)).pitch, 870, 890);
        }

        [Fact]
        public void SaveAsWritesRawOrDecodedSamples()
        {
            Form1 form = Show("AudioSting_comboBox", "sting_fanfare");
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

            App.AnswerFile("Save Sound File", Path.Combine(folder, "sting.sns"));
            ClickCell(form, "btnSaveAUD", 0);
            byte[] sns = File.ReadAllBytes(Path.Combine(folder, "sting.sns"));
            // A headerless stream starts with its first block's flags, not with a codec.
            Assert.Equal(0, sns[0]);

            App.AnswerFile("Save Sound File", Path.Combine(folder, "sting.mp3"));
            ClickCell(form, "btnSaveAUD", 0);
            byte[] mp3 = File.ReadAllBytes(Path.Combine(folder, "sting.mp3"));
            Assert.Equal(0xFF, mp3[0]);
            Assert.Equal(0xE0, mp3[1] & 0xE0);

            App.AnswerFile("Save Sound File", Path.Combine(folder, "sting.wav"));
            ClickCell(form, "btnSaveAUD", 0);
            Assert.InRange(App.Wav(Path.Combine(folder, "sting.wav")).seconds, 0.35, 0.5);
        }

        [Theory]
        [InlineData("AudioSFX_comboBox", "sfx_door_open", "SampleRate 44100")]
        [InlineData("AudioSting_comboBox", "sting_fanfare", "Block 0 Size")]
        public void InfoShowsTheSoundAndItsGranules(string box, string name, string detail)
        {
            Form1 form = Show(box, name);
            string text = null;
            App.Answer("", f =>
            {
                text = f.Controls.OfType<TextBox>().Single().Text;
                f.Close();
            });
            ClickCell(form, "btnInfo", 0);

            Assert.Contains("Codec 5", text);
            Assert.Contains(detail, text);
            Assert.Contains("Length 0.4s", text);
            Assert.Contains("[MPEG 1.0 - 44100 Hz", text);
        }
    }
}
