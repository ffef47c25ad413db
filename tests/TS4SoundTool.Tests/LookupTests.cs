using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TS4SoundTool.Tests
{
    public class LookupTests
    {
        [Fact]
        public void LookupLoadsTheTypedInstance()
        {
            Form1 form = App.Start();
            App.Answer("Lookup Instance ID", f =>
            {
                f.Controls["txtIID"].Text = "abcd0001";
                f.Press("OK");
            });
            form.Press("btnLookup_Click");

            Assert.Equal(0xABCD0001UL, form.Get<PROPX>("propx").instance);
            Assert.Equal("00000000ABCD0001", form.Get<TextBox>("txtHash").Text);
            Assert.Equal(1, form.Get<DataGridView>("dgAUD").Rows.Count);
        }

        [Fact]
        public void LookupRefusesAnUnknownOrInvalidInstance()
        {
            Form1 form = App.Start();
            int refused = 0;
            App.Answer("Lookup Instance ID", f =>
            {
                // An ID that no package holds, then one that is not hex: each gets a message and
                // the prompt stays open.
                foreach (string id in new[] { "123", "not hex" })
                {
                    f.Controls["txtIID"].Text = id;
                    App.Answer("", m =>
                    {
                        refused++;
                        m.Close();
                    });
                    f.Press("OK");
                }
                f.Press("Cancel");
            });
            form.Press("btnLookup_Click");

            Assert.Equal(2, refused);
            Assert.Null(form.Get<PROPX>("propx"));
        }

        [Fact]
        public void MasterLoadsTheMasterEntryAsModalMusic()
        {
            Form1 form = App.Start();
            form.Press("btnMaster_Click");

            PROPX entry = form.Get<PROPX>("propx");
            Assert.Equal(5793050233041862171UL, entry.instance);
            Assert.Equal(AudioType.MusicModal, entry.audioType);
            Assert.Equal(entry.sampleSize, form.Get<DataGridView>("dgAUD").Rows.Count);
        }
    }
}
