using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        // Each variant box lists the name suffixes that LoadPROPX appends, in the order the name
        // map reader lists them. Entry 0 adds no suffix. With a string array as DataSource,
        // SelectedValue is the chosen suffix itself.
        private void SetupVoiceTypes()
        {
            VoiceType_comboBox.DataSource = new string[] { string.Empty, "_ca", "_cb", "_fa", "_fc", "_fd", "_ma", "_mb", "_mc", "_pa", "_tfa", "_tfc", "_tfd", "_tma", "_tmb", "_tmc", "_efa", "_efc", "_efd", "_ema", "_emb", "_emc", "_ada", "_adb", "_add", "_adc", "_cda", "_ade", "_cdb", "_aca", "_cca", "_acb", "_acc", "_ccb", "_ky", "_ho", "_re", "_1pchip", "_2pchip", "_3pchip", "_4pchip", "_5pchip", "_6pchip", "_7pchip", "_8pchip", "_aha", "_cha", "_ag", "_as" };
        }

        private void SetupEmotionTypes()
        {
            EmotionType_comboBox.DataSource = new string[] { string.Empty, "_ehi", "_elo", "_angry", "_happy", "_neutral", "_sad" };
        }

        private void SetupSkillTypes()
        {
            SkillType_comboBox.DataSource = new string[] { string.Empty, "_c1skill", "_c2skill", "_c3skill", "_c4skill", "_c5skill", "_m1skill", "_m2skill", "_m3skill", "_m4skill", "_a1skill", "_a2skill", "_a3skill" };
        }

        private void SetupTerrain()
        {
            Terrain_comboBox.DataSource = new string[] { string.Empty, "_cpet", "_cment", "_dirt", "_generic", "_grass", "_gravel", "_leaves", "_lino", "_metal", "_puddle", "_sand", "_snow", "_stone", "_wood", "_wdeck" };
        }

        private void SetupShoeTypes()
        {
            ShoeType_comboBox.DataSource = new string[] { string.Empty, "_leath", "_rub", "_heel", "_boot", "_slip", "_sand", "_flip", "_bare", "_armor", "_todrub", "_todbare", "_ldog", "_sdog", "_cat", "_kitten", "_puppy", "_skeleton" };
        }

        /// <summary>
        /// Saves the shown entry's pending edits and drops it, then clears the selection of every
        /// list, so that picking a name again loads it afresh.
        /// </summary>
        private void ResetResources()
        {
            SavePROPXtoPackage();
            // Dropped so that the next LoadPROPX does not save it against the emptied grid.
            propx = null;
            foreach (ComboBox box in new ComboBox[] { SoundEvent_comboBox, MusicData_comboBox, ModalMusic_comboBox, MusicClip_comboBox,
                AudioBumper_comboBox, AudioSting_comboBox, AudioSFX_comboBox, Ambience_ComboBox, UISounds_ComboBox })
            {
                box.SelectedItem = null;
            }
            // Resets the variant boxes for no event, also when the name boxes were emptied before
            // and no change event fires.
            SoundEvent_comboBox_SelectedValueChanged(null, null);
        }

        public partial class AUEV
        {
            /// <summary>
            /// Reads the characters of one item up to its terminating 0 and consumes the 0, so the
            /// next item's length follows directly.
            /// </summary>
            public string ReadString(BinaryReader br)
            {
                StringBuilder sb = new StringBuilder();
                char c;
                while ((c = br.ReadChar()) != 0)
                {
                    sb.Append(c);
                }
                return sb.ToString();
            }
        }
    }
}
