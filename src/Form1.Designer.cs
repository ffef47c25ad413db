namespace TS4SoundTool
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.PackFilter_comboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPackage = new System.Windows.Forms.TextBox();
            this.btnPackage = new System.Windows.Forms.Button();
            this.btnSavePackage = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtHash = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtParentKey = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtGain = new System.Windows.Forms.TextBox();
            this.btnPropertyGrid = new System.Windows.Forms.Button();
            this.btnClone = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.SoundEvent_comboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.VoiceType_comboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.EmotionType_comboBox = new System.Windows.Forms.ComboBox();
            this.label17 = new System.Windows.Forms.Label();
            this.SkillType_comboBox = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.Terrain_comboBox = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.ShoeType_comboBox = new System.Windows.Forms.ComboBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label12 = new System.Windows.Forms.Label();
            this.MusicData_comboBox = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.ModalMusic_comboBox = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.MusicClip_comboBox = new System.Windows.Forms.ComboBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.AudioBumper_comboBox = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.AudioSting_comboBox = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.AudioSFX_comboBox = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.Ambience_ComboBox = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.UISounds_ComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.dgAUD = new System.Windows.Forms.DataGridView();
            this.Instance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Filename = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnPlay = new System.Windows.Forms.DataGridViewButtonColumn();
            this.btnSaveAUD = new System.Windows.Forms.DataGridViewButtonColumn();
            this.btnInfo = new System.Windows.Forms.DataGridViewButtonColumn();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnDeleteAll = new System.Windows.Forms.Button();
            this.btnSaveAll = new System.Windows.Forms.Button();
            this.btnExportAll = new System.Windows.Forms.Button();
            this.btnLookup = new System.Windows.Forms.Button();
            this.btnMaster = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.labelBusy = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgAUD)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Pack filter";
            // 
            // PackFilter_comboBox
            // 
            this.PackFilter_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PackFilter_comboBox.Location = new System.Drawing.Point(90, 12);
            this.PackFilter_comboBox.Name = "PackFilter_comboBox";
            this.PackFilter_comboBox.Size = new System.Drawing.Size(250, 21);
            this.PackFilter_comboBox.TabIndex = 1;
            this.PackFilter_comboBox.SelectedValueChanged += new System.EventHandler(this.PackFilter_comboBox_SelectedValueChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.txtPackage);
            this.groupBox1.Controls.Add(this.btnPackage);
            this.groupBox1.Controls.Add(this.btnSavePackage);
            this.groupBox1.Controls.Add(this.btnCancel);
            this.groupBox1.Location = new System.Drawing.Point(12, 42);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(876, 52);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Package";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 23);
            this.label2.Name = "label2";
            this.label2.TabIndex = 0;
            this.label2.Text = "File";
            // 
            // txtPackage
            // 
            this.txtPackage.Location = new System.Drawing.Point(78, 20);
            this.txtPackage.Name = "txtPackage";
            this.txtPackage.ReadOnly = true;
            this.txtPackage.Size = new System.Drawing.Size(456, 20);
            this.txtPackage.TabIndex = 1;
            // 
            // btnPackage
            // 
            this.btnPackage.Location = new System.Drawing.Point(544, 18);
            this.btnPackage.Name = "btnPackage";
            this.btnPackage.Size = new System.Drawing.Size(110, 23);
            this.btnPackage.TabIndex = 2;
            this.btnPackage.Text = "Open Package…";
            this.btnPackage.Click += new System.EventHandler(this.btnPackage_Click);
            // 
            // btnSavePackage
            // 
            this.btnSavePackage.Enabled = false;
            this.btnSavePackage.Location = new System.Drawing.Point(660, 18);
            this.btnSavePackage.Name = "btnSavePackage";
            this.btnSavePackage.Size = new System.Drawing.Size(100, 23);
            this.btnSavePackage.TabIndex = 3;
            this.btnSavePackage.Text = "Save";
            this.btnSavePackage.Click += new System.EventHandler(this.btnSavePackage_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(766, 18);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.txtHash);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.txtParentKey);
            this.groupBox2.Controls.Add(this.label16);
            this.groupBox2.Controls.Add(this.txtGain);
            this.groupBox2.Controls.Add(this.btnPropertyGrid);
            this.groupBox2.Controls.Add(this.btnClone);
            this.groupBox2.Location = new System.Drawing.Point(12, 100);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(876, 52);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Entry";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 23);
            this.label5.Name = "label5";
            this.label5.TabIndex = 0;
            this.label5.Text = "Hash";
            // 
            // txtHash
            // 
            this.txtHash.Location = new System.Drawing.Point(78, 20);
            this.txtHash.Name = "txtHash";
            this.txtHash.Size = new System.Drawing.Size(150, 20);
            this.txtHash.TabIndex = 1;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(244, 23);
            this.label6.Name = "label6";
            this.label6.TabIndex = 2;
            this.label6.Text = "Parent key";
            // 
            // txtParentKey
            // 
            this.txtParentKey.Location = new System.Drawing.Point(324, 20);
            this.txtParentKey.Name = "txtParentKey";
            this.txtParentKey.Size = new System.Drawing.Size(150, 20);
            this.txtParentKey.TabIndex = 3;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(490, 23);
            this.label16.Name = "label16";
            this.label16.TabIndex = 4;
            this.label16.Text = "Gain";
            // 
            // txtGain
            // 
            this.txtGain.Location = new System.Drawing.Point(530, 20);
            this.txtGain.Name = "txtGain";
            this.txtGain.Size = new System.Drawing.Size(80, 20);
            this.txtGain.TabIndex = 5;
            // 
            // btnPropertyGrid
            // 
            this.btnPropertyGrid.Enabled = false;
            this.btnPropertyGrid.Location = new System.Drawing.Point(660, 18);
            this.btnPropertyGrid.Name = "btnPropertyGrid";
            this.btnPropertyGrid.Size = new System.Drawing.Size(100, 23);
            this.btnPropertyGrid.TabIndex = 6;
            this.btnPropertyGrid.Text = "Properties…";
            this.btnPropertyGrid.Click += new System.EventHandler(this.btnPropertyGrid_Click);
            // 
            // btnClone
            // 
            this.btnClone.Enabled = false;
            this.btnClone.Location = new System.Drawing.Point(766, 18);
            this.btnClone.Name = "btnClone";
            this.btnClone.Size = new System.Drawing.Size(100, 23);
            this.btnClone.TabIndex = 7;
            this.btnClone.Text = "Clone";
            this.btnClone.Click += new System.EventHandler(this.btnClone_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(12, 160);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(876, 110);
            this.tabControl1.TabIndex = 4;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.SoundEvent_comboBox);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Controls.Add(this.VoiceType_comboBox);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.EmotionType_comboBox);
            this.tabPage1.Controls.Add(this.label17);
            this.tabPage1.Controls.Add(this.SkillType_comboBox);
            this.tabPage1.Controls.Add(this.label18);
            this.tabPage1.Controls.Add(this.Terrain_comboBox);
            this.tabPage1.Controls.Add(this.label19);
            this.tabPage1.Controls.Add(this.ShoeType_comboBox);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(868, 84);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Sound Events";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 15);
            this.label4.Name = "label4";
            this.label4.TabIndex = 0;
            this.label4.Text = "Sound event";
            // 
            // SoundEvent_comboBox
            // 
            this.SoundEvent_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SoundEvent_comboBox.Location = new System.Drawing.Point(98, 12);
            this.SoundEvent_comboBox.Name = "SoundEvent_comboBox";
            this.SoundEvent_comboBox.Size = new System.Drawing.Size(186, 21);
            this.SoundEvent_comboBox.TabIndex = 1;
            this.SoundEvent_comboBox.SelectedValueChanged += new System.EventHandler(this.SoundEvent_comboBox_SelectedValueChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(294, 15);
            this.label7.Name = "label7";
            this.label7.TabIndex = 2;
            this.label7.Text = "Voice type";
            // 
            // VoiceType_comboBox
            // 
            this.VoiceType_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VoiceType_comboBox.Enabled = false;
            this.VoiceType_comboBox.Location = new System.Drawing.Point(384, 12);
            this.VoiceType_comboBox.Name = "VoiceType_comboBox";
            this.VoiceType_comboBox.Size = new System.Drawing.Size(186, 21);
            this.VoiceType_comboBox.TabIndex = 3;
            this.VoiceType_comboBox.SelectedValueChanged += new System.EventHandler(this.VoiceType_comboBox_SelectedValueChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(580, 15);
            this.label8.Name = "label8";
            this.label8.TabIndex = 4;
            this.label8.Text = "Emotion";
            // 
            // EmotionType_comboBox
            // 
            this.EmotionType_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EmotionType_comboBox.Enabled = false;
            this.EmotionType_comboBox.Location = new System.Drawing.Point(670, 12);
            this.EmotionType_comboBox.Name = "EmotionType_comboBox";
            this.EmotionType_comboBox.Size = new System.Drawing.Size(186, 21);
            this.EmotionType_comboBox.TabIndex = 5;
            this.EmotionType_comboBox.SelectedValueChanged += new System.EventHandler(this.VoiceType_comboBox_SelectedValueChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(8, 48);
            this.label17.Name = "label17";
            this.label17.TabIndex = 6;
            this.label17.Text = "Skill";
            // 
            // SkillType_comboBox
            // 
            this.SkillType_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SkillType_comboBox.Enabled = false;
            this.SkillType_comboBox.Location = new System.Drawing.Point(98, 45);
            this.SkillType_comboBox.Name = "SkillType_comboBox";
            this.SkillType_comboBox.Size = new System.Drawing.Size(186, 21);
            this.SkillType_comboBox.TabIndex = 7;
            this.SkillType_comboBox.SelectedValueChanged += new System.EventHandler(this.SkillType_comboBox_SelectedValueChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(294, 48);
            this.label18.Name = "label18";
            this.label18.TabIndex = 8;
            this.label18.Text = "Terrain";
            // 
            // Terrain_comboBox
            // 
            this.Terrain_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Terrain_comboBox.Enabled = false;
            this.Terrain_comboBox.Location = new System.Drawing.Point(384, 45);
            this.Terrain_comboBox.Name = "Terrain_comboBox";
            this.Terrain_comboBox.Size = new System.Drawing.Size(186, 21);
            this.Terrain_comboBox.TabIndex = 9;
            this.Terrain_comboBox.SelectedValueChanged += new System.EventHandler(this.Terrain_comboBox_SelectedValueChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(580, 48);
            this.label19.Name = "label19";
            this.label19.TabIndex = 10;
            this.label19.Text = "Shoe type";
            // 
            // ShoeType_comboBox
            // 
            this.ShoeType_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ShoeType_comboBox.Enabled = false;
            this.ShoeType_comboBox.Location = new System.Drawing.Point(670, 45);
            this.ShoeType_comboBox.Name = "ShoeType_comboBox";
            this.ShoeType_comboBox.Size = new System.Drawing.Size(186, 21);
            this.ShoeType_comboBox.TabIndex = 11;
            this.ShoeType_comboBox.SelectedValueChanged += new System.EventHandler(this.ShoeType_comboBox_SelectedValueChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.MusicData_comboBox);
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.ModalMusic_comboBox);
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.MusicClip_comboBox);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(868, 84);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Music";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(8, 15);
            this.label12.Name = "label12";
            this.label12.TabIndex = 0;
            this.label12.Text = "Stations";
            // 
            // MusicData_comboBox
            // 
            this.MusicData_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MusicData_comboBox.Location = new System.Drawing.Point(98, 12);
            this.MusicData_comboBox.Name = "MusicData_comboBox";
            this.MusicData_comboBox.Size = new System.Drawing.Size(186, 21);
            this.MusicData_comboBox.TabIndex = 1;
            this.MusicData_comboBox.SelectedValueChanged += new System.EventHandler(this.MusicData_comboBox_SelectedValueChanged);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(294, 15);
            this.label14.Name = "label14";
            this.label14.TabIndex = 2;
            this.label14.Text = "Modal music";
            // 
            // ModalMusic_comboBox
            // 
            this.ModalMusic_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ModalMusic_comboBox.Location = new System.Drawing.Point(384, 12);
            this.ModalMusic_comboBox.Name = "ModalMusic_comboBox";
            this.ModalMusic_comboBox.Size = new System.Drawing.Size(186, 21);
            this.ModalMusic_comboBox.TabIndex = 3;
            this.ModalMusic_comboBox.SelectedValueChanged += new System.EventHandler(this.ModalMusic_comboBox_SelectedValueChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(580, 15);
            this.label9.Name = "label9";
            this.label9.TabIndex = 4;
            this.label9.Text = "Instrument clips";
            // 
            // MusicClip_comboBox
            // 
            this.MusicClip_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MusicClip_comboBox.Location = new System.Drawing.Point(670, 12);
            this.MusicClip_comboBox.Name = "MusicClip_comboBox";
            this.MusicClip_comboBox.Size = new System.Drawing.Size(186, 21);
            this.MusicClip_comboBox.TabIndex = 5;
            this.MusicClip_comboBox.SelectedValueChanged += new System.EventHandler(this.MusicClip_comboBox_SelectedValueChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label10);
            this.tabPage3.Controls.Add(this.AudioBumper_comboBox);
            this.tabPage3.Controls.Add(this.label11);
            this.tabPage3.Controls.Add(this.AudioSting_comboBox);
            this.tabPage3.Controls.Add(this.label13);
            this.tabPage3.Controls.Add(this.AudioSFX_comboBox);
            this.tabPage3.Controls.Add(this.label15);
            this.tabPage3.Controls.Add(this.Ambience_ComboBox);
            this.tabPage3.Controls.Add(this.label20);
            this.tabPage3.Controls.Add(this.UISounds_ComboBox);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(868, 84);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Audio";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(8, 15);
            this.label10.Name = "label10";
            this.label10.TabIndex = 0;
            this.label10.Text = "Bumpers";
            // 
            // AudioBumper_comboBox
            // 
            this.AudioBumper_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AudioBumper_comboBox.Location = new System.Drawing.Point(98, 12);
            this.AudioBumper_comboBox.Name = "AudioBumper_comboBox";
            this.AudioBumper_comboBox.Size = new System.Drawing.Size(186, 21);
            this.AudioBumper_comboBox.TabIndex = 1;
            this.AudioBumper_comboBox.SelectedValueChanged += new System.EventHandler(this.AudioBumper_comboBox_SelectedValueChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(294, 15);
            this.label11.Name = "label11";
            this.label11.TabIndex = 2;
            this.label11.Text = "Stings";
            // 
            // AudioSting_comboBox
            // 
            this.AudioSting_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AudioSting_comboBox.Location = new System.Drawing.Point(384, 12);
            this.AudioSting_comboBox.Name = "AudioSting_comboBox";
            this.AudioSting_comboBox.Size = new System.Drawing.Size(186, 21);
            this.AudioSting_comboBox.TabIndex = 3;
            this.AudioSting_comboBox.SelectedValueChanged += new System.EventHandler(this.AudioSting_comboBox_SelectedValueChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(580, 15);
            this.label13.Name = "label13";
            this.label13.TabIndex = 4;
            this.label13.Text = "Sound effects";
            // 
            // AudioSFX_comboBox
            // 
            this.AudioSFX_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.AudioSFX_comboBox.Location = new System.Drawing.Point(670, 12);
            this.AudioSFX_comboBox.Name = "AudioSFX_comboBox";
            this.AudioSFX_comboBox.Size = new System.Drawing.Size(186, 21);
            this.AudioSFX_comboBox.TabIndex = 5;
            this.AudioSFX_comboBox.SelectedValueChanged += new System.EventHandler(this.AudioSFX_comboBox_SelectedValueChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(8, 48);
            this.label15.Name = "label15";
            this.label15.TabIndex = 6;
            this.label15.Text = "Ambience";
            // 
            // Ambience_ComboBox
            // 
            this.Ambience_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Ambience_ComboBox.Location = new System.Drawing.Point(98, 45);
            this.Ambience_ComboBox.Name = "Ambience_ComboBox";
            this.Ambience_ComboBox.Size = new System.Drawing.Size(186, 21);
            this.Ambience_ComboBox.TabIndex = 7;
            this.Ambience_ComboBox.SelectedValueChanged += new System.EventHandler(this.Ambience_comboBox_SelectedValueChanged);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(294, 48);
            this.label20.Name = "label20";
            this.label20.TabIndex = 8;
            this.label20.Text = "UI sounds";
            // 
            // UISounds_ComboBox
            // 
            this.UISounds_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UISounds_ComboBox.Location = new System.Drawing.Point(384, 45);
            this.UISounds_ComboBox.Name = "UISounds_ComboBox";
            this.UISounds_ComboBox.Size = new System.Drawing.Size(186, 21);
            this.UISounds_ComboBox.TabIndex = 9;
            this.UISounds_ComboBox.SelectedValueChanged += new System.EventHandler(this.UISounds_comboBox_SelectedValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 280);
            this.label3.Name = "label3";
            this.label3.TabIndex = 5;
            this.label3.Text = "Samples";
            // 
            // dgAUD
            // 
            this.dgAUD.AllowUserToAddRows = false;
            this.dgAUD.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Instance,
            this.Filename,
            this.btnPlay,
            this.btnSaveAUD,
            this.btnInfo});
            this.dgAUD.Location = new System.Drawing.Point(12, 298);
            this.dgAUD.Name = "dgAUD";
            this.dgAUD.RowHeadersVisible = false;
            this.dgAUD.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgAUD.Size = new System.Drawing.Size(760, 272);
            this.dgAUD.TabIndex = 6;
            this.dgAUD.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgAUD_CellContentClick);
            // 
            // Instance
            // 
            this.Instance.HeaderText = "Instance";
            this.Instance.Name = "Instance";
            this.Instance.ReadOnly = true;
            this.Instance.Width = 140;
            // 
            // Filename
            // 
            this.Filename.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Filename.HeaderText = "Name";
            this.Filename.Name = "Filename";
            this.Filename.ReadOnly = true;
            // 
            // btnPlay
            // 
            this.btnPlay.HeaderText = "Play";
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Width = 70;
            // 
            // btnSaveAUD
            // 
            this.btnSaveAUD.HeaderText = "Save";
            this.btnSaveAUD.Name = "btnSaveAUD";
            this.btnSaveAUD.Width = 70;
            // 
            // btnInfo
            // 
            this.btnInfo.HeaderText = "Info";
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Width = 70;
            // 
            // btnAdd
            // 
            this.btnAdd.Enabled = false;
            this.btnAdd.Location = new System.Drawing.Point(784, 298);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(104, 23);
            this.btnAdd.TabIndex = 7;
            this.btnAdd.Text = "Add…";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new System.Drawing.Point(784, 327);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(104, 23);
            this.btnDelete.TabIndex = 8;
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnDeleteAll
            // 
            this.btnDeleteAll.Enabled = false;
            this.btnDeleteAll.Location = new System.Drawing.Point(784, 356);
            this.btnDeleteAll.Name = "btnDeleteAll";
            this.btnDeleteAll.Size = new System.Drawing.Size(104, 23);
            this.btnDeleteAll.TabIndex = 9;
            this.btnDeleteAll.Text = "Delete all";
            this.btnDeleteAll.Click += new System.EventHandler(this.btnDeleteAll_Click);
            // 
            // btnSaveAll
            // 
            this.btnSaveAll.Enabled = false;
            this.btnSaveAll.Location = new System.Drawing.Point(784, 397);
            this.btnSaveAll.Name = "btnSaveAll";
            this.btnSaveAll.Size = new System.Drawing.Size(104, 23);
            this.btnSaveAll.TabIndex = 10;
            this.btnSaveAll.Text = "Save all…";
            this.btnSaveAll.Click += new System.EventHandler(this.btnSaveAll_Click);
            // 
            // btnExportAll
            // 
            this.btnExportAll.Enabled = false;
            this.btnExportAll.Location = new System.Drawing.Point(784, 426);
            this.btnExportAll.Name = "btnExportAll";
            this.btnExportAll.Size = new System.Drawing.Size(104, 23);
            this.btnExportAll.TabIndex = 11;
            this.btnExportAll.Text = "Export all…";
            this.btnExportAll.Click += new System.EventHandler(this.btnExportAll_Click);
            // 
            // btnLookup
            // 
            this.btnLookup.Location = new System.Drawing.Point(12, 582);
            this.btnLookup.Name = "btnLookup";
            this.btnLookup.Size = new System.Drawing.Size(100, 23);
            this.btnLookup.TabIndex = 12;
            this.btnLookup.Text = "Lookup…";
            this.btnLookup.Click += new System.EventHandler(this.btnLookup_Click);
            // 
            // btnMaster
            // 
            this.btnMaster.Location = new System.Drawing.Point(118, 582);
            this.btnMaster.Name = "btnMaster";
            this.btnMaster.Size = new System.Drawing.Size(100, 23);
            this.btnMaster.TabIndex = 13;
            this.btnMaster.Text = "Master";
            this.btnMaster.Click += new System.EventHandler(this.btnMaster_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(224, 582);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(100, 23);
            this.btnExport.TabIndex = 14;
            this.btnExport.Text = "Export list…";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // labelBusy
            // 
            this.labelBusy.AutoSize = true;
            this.labelBusy.Location = new System.Drawing.Point(340, 587);
            this.labelBusy.Name = "labelBusy";
            this.labelBusy.TabIndex = 15;
            this.labelBusy.Text = "Busy…";
            this.labelBusy.Visible = false;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(788, 582);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(100, 23);
            this.btnExit.TabIndex = 16;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 620);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.PackFilter_comboBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.dgAUD);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnDeleteAll);
            this.Controls.Add(this.btnSaveAll);
            this.Controls.Add(this.btnExportAll);
            this.Controls.Add(this.btnLookup);
            this.Controls.Add(this.btnMaster);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.labelBusy);
            this.Controls.Add(this.btnExit);
            this.Name = "Form1";
            this.Text = "TS4 Sound Tool";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgAUD)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
