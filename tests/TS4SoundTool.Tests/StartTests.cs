using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TS4SoundTool.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensTheGamePacksAndFillsThePackFilter()
        {
            Form1 form = App.Start();
            Assert.Equal(new[] { "All", "Base Game", "Get to Work" }, form.Items("PackFilter_comboBox"));
            Assert.EndsWith(@"\ealayer3.exe", form.Get<string>("ealayer3FileName"));
            Assert.Equal(4, form.Get<s4pi.Package.Package[]>("allCPacks").Length + form.Get<s4pi.Package.Package[]>("allSPacks").Length);
        }

        [Fact]
        public void StartStopsWithAMessageWithoutInstallDirTxt()
        {
            App.Start().Dispose();
            string file = Path.Combine(App.ProgramFolder, "Install_Dir.txt");
            File.Move(file, file + ".away");
            try
            {
                string shown = null;
                App.Answer("TS4 Sound Tool launch error", f => { shown = f.Text; f.Close(); });
                Assert.Throws<IOException>(() => new Form1());
                Assert.NotNull(shown);
            }
            finally
            {
                File.Move(file + ".away", file);
            }
        }
    }
}
