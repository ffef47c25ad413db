using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TS4SoundTool.Stubs;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TS4SoundTool.Tests
{
    /// <summary>
    /// Starts Form1 on the stand-in game install and reaches its controls and handlers, which are
    /// private, the way the window's events reach them.
    /// </summary>
    static class App
    {
        public static readonly string ProgramFolder = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
        public static readonly string Install = Path.Combine(Path.GetTempPath(), "ts4-tests-install");
        static bool built;

        public static Form1 Start()
        {
            if (!built)
            {
                GameInstall.Build(Install, ProgramFolder);
                built = true;
            }
            return new Form1();
        }

        public static object Call(this Form1 form, string method, params object[] args)
        {
            try
            {
                return typeof(Form1).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static void Press(this Form1 form, string handler)
        {
            form.Call(handler, null, EventArgs.Empty);
        }

        public static T Get<T>(this Form1 form, string field)
        {
            return (T)typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        public static void Set(this Form1 form, string field, object value)
        {
            typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, value);
        }

        public static string[] Items(this Form1 form, string box)
        {
            return form.Get<ComboBox>(box).Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>
        /// Answers the next window whose title is <paramref name="title"/> from a timer, which runs
        /// inside the modal loop of the dialog it answers.
        /// </summary>
        public static void Answer(string title, Action<Form> answer)
        {
            Timer timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (dialog != null)
                {
                    timer.Stop();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Answers a file dialog: types the path into its file name box and presses Save or Open.
        /// </summary>
        public static void AnswerFile(string title, string path)
        {
            Answer(title, f =>
            {
                f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                f.Press("Save", "Open");
            });
        }

        public static void Press(this Form dialog, params string[] buttons)
        {
            dialog.Controls.OfType<Button>().First(b => buttons.Contains(b.Text)).PerformClick();
        }

        /// <summary>
        /// The pitch of a 16-bit PCM WAV's first channel, from its upward swings through zero (with
        /// some hysteresis against noise), and its length in seconds.
        /// </summary>
        public static (double pitch, double seconds) Wav(string file)
        {
            byte[] wav = File.ReadAllBytes(file);
            int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24);
            int frames = (wav.Length - 44) / 2 / channels, crossings = 0, first = -1, last = 0;
            bool low = false;
            for (int i = 0; i < frames; i++)
            {
                short sample = BitConverter.ToInt16(wav, 44 + 2 * channels * i);
                if (sample < -1000)
                    low = true;
                else if (sample > 1000 && low)
                {
                    low = false;
                    if (first < 0)
                        first = i;
                    else
                        crossings++;
                    last = i;
                }
            }
            return ((double)crossings * rate / (last - first), (double)frames / rate);
        }
    }
}
