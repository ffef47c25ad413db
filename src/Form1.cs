/*
 * A Windows Forms window for working with sound entries in game package files through the s4pi
 * package library, with playback through Windows Media Player. The constructor builds the
 * controls, then confirms that ealayer3.exe sits beside the running assembly, and only then runs
 * the setup steps for game packages and the type lists before choosing the first pack filter
 * entry. Most fields are shared state for other parts of this partial class: per-pack package
 * arrays, the working package, name lookup tables, lists of temporary AUD files and the media
 * player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using s4pi.Package;
using s4pi.Interfaces;
using WMPLib;

namespace TS4SoundTool {
    public partial class Form1 : Form {

        const int RELOFFSET_NULL = int.MinValue;
        // All game packages identified by sampling
        private Package[] allCPacks, allSPacks;
        // For selecting entries for display
        private Package[] selectedCPacks, lookupCPacks, selectedSPacks;

        // Reference to the new or updated package
        Package package;

        // True if the current package has not been saved since being created
        bool packageIsNew;
        string[] allPackKeys;

        PROPX propx;
        // Contains the intermediate tables of the UI
        DATA data;
        DATA.TableInfo tableInfo0, tableInfo1, tableInfo2, tableInfo3, tableInfo4, tableInfo5;

        uint classKey;

        uint resourceKey;

        uint resourceTypeKey;

        uint VKey;
        uint TKey;
        uint pKey;

        HashSet<string> SoundEvents, MusicData, MusicClips, AudioBumpers, AudioStings, AudioSFX, TutorialVoiceover, ModalMusic, Ambience, UISounds;

        // Full path of the ealayer3 executable
        string ealayer3FileName;

        IResourceIndexEntry rieNameMap;
        ulong lookupIID;

        #region CONTROLS
        private ErrorProvider IIDErrorProvider;
        private GroupBox groupBox2;
        private Label label3;
        private GroupBox groupBox1;
        private Label label2;
        private ComboBox PackFilter_comboBox;
        private Button btnClone;
        private Label label4;
        private ComboBox SoundEvent_comboBox;
        private ComboBox VoiceType_comboBox;
        private DataGridView dgAUD;
        private Button btnSavePackage;
        private Button btnAdd;
        private Button btnDelete;
        private TextBox txtParentKey;
        private Label label1;
        private Label label6;
        private Button btnPackage;
        private TextBox txtPackage;
        private Label label5;
        private TextBox txtHash;
        private Label label7;
        private Button btnCancel;
        private DataGridViewTextBoxColumn Instance;
        private DataGridViewTextBoxColumn Filename;
        private DataGridViewButtonColumn btnPlay;
        private DataGridViewButtonColumn btnSaveAUD;
        private DataGridViewButtonColumn btnInfo;
        private ComboBox EmotionType_comboBox;
        private Label label8;
        private Button btnLookup;
        private Button btnExport;
        private Button btnExit;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private ComboBox MusicClip_comboBox;
        private Label label9;
        private TabPage tabPage3;
        private ComboBox AudioBumper_comboBox;
        private Label label10;
        private ComboBox AudioSting_comboBox;
        private Label label11;
        private ComboBox MusicData_comboBox;
        private Label label12;
        private ComboBox AudioSFX_comboBox;
        private Label label13;
        private ComboBox ModalMusic_comboBox;
        private Label label14;
        private Label labelBusy;
        private ComboBox Ambience_ComboBox;
        private Label label15;
        private TextBox txtGain;
        private Label label16;
        private Button btnSaveAll;
        private Button btnDeleteAll;
        private Button btnExportAll;
        private Button btnMaster;
        private ComboBox SkillType_comboBox;
        private Label label17;
        private Button btnPropertyGrid;
        private ComboBox ShoeType_comboBox;
        private Label label19;
        private ComboBox Terrain_comboBox;
        private Label label18;
        private ComboBox UISounds_ComboBox;
        private Label label20;
        #endregion

        #region GAME PACKAGE FILES
        /// <summary>
        /// Field initializers run before the constructor body, so every one of these arrays already
        /// exists, with all slots null, when SetupGamePacks is called. Each array has two slots,
        /// except baseCPacks12345, which has ten.
        /// </summary>
        Package[] baseCPacks0 = new Package[ 2], baseCPacks12345 = new Package[10],
        EP01CPacks = new Package[ 2], EP02CPacks = new Package[ 2],
        EP03CPacks0 = new Package[ 2], EP03CPacks1 = new Package[ 2], 
        EP04CPacks0 = new Package[ 2], EP04CPacks1 = new Package[ 2], EP05CPacks = new Package[ 2], 
        EP06CPacks0 = new Package[ 2], EP06CPacks1 = new Package[ 2], EP07CPacks = new Package[ 2], EP08CPacks = new Package[ 2], EP09CPacks = new Package[ 2], EP10CPacks = new Package[ 2],
        EP11CPacks = new Package[ 2], EP12CPacks = new Package[ 2], EP13CPacks = new Package[ 2], EP14CPacks = new Package[ 2], EP15CPacks = new Package[ 2],
        EP16CPacks = new Package[ 2], EP17CPacks0 = new Package[ 2], EP17CPacks1 = new Package[ 2], EP18CPacks = new Package[ 2], EP19CPacks0 = new Package[ 2],
        EP19CPacks1 = new Package[ 2], FP01CPacks = new Package[ 2],
        GP01CPacks = new Package[ 2], GP02CPacks = new Package[ 2], GP03CPacks = new Package[ 2], GP04CPacks = new Package[ 2], GP05CPacks = new Package[ 2], 
        GP06CPacks = new Package[ 2], GP07CPacks = new Package[ 2], GP08CPacks = new Package[ 2], GP09CPacks = new Package[ 2], GP10CPacks = new Package[ 2], 
        GP11CPacks = new Package[2], GP12CPacks = new Package[2], 
        SP01CPacks = new Package[ 2], SP02CPacks = new Package[ 2], SP03CPacks = new Package[ 2], SP04CPacks = new Package[ 2], SP05CPacks = new Package[ 2], 
        SP06CPacks = new Package[ 2], SP07CPacks = new Package[ 2], SP08CPacks = new Package[ 2], SP09CPacks = new Package[ 2], SP10CPacks = new Package[ 2], 
        SP11CPacks = new Package[ 2], SP12CPacks = new Package[ 2], SP13CPacks = new Package[ 2], SP14CPacks = new Package[ 2], SP15CPacks = new Package[ 2], 
        SP16CPacks = new Package[ 2], SP17CPacks = new Package[ 2], SP18CPacks = new Package[ 2], SP22CPacks = new Package[ 2], SP40CPacks = new Package[ 2], 
        SP41CPacks = new Package[ 2], SP46CPacks = new Package[ 2], SP49CPacks = new Package[ 2], SP52CPacks = new Package[ 2];
        /// <summary>
        /// These arrays have a single slot each and, like the arrays above, start with that slot
        /// null.
        /// </summary>
        Package[] baseSPack = new Package[ 1],
        EP01SPack = new Package[ 1], EP02SPack = new Package[ 1], EP03SPack = new Package[ 1], EP04SPack = new Package[ 1], EP05SPack = new Package[ 1], 
        EP06SPack = new Package[ 1], EP07SPack = new Package[ 1], EP08SPack = new Package[ 1], EP09SPack = new Package[ 1], EP10SPack = new Package[ 1], 
        EP11SPack = new Package[ 1], EP12SPack = new Package[ 1], EP13SPack = new Package[ 1], EP14SPack = new Package[ 1], EP15SPack = new Package[ 1], 
        EP16SPack = new Package[ 1], EP17SPack = new Package[ 1], EP18SPack = new Package[ 1], EP19SPack = new Package[ 1], FP01SPack = new Package[ 1],
        GP01SPack = new Package[ 1], GP02SPack = new Package[ 1], GP03SPack = new Package[ 1], GP04SPack = new Package[ 1], GP05SPack = new Package[ 1], 
        GP06SPack = new Package[ 1], GP07SPack = new Package[ 1], GP08SPack = new Package[ 1], GP09SPack = new Package[ 1], GP10SPack = new Package[ 1], 
        GP11SPack = new Package[1], GP12SPack = new Package[1],
        SP01SPack = new Package[ 1], SP02SPack = new Package[ 1], SP03SPack = new Package[ 1], SP04SPack = new Package[ 1], SP05SPack = new Package[ 1], 
        SP06SPack = new Package[ 1], SP07SPack = new Package[ 1], SP08SPack = new Package[ 1], SP09SPack = new Package[ 1], SP10SPack = new Package[ 1], 
        SP11SPack = new Package[ 1], SP12SPack = new Package[ 1], SP13SPack = new Package[ 1], SP14SPack = new Package[ 1], SP15SPack = new Package[ 1],
        SP16SPack = new Package[ 1], SP17SPack = new Package[ 1], SP18SPack = new Package[ 1], SP22SPack = new Package[ 1], SP40SPack = new Package[ 1],
        SP41SPack = new Package[ 1], SP46SPack = new Package[ 1], SP49SPack = new Package[ 1], SP52SPack = new Package[ 1];
        #endregion

        /// <summary>
        /// All three maps start empty and are keyed by a ulong instance ID, so a repeated key set
        /// through the indexer replaces the earlier name, while Add would throw.
        /// </summary>
        Dictionary<ulong, String> audNameMap = new Dictionary<ulong, string>();
        Dictionary<ulong, String> modalNameMap = new Dictionary<ulong, string>();
        Dictionary<ulong, String> stationNameMap = new Dictionary<ulong, string>();

        // For temporarily storing embedded AUD entries to files for play
        List<TempAUD> sourceFiles = new List<TempAUD>();
        /// <summary>
        /// This list starts empty, like sourceFiles, and exists from construction, so code reading
        /// it never has to check for null.
        /// </summary>
        List<TempAUD> destinationFiles = new List<TempAUD>();
        
        /// <summary>
        /// This starts null, so no media player object exists when the form is built.
        /// </summary>
        WindowsMediaPlayer WMPlayer = null;

        // IID key to name lookup table
        private Dictionary<ulong, string> nameMap = new Dictionary<ulong, string>();

        /// <summary>
        /// This starts null, so any code that reads it before it is set gets null rather than a
        /// folder name.
        /// </summary>
        String GlobalDirectoryName = null;

        /// <summary>
        /// The null initializer runs before the constructor, so InitializeComponent always sees
        /// this field as null when it starts.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The order of calls matters. InitializeComponent runs first, so the controls exist before
        /// the setup methods and before SelectedIndex is set. SetupEALayer3 comes next, and because
        /// it throws when the executable is missing, none of the later setup calls run in that case
        /// and no Form1 is returned to the caller.
        /// </summary>
        public Form1() {
            InitializeComponent();

            // This check runs before any package or list setup, so a missing ealayer3.exe stops
            // construction before that work begins.
            SetupEALayer3();

            SetupGamePacks();
            SetupVoiceTypes();
            SetupEmotionTypes();
            SetupSkillTypes();
            SetupTerrain();
            SetupShoeTypes();

            // "All" is chosen at start, so every list is filled.
            PackFilter_comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Builds the expected path of ealayer3.exe from the folder of the running assembly and
        /// stores it in ealayer3FileName, then checks that the file exists. For example, an
        /// assembly loaded from folder D gives the path D followed by \ealayer3.exe. The field is
        /// assigned before the check, so it holds the path even when the check then fails.
        /// </summary>
        private void SetupEALayer3() {
            // Work out where ealayer3 resides and save its filename for later
            string selfLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // Plain string concatenation with a backslash is used here instead of Path.Combine, so
            // the result only has the expected form when the separator is a backslash, as it is on
            // Windows.
            ealayer3FileName = selfLocation + @"\ealayer3.exe";

            // FileInfo.Exists is false when nothing is at the path and also when the path names a
            // directory, so a folder called ealayer3.exe fails this test as well.
            FileInfo fi = new FileInfo(ealayer3FileName);
            // The message box is modal, so the user sees which folder was searched before the
            // exception is thrown.
            if (!fi.Exists) {
                MessageBox.Show(String.Format("Unable to locate ealayer3.exe in {0}.", selfLocation), "TS4 Sound Tool launch error");
                // The IOException has no message or path of its own, so the folder name appears
                // only in the message box. It leaves SetupEALayer3 and then the constructor, so
                // whoever creates Form1 gets the exception instead of a form.
                throw new IOException();
            }
        }
    }
}
