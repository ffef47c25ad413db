/*
 * Handles the sound-event selection and the buttons in the form's audio sample grid. Choosing an
 * event name sets the voice, emotion, skill, terrain and shoe combo boxes from its prefix and
 * enables or disables them, and a change to any of them reloads the matching PROPX resource
 * through LoadPROPX. LoadPROPX first writes pending edits back with SavePROPXtoPackage. It then
 * builds an instance from the event name plus the combo suffixes, or from the hex part of a modal
 * music name. It loads the first matching resource from lookupCPacks into propx and fills dgAUD
 * with its sample instances. The grid's Play, Save As and Info buttons find a sample by the hex
 * instance in its first cell and decode it through RunEALayer3 when a WAV or MP3 is needed. They
 * then play it, copy it to a chosen file, or show a text dump of its granule headers.
 */
using s4pi.Interfaces;
using s4pi.Package;
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Media;
using System.Text;
using System.Windows.Forms;
using Xmods.DataLib;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sets up the five qualifier combo boxes from the prefix of the chosen event name, then
        /// reloads once. For example "voec_x" gives voice index 3, emotion index 1 and skill index
        /// 1, all enabled, with terrain and shoe reset to 0 and disabled. "foot_x" resets and
        /// disables voice, emotion and skill and enables terrain at index 1 and shoe at index 2.
        /// </summary>
        private void SoundEvent_comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is chosen, and that case falls through to the
            // branch that resets and disables all five boxes.
            string selectedSoundEvent = (string)SoundEvent_comboBox.SelectedItem;

            // The prefixes are distinct: "voec_" does not start with "voe_" and "voc_" does not
            // start with "vo_", so each variant needs its own test. Any name without one of these
            // six prefixes resets and disables every qualifier box.
            if (selectedSoundEvent != null && (selectedSoundEvent.StartsWith("vo_") || selectedSoundEvent.StartsWith("voe_") || 
                selectedSoundEvent.StartsWith("voc_") || selectedSoundEvent.StartsWith("voact_") || selectedSoundEvent.StartsWith("voec_") ||
                selectedSoundEvent.StartsWith("foot_")))
            {
                // Index 3 is the starting voice selection for every prefix in this branch. The
                // foot_ block further down overrides it back to 0.
                VoiceType_comboBox.SelectedIndex = 3;
                VoiceType_comboBox.Enabled = true;

                // Only the emotional variants, "voe_" and "voec_", enable the emotion box.
                if (selectedSoundEvent.StartsWith("voe_") || selectedSoundEvent.StartsWith("voec_"))
                {
                    EmotionType_comboBox.SelectedIndex = 1;
                    EmotionType_comboBox.Enabled = true;
                }
                else
                {
                    EmotionType_comboBox.SelectedIndex = 0;
                    EmotionType_comboBox.Enabled = false;
                }

                // "voc_" and "voec_" start the skill box at index 1, while "voact_" starts it at
                // index 10. Every other voice prefix disables it at index 0.
                if (selectedSoundEvent.StartsWith("voc_") || selectedSoundEvent.StartsWith("voec_"))
                {
                    SkillType_comboBox.SelectedIndex = 1;
                    SkillType_comboBox.Enabled = true;
                }
                else if(selectedSoundEvent.StartsWith("voact_"))
                {
                    SkillType_comboBox.SelectedIndex = 10;
                    SkillType_comboBox.Enabled = true;
                }
                else
                {
                    SkillType_comboBox.SelectedIndex = 0;
                    SkillType_comboBox.Enabled = false;
                }

                // Footstep events use terrain and shoe instead of voice, emotion and skill. This
                // block runs last so it can override the voice settings made above.
                if (selectedSoundEvent.StartsWith("foot_"))
                {
                    VoiceType_comboBox.SelectedIndex = 0;
                    VoiceType_comboBox.Enabled = false;
                    EmotionType_comboBox.SelectedIndex = 0;
                    EmotionType_comboBox.Enabled = false;
                    SkillType_comboBox.SelectedIndex = 0;
                    SkillType_comboBox.Enabled = false;
                    Terrain_comboBox.SelectedIndex = 1;
                    Terrain_comboBox.Enabled = true;
                    ShoeType_comboBox.SelectedIndex = 2;
                    ShoeType_comboBox.Enabled = true;
                }
                else
                {
                    Terrain_comboBox.SelectedIndex = 0;
                    Terrain_comboBox.Enabled = false;
                    ShoeType_comboBox.SelectedIndex = 0;
                    ShoeType_comboBox.Enabled = false;
                }
            }
            else
            {
                // Names that are not voice or footstep events take no qualifier suffixes, so every
                // box is reset to index 0 and locked.
                VoiceType_comboBox.SelectedIndex = 0;
                VoiceType_comboBox.Enabled = false;
                EmotionType_comboBox.SelectedIndex = 0;
                EmotionType_comboBox.Enabled = false;
                SkillType_comboBox.SelectedIndex = 0;
                SkillType_comboBox.Enabled = false;
                Terrain_comboBox.SelectedIndex = 0;
                Terrain_comboBox.Enabled = false;
                ShoeType_comboBox.SelectedIndex = 0;
                ShoeType_comboBox.Enabled = false;
            }
            // Calls the reload directly with null arguments once all boxes hold their final
            // values. The called handler ignores its arguments, so this runs LoadPROPX for the
            // completed combination of event name and qualifiers.
            VoiceType_comboBox_SelectedValueChanged(null, null);
        }

        /// <summary>
        /// Reloads the PROPX for the current event after the voice qualifier changes. The skill,
        /// terrain and shoe handlers below do the same thing, because every qualifier feeds into
        /// the hashed name.
        /// </summary>
        private void VoiceType_comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // lookupIID is reset to 0 before each reload.
            lookupIID = 0;

            // Without a selected event there is no name to hash, so nothing is loaded and the grid
            // keeps its current contents.
            string selectedSoundEvent = (string)SoundEvent_comboBox.SelectedItem;
            if (selectedSoundEvent != null)
            {
                LoadPROPX(selectedSoundEvent, AudioType.SoundEvent);
            }
        }

        private void SkillType_comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            lookupIID = 0;

            string selectedSoundEvent = (string)SoundEvent_comboBox.SelectedItem;
            if (selectedSoundEvent != null)
            {
                LoadPROPX(selectedSoundEvent, AudioType.SoundEvent);
            }
        }

        private void Terrain_comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            lookupIID = 0;

            string selectedSoundEvent = (string)SoundEvent_comboBox.SelectedItem;
            if (selectedSoundEvent != null)
            {
                LoadPROPX(selectedSoundEvent, AudioType.SoundEvent);
            }
        }

        private void ShoeType_comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            lookupIID = 0;

            string selectedSoundEvent = (string)SoundEvent_comboBox.SelectedItem;
            if (selectedSoundEvent != null)
            {
                LoadPROPX(selectedSoundEvent, AudioType.SoundEvent);
            }
        }

        /// <summary>
        /// Finds and shows the PROPX resource for a name, either an event name with qualifier
        /// suffixes or a modal music name, and refreshes the sample grid, the parent key, the gain
        /// and the button states. When no package holds a matching non-empty resource, propx stays
        /// null and the hash box shows "Not found" in red.
        /// </summary>
        private void LoadPROPX(string hashName, AudioType audioType)
        {
            // Set in one of the two branches below and then captured by the match predicate.
            TGI tgi = null;
            // Shows the wait cursor during package searches and temp file creation. It is restored
            // at the end of this method.
            Cursor.Current = Cursors.WaitCursor;
            // Pending edits must be saved before anything else. Saving reads propx.instance and
            // the sample IDs in dgAUD, and both are replaced further down when propx is reset and
            // the grid is cleared.
            SavePROPXtoPackage();
            // A modal music name carries its instance as a hex suffix after the last underscore, so
            // "x_1A2B" gives 0x1A2B. A non-hex suffix throws. With no underscore (the Master entry
            // in a package's name map), the whole name is parsed.
            if (audioType == AudioType.MusicModal)
            {
                int idx = hashName.LastIndexOf('_');
                ulong inst = Convert.ToUInt64(hashName.Substring(idx + 1), 16);
                tgi = new TGI(0xFD04E3BE, 0x00000000, inst);
            }
            else
            {
                // Suffixes are appended in a fixed order: emotion, skill, voice, terrain, shoe. A
                // different order gives a different hash. For example, with a voice value of "_a"
                // and every other value empty, "vo_hi" is hashed as "vo_hi_a". A null
                // SelectedValue passes the test but appends nothing, since string concatenation
                // treats null as empty.
                if ((string)EmotionType_comboBox.SelectedValue != string.Empty)
                    hashName += (string)EmotionType_comboBox.SelectedValue;
                if ((string)SkillType_comboBox.SelectedValue != string.Empty)
                    hashName += (string)SkillType_comboBox.SelectedValue;
                if ((string)VoiceType_comboBox.SelectedValue != string.Empty)
                    hashName += (string)VoiceType_comboBox.SelectedValue;
                if ((string)Terrain_comboBox.SelectedValue != string.Empty)
                    hashName += (string)Terrain_comboBox.SelectedValue;
                if ((string)ShoeType_comboBox.SelectedValue != string.Empty)
                    hashName += (string)ShoeType_comboBox.SelectedValue;

                // The instance is the 64-bit FNV hash of the full suffixed name. The type and the
                // zero group are the same as in the modal branch.
                tgi = new TGI(0xFD04E3BE, 0x00000000, FNVhash.FNV64(hashName));
            }
            // The instance is shown as 16 hex digits, so 0x1A2B appears as "0000000000001A2B".
            // SavePROPXtoPackage later requires this box to be non-empty.
            txtHash.Text = tgi.Instance.ToString("X16");
            txtHash.ForeColor = Color.Black;

            // Matches on type, group and instance all together. The lambda reads the tgi built
            // above.
            Predicate<IResourceIndexEntry> match_propx = r => r.ResourceType == tgi.Type && r.ResourceGroup == tgi.Group && r.Instance == tgi.Instance;

            IResourceIndexEntry rie = null;
            // Cleared before the search so that a failed lookup leaves no earlier resource in
            // place for the grid or for the next save.
            propx = null;
            // Packages are searched in order and the first match wins. The loop stops even when
            // that resource is empty, which leaves propx null and shows "Not found" without trying
            // later packages.
            foreach (Package pkg in lookupCPacks)
            {
                if (pkg != null)
                {
                    rie = pkg.Find(match_propx);
                    if (rie != null)
                    {
                        // A zero-length resource is treated like a missing one, except that the
                        // search still stops at it.
                        Stream s = pkg.GetResource(rie);
                        if (s.Length > 0)
                        {
                            // Rewinds to the start because the PROPX reader parses from the first
                            // byte.
                            s.Position = 0;
                            BinaryReader reader = new BinaryReader(s);
                            propx = new PROPX(reader);
                            // The stored name is the suffixed name that was hashed, not the bare
                            // event name.
                            propx.name = hashName;
                            propx.instance = tgi.Instance;
                            propx.audioType = audioType;
                            // Marks the freshly loaded resource as unchanged, so loading alone
                            // never causes a later write back in SavePROPXtoPackage.
                            propx.hasChanges = false;
                        }
                        break;
                    }
                }
            }

            // The old rows are cleared only after the save at the top of the method has read them.
            dgAUD.Rows.Clear();
            dgAUD.Refresh();
            if (propx != null)
            {
                btnClone.Enabled = true;

                // The parent key is shown as 16 hex digits. The gain uses the current culture,
                // which matches the float.TryParse that reads it back when saving.
                txtParentKey.Text = propx.parentKey.ToString("X16");
                txtGain.Text = propx.gain.ToString();

                // A resource with no samples leaves the grid empty and disables Save All and
                // Export All.
                if (propx.sampleSize > 0)
                {
                    // Adds one row per sample: the hex instance, the name from audNameMap when
                    // that instance has one, and the three button captions. Column 0 is what the
                    // save code and the grid buttons later parse back into an instance.
                    for (int i = 0; i < propx.sampleSize; i++)
                    {
                        string audioName = string.Empty;
                        audNameMap.TryGetValue(propx.samples[i], out audioName);
                        dgAUD.Rows.Add(propx.samples[i].ToString("X16"), audioName, "Play", "Save As", "Info");
                    }

                    // Only the first sample is checked for looping. It is looked up with type
                    // 0x01A527DB and group 0x001407EC, and the packages are searched in order with
                    // the first hit used.
                    Predicate<IResourceIndexEntry> match_snr = r => r.ResourceType == 0x01A527DB && r.ResourceGroup == 0x001407EC && r.Instance == propx.samples[0];

                    IResourceIndexEntry rie2 = null;
                    Stream s2 = null;
                    foreach (Package pkg in lookupCPacks)
                    {
                        if (pkg != null)
                        {
                            rie2 = pkg.Find(match_snr);
                            if (rie2 != null)
                            {
                                s2 = pkg.GetResource(rie2);
                                s2.Position = 0;
                                BinaryReader reader = new BinaryReader(s2);
                                // Reads the header bytes in sequence: codec, channel value, two
                                // skipped bytes, then the flags byte whose 0x20 bit is tested
                                // below.
                                reader.ReadByte(); // codec
                                reader.ReadByte(); // channel value
                                reader.ReadBytes(2);
                                byte flags = reader.ReadByte(); // looping flags 32
                                // isLooped is set to 1 only when bit 0x20 is set. Otherwise it
                                // keeps whatever value the PROPX constructor gave it.
                                if ((flags & 0x20) != 0)
                                    propx.isLooped = 1;
                                break;
                            }
                        }
                    }

                    // Prepares the temp files for this resource's samples, given the sample count.
                    // The Play and Save As handlers later reach these files through sourceFiles
                    // and destinationFiles.
                    CreateTempFiles(propx.sampleSize);
                    btnSaveAll.Enabled = true;
                    btnExportAll.Enabled = true;
                }
                else
                {
                    btnSaveAll.Enabled = false;
                    btnExportAll.Enabled = false;
                }
            }
            else
            {
                // With nothing loaded, every action that needs propx is disabled, and the parent
                // key and gain boxes are blanked.
                btnClone.Enabled = false;
                btnSaveAll.Enabled = false;
                btnExportAll.Enabled = false;
                txtHash.Text = "Not found";
                txtHash.ForeColor = Color.Red;
                txtParentKey.Text = string.Empty;
                txtGain.Text = string.Empty;
            }
            // Restores the cursor on both the found path and the not-found path. An exception
            // thrown earlier, such as from a non-hex modal suffix, would skip this line.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Writes the edited grid and gain back into the resource in the package being edited. It
        /// only acts when a package path and a hash are shown, a PROPX is loaded, and that PROPX
        /// has been marked as changed.
        /// </summary>
        private void SavePROPXtoPackage()
        {
            if (!string.IsNullOrEmpty(txtPackage.Text) && !string.IsNullOrEmpty(txtHash.Text) && propx != null && propx.hasChanges)
            {
                // The key is rebuilt from propx.instance, not from the hash text box, so it refers
                // to the resource that was loaded even if the text box now says something else.
                TGI tgi = new TGI(0xFD04E3BE, 0x00000000, propx.instance);
                Predicate<IResourceIndexEntry> match_propx = r => r.ResourceType == tgi.Type && r.ResourceGroup == tgi.Group && r.Instance == tgi.Instance;

                // Looks only in the package being edited, not in lookupCPacks. An entry that is
                // missing there is not saved at all.
                IResourceIndexEntry rie = package.Find(match_propx);
                if (rie != null)
                {
                    // Removing every row from the grid deletes the whole resource from the package
                    // instead of writing an empty sample list.
                    if (dgAUD.Rows.Count == 0)
                    {
                        package.DeleteResource(rie);
                    }
                    else
                    {
                        // The sample list is rebuilt completely from the grid, so added, removed
                        // or reordered rows are all saved in grid order.
                        propx.sampleSize = dgAUD.Rows.Count;
                        propx.samples = new ulong[propx.sampleSize];
                        for (int i = 0; i < propx.sampleSize; i++)
                        {
                            // Each cell must be plain hex without a "0x" prefix. A cell that
                            // cannot be parsed throws out of this method, and so out of the
                            // LoadPROPX call that started the save.
                            propx.samples[i] = ulong.Parse(dgAUD.Rows[i].Cells[0].Value.ToString(), NumberStyles.HexNumber, CultureInfo.CurrentCulture);
                        }

                        // If the gain text does not parse as a float, the previous gain is kept
                        // silently.
                        if (float.TryParse(txtGain.Text, out float value1))
                            propx.gain = value1;

                        MemoryStream outStream = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(outStream);
                        // The whole PROPX is serialised into a memory stream, which then replaces
                        // the existing resource's data under the same index entry.
                        propx.WriteFile(writer);
                        package.ReplaceResource(rie, new Resource(0, outStream));
                    }
                }
            }
        }

        /// <summary>
        /// Blanks the PROPX display and disables Clone. It does not save pending edits and does not
        /// reset propx or the other buttons.
        /// </summary>
        private void ClearPROPX()
        {
            txtHash.Text = string.Empty;
            txtHash.ForeColor = Color.Black;
            txtParentKey.Text = string.Empty;
            txtGain.Text = string.Empty;
            dgAUD.Rows.Clear();
            dgAUD.Refresh();
            btnClone.Enabled = false;
        }

        /// <summary>
        /// Dispatches clicks in the sample grid by column name: "btnPlay", "btnSaveAUD" or
        /// "btnInfo". Clicks in other columns do nothing.
        /// </summary>
        private void dgAUD_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index is the header row and is ignored.
            if (e.RowIndex >= 0)
            {
                DataGridView dgAUD = (DataGridView)sender;
                if (dgAUD.Columns[e.ColumnIndex].Name == "btnPlay")
                {
                    Cursor.Current = Cursors.WaitCursor;

                    // Closes any current media player playback before a new sample is prepared.
                    if (WMPlayer != null)
                        WMPlayer.close();

                    // Prepares the source temp file for this row. It returns null when no index is
                    // available, and then nothing is played.
                    int? index = CreateSourceFile(e.RowIndex);
                    if (index != null)
                    {
                        // Decodes when the destination slot holds no WAV yet, or always for modal
                        // music because the chosen channel can differ each time. Otherwise the WAV
                        // decoded earlier is played again.
                        if (string.IsNullOrEmpty(destinationFiles[index.Value].sInstance) || propx.audioType == AudioType.MusicModal)
                        {
                            // Transcode to wav
                            int? channel = null;
                            // Modal music only asks for a channel when bit 0x20 of the sample's
                            // Reserved flags is clear. When the bit is set, channel stays null and
                            // is passed that way to the decoder.
                            if (propx.audioType == AudioType.MusicModal && (sourceFiles[index.Value].Reserved & 0x20) == 0)
                            {
                                Form promptChannel = new Form()
                                {
                                    Width = 250,
                                    Height = 150,
                                    FormBorderStyle = FormBorderStyle.FixedDialog,
                                    Text = "Select channel",
                                    StartPosition = FormStartPosition.CenterScreen,
                                    TopMost = true
                                };
                                Label label = new Label() { Left = 10, Top = 20, Width = 60, Text = "Channel" };
                                // The channel is limited to 0 through 7 and starts at 6.
                                NumericUpDown input = new NumericUpDown() { Left = 90, Top = 20, Width = 80, TextAlign = HorizontalAlignment.Right, Name = "channel" };
                                Button confirmation = new Button() { Text = "OK", Left = 50, Width = 80, Top = 70 };
                                Button cancellation = new Button() { Text = "Cancel", Left = 140, Width = 80, Top = 70, DialogResult = DialogResult.Cancel };
                                // Only the OK button sets DialogResult to OK. Cancel and closing
                                // the window both lead to a result other than OK, which abandons
                                // playback.
                                confirmation.Click += (sender1, e1) => { promptChannel.DialogResult = DialogResult.OK; promptChannel.Close(); };
                                cancellation.Click += (sender1, e1) => { promptChannel.Close(); };
                                input.Minimum = 0;
                                input.Maximum = 7;
                                input.Value = 6;
                                promptChannel.Controls.Add(label);
                                promptChannel.Controls.Add(input);
                                promptChannel.Controls.Add(confirmation);
                                promptChannel.Controls.Add(cancellation);
                                promptChannel.AcceptButton = confirmation;

                                DialogResult picked = promptChannel.ShowDialog();
                                // The value is read before Dispose, because the NumericUpDown is
                                // disposed along with its form.
                                channel = (int)input.Value;
                                promptChannel.Dispose();
                                if (picked != DialogResult.OK)
                                    return;
                            }
                            // A non-zero result from RunEALayer3 is treated as failure, and the
                            // handler returns without playing and without marking the slot.
                            if (RunEALayer3(EALayer3Action.Decode, SoundFormat.wav, channel, new string[] { sourceFiles[index.Value].tempFileName }, destinationFiles[index.Value].tempFileName) != 0)
                                return;
                            // Stores the sample's instance in the destination slot, so the next
                            // Play for a non-modal sample skips decoding.
                            destinationFiles[index.Value].sInstance = sourceFiles[index.Value].sInstance;
                        }
                        string filename = destinationFiles[index.Value].tempFileName;

                        // Play
                        if (propx.audioType == AudioType.MusicStation ||
                            propx.audioType == AudioType.MusicModal ||
                            propx.audioType == AudioType.MusicInstrument)
                        {
                            // Music types are played through the media player, and errors are
                            // shown in a message box with the stack trace instead of being thrown.
                            try
                            {
                                WMPPlayFile(filename);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Error playing sound file {filename}{Environment.NewLine}{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                            }
                        }
                        else
                        {
                            try
                            {
                                // PlaySync blocks the UI thread until the WAV finishes, so the
                                // wait cursor stays on during playback.
                                SoundPlayer player = new SoundPlayer(filename);
                                player.PlaySync();
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show($"Error playing sound file {filename}{Environment.NewLine}{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                            }
                        }
                    }
                    Cursor.Current = Cursors.Default;
                }
                else if (dgAUD.Columns[e.ColumnIndex].Name == "btnSaveAUD")
                {
                    // The dialog's filter, default extension and suggested file name are filled in
                    // further down, once the sample's resource type is known.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.Title = "Save Sound File";
                    saveFileDialog.FilterIndex = 1;
                    saveFileDialog.CheckFileExists = false;
                    saveFileDialog.CheckPathExists = true;
                    saveFileDialog.OverwritePrompt = true;
                    saveFileDialog.AddExtension = true;
                    // Column 0 holds the hex instance that was written when the rows were filled.
                    string value = dgAUD.Rows[e.RowIndex].Cells[0].Value.ToString();
                    if (value != null)
                    {
                        ulong instance;
                        try
                        {
                            // Text that cannot be parsed gives instance 0, which usually finds no
                            // resource, so the default type is kept.
                            instance = Convert.ToUInt64(value, 16);
                        }
                        catch
                        {
                            instance = 0;
                        }
                        // Starts with 0x01A527DB. It switches to 0x01EEF63A only when the first
                        // package hit under that type is 8 or 16 bytes long.
                        uint resourceType = 0x01A527DB;
                        Predicate<IResourceIndexEntry> match_aud = r => r.ResourceType == resourceType && r.ResourceGroup == 0x001407EC && r.Instance == instance;
                        foreach (Package pkg in lookupCPacks)
                        {
                            if (pkg != null)
                            {
                                IResourceIndexEntry rie = pkg.Find(match_aud);
                                if (rie != null)
                                {
                                    Stream s = pkg.GetResource(rie);
                                    // Here the switch only affects the filter and the suggested
                                    // name. The copy and decode below always use the temp files
                                    // prepared by CreateSourceFile.
                                    if (s.Length == 8 || s.Length == 16)
                                        resourceType = 0x01EEF63A;
                                    break;
                                }
                            }
                        }
                        string nameSuffix = string.Empty;
                        // A named sample gets "_" plus its name added to the suggested file name.
                        if (audNameMap.TryGetValue(instance, out nameSuffix))
                            nameSuffix = "_" + nameSuffix;

                        if (resourceType == 0x01EEF63A)
                        {
                            // 0x01EEF63A samples offer .sns as the raw format. The suggested name
                            // for instance 0000000000001A2B named "abc" is
                            // "S4_01EEF63A_001407EC_0000000000001A2B_abc%%+_AUD".
                            saveFileDialog.Filter = "MP3 files (*.mp3)|*.mp3|SNS files (*.sns)|*.sns|WAV files (*.wav)|*.wav";
                            saveFileDialog.FileName = "S4_01EEF63A_001407EC_" + value + nameSuffix + "%%+_AUD";
                            saveFileDialog.DefaultExt = "sns";
                        }
                        else
                        {
                            // Other samples offer .snr as the raw format and use type 0x01A527DB
                            // in the suggested name.
                            saveFileDialog.Filter = "MP3 files (*.mp3)|*.mp3|SNR files (*.snr)|*.snr|WAV files (*.wav)|*.wav";
                            saveFileDialog.FileName = "S4_01A527DB_001407EC_" + value + nameSuffix + "%%+_AUD";
                            saveFileDialog.DefaultExt = "snr";
                        }

                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            int? index = CreateSourceFile(e.RowIndex);
                            if (index != null)
                            {
                                // The raw formats are copied byte for byte from the source temp
                                // file without decoding, overwriting any existing file.
                                if (saveFileDialog.FileName.EndsWith(".snr", StringComparison.InvariantCultureIgnoreCase) ||
                                    saveFileDialog.FileName.EndsWith(".sns", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // Save AUD to SNR file
                                    FileInfo sourceFile = new FileInfo(sourceFiles[index.Value].tempFileName);
                                    sourceFile.CopyTo(saveFileDialog.FileName, true);
                                }
                                else
                                {
                                    int? channel = null;
                                    // Unlike Play, saving modal music always asks for a channel,
                                    // whatever the Reserved flags say. Cancelling abandons the
                                    // save.
                                    if(propx.audioType == AudioType.MusicModal)
                                    {
                                        Form promptChannel = new Form()
                                        {
                                            Width = 250,
                                            Height = 150,
                                            FormBorderStyle = FormBorderStyle.FixedDialog,
                                            Text = "Select channel",
                                            StartPosition = FormStartPosition.CenterScreen,
                                            TopMost = true
                                        };
                                        Label label = new Label() { Left = 10, Top = 20, Width = 60, Text = "Channel" };
                                        NumericUpDown input = new NumericUpDown() { Left = 90, Top = 20, Width = 80, TextAlign = HorizontalAlignment.Right, Name = "channel" };
                                        Button confirmation = new Button() { Text = "OK", Left = 50, Width = 80, Top = 70 };
                                        Button cancellation = new Button() { Text = "Cancel", Left = 140, Width = 80, Top = 70, DialogResult = DialogResult.Cancel };
                                        confirmation.Click += (sender1, e1) => { promptChannel.DialogResult = DialogResult.OK; promptChannel.Close(); };
                                        cancellation.Click += (sender1, e1) => { promptChannel.Close(); };
                                        input.Minimum = 0;
                                        input.Maximum = 7;
                                        input.Value = 6;
                                        promptChannel.Controls.Add(label);
                                        promptChannel.Controls.Add(input);
                                        promptChannel.Controls.Add(confirmation);
                                        promptChannel.Controls.Add(cancellation);
                                        promptChannel.AcceptButton = confirmation;

                                        DialogResult picked = promptChannel.ShowDialog();
                                        channel = (int)input.Value;
                                        promptChannel.Dispose();
                                        if (picked != DialogResult.OK)
                                            return;
                                    }
                                    // The chosen extension picks the decoder output. A failed
                                    // decode returns before anything is copied.
                                    if (saveFileDialog.FileName.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (RunEALayer3(EALayer3Action.Decode, SoundFormat.wav, channel, new string[] { sourceFiles[index.Value].tempFileName }, destinationFiles[index.Value].tempFileName) != 0)
                                            return;
                                    }
                                    else if (saveFileDialog.FileName.EndsWith(".mp3", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        if (RunEALayer3(EALayer3Action.Decode, SoundFormat.mp3, channel, new string[] { sourceFiles[index.Value].tempFileName }, destinationFiles[index.Value].tempFileName) != 0)
                                            return;
                                    }
                                    // The slot is marked only while it holds the sample's WAV, which Play reuses.
                                    destinationFiles[index.Value].sInstance = saveFileDialog.FileName.EndsWith(".mp3", StringComparison.InvariantCultureIgnoreCase) ? string.Empty : sourceFiles[index.Value].sInstance;

                                    // Save converted WAV or MP3 to file
                                    FileInfo destFile = new FileInfo(destinationFiles[index.Value].tempFileName);
                                    // The converted file is copied over the chosen path,
                                    // overwriting it.
                                    destFile.CopyTo(saveFileDialog.FileName, true);
                                }
                            }
                        }
                    }
                }
                else if (dgAUD.Columns[e.ColumnIndex].Name == "btnInfo")
                {
                    // Shows a text report of the selected sample's header values and granules in a
                    // modal window.
                    string value = dgAUD.Rows[e.RowIndex].Cells[0].Value.ToString();
                    if (value != null)
                    {
                        ulong instance;
                        try
                        {
                            instance = Convert.ToUInt64(value, 16);
                        }
                        catch
                        {
                            instance = 0;
                        }
                        // match_aud reads this variable when it runs, not when it is created.
                        // After the switch to 0x01EEF63A below, the second search therefore looks
                        // for that type with the same group and instance.
                        uint resourceType = 0x01A527DB;
                        Predicate<IResourceIndexEntry> match_aud = r => r.ResourceType == resourceType && r.ResourceGroup == 0x001407EC && r.Instance == instance;
                        IResourceIndexEntry rie = null;
                        Stream s = null;
                        foreach (Package pkg in lookupCPacks)
                        {
                            if (pkg != null)
                            {
                                rie = pkg.Find(match_aud);
                                if (rie != null)
                                {
                                    s = pkg.GetResource(rie);
                                    s.Position = 0;
                                    // A stream of 8 or 16 bytes under 0x01A527DB is not parsed as
                                    // the sample. rie is cleared so the report is built only if
                                    // the second search finds a 0x01EEF63A resource.
                                    if (s.Length == 8 || s.Length == 16)
                                    {
                                        resourceType = 0x01EEF63A;
                                        rie = null;
                                    }
                                    break;
                                }
                            }
                        }
                        // The second pass again takes the first package in order that holds a
                        // match.
                        if (resourceType == 0x01EEF63A)
                        {
                            foreach (Package pkg in lookupCPacks)
                            {
                                if (pkg != null)
                                {
                                    rie = pkg.Find(match_aud);
                                    if (rie != null)
                                    {
                                        s = pkg.GetResource(rie);
                                        s.Position = 0;
                                        break;
                                    }
                                }
                            }
                        }
                        // When no package holds the sample, no window is shown.
                        if (rie != null)
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // The sample is parsed from the stream under the type it was found
                            // with. The report lines below branch on that type.
                            AUD aud = new AUD(s, resourceType);
                            StringBuilder sb = new StringBuilder();
                            // Counts MPEG frames for 0x01A527DB headers. It is increased after
                            // each granule with index 1.
                            int frame = 0;
                            if (resourceType == 0x01EEF63A)
                            {
                                sb.Append($"Codec {aud.Codec.ToString()} - TotalSamples {aud.TotalSamples}");
                                sb.AppendLine();
                                if (aud.TotalSamples > 0 && aud.SampleRate > 0)
                                {
                                    // Length in seconds is TotalSamples divided by SampleRate,
                                    // rounded to one decimal place. For example, 441000 samples at
                                    // 44100 Hz gives "Length 10.0s". The check above skips this
                                    // line when either value is 0.
                                    sb.Append($"Length {Math.Round((decimal)aud.TotalSamples / (decimal)aud.SampleRate, 1)}s");
                                    sb.AppendLine();
                                }
                            }
                            else
                            {
                                // The 0x01A527DB report also shows the channel value and the flags
                                // in hex, both sample totals and the block size.
                                sb.Append($"Codec {aud.Codec.ToString()} - Ch.Value {aud.ChannelValue.ToString("X")} - SampleRate {aud.SampleRate} - Flags {aud.Reserved.ToString("X")} - TotalSamples {aud.TotalSamples}/{aud.TotalSamples2} - BlockSize {aud.SingleBlockSize}");
                                sb.AppendLine();
                                if (aud.TotalSamples > 0 && aud.SampleRate > 0)
                                {
                                    sb.Append($"Length {Math.Round((decimal)aud.TotalSamples / (decimal)aud.SampleRate, 1)}s");
                                    sb.AppendLine();
                                }
                            }
                            // A blank line separates the header summary from the granule list.
                            sb.AppendLine();
                            foreach (AUD.Granule gran in aud.Granules)
                            {
                                // Each granule gets a banner line: block, size, index and flags
                                // for 0x01EEF63A, or frame and granule number for other types.
                                if (resourceType == 0x01EEF63A)
                                    sb.Append($"-------------------------------------Block {gran.Block} Size {gran.BlockSize} Index {gran.Index} Falgs {gran.Flags}-----------------------------------");
                                else
                                    sb.Append($"-------------------------------------------Frame {frame} Granule {gran.Index}-------------------------------------------");
                                sb.AppendLine();
                                // Found smaller initial granule than expected
                                if (gran.MPEGversion == 0 && gran.MPEGsampleRateIndex == 0 && gran.MPEGchannelMode == 0 && gran.MPEGmodeExtension == 0 && gran.Index == 0)
                                {
                                    // A granule at index 0 whose version, sample-rate index,
                                    // channel mode and mode extension are all zero ends the
                                    // listing there.
                                    break;
                                }
                                // MPEG header
                                sb.Append("[");
                                // The sample-rate index maps to a rate that depends on the MPEG
                                // version: for MPEG 1, index 1 gives 48000 Hz. Index 3 and above
                                // print "0 Hz", and a version not listed prints "Reserved" with no
                                // rate.
                                if (gran.MPEGversion == (int)MPEG.Version.MPEG1)
                                {
                                    sb.Append("MPEG 1.0");
                                    if (gran.MPEGsampleRateIndex == 0)
                                        sb.Append(" - 44100 Hz");
                                    else if (gran.MPEGsampleRateIndex == 1)
                                        sb.Append(" - 48000 Hz");
                                    else if (gran.MPEGsampleRateIndex == 2)
                                        sb.Append(" - 32000 Hz");
                                    else
                                        sb.Append(" - 0 Hz");
                                }
                                else if (gran.MPEGversion == (int)MPEG.Version.MPEG2)
                                {
                                    sb.Append("MPEG 2.0");
                                    if (gran.MPEGsampleRateIndex == 0)
                                        sb.Append(" - 22050 Hz");
                                    else if (gran.MPEGsampleRateIndex == 1)
                                        sb.Append(" - 24000 Hz");
                                    else if (gran.MPEGsampleRateIndex == 2)
                                        sb.Append(" - 16000 Hz");
                                    else
                                        sb.Append(" - 0 Hz");
                                }
                                else if (gran.MPEGversion == (int)MPEG.Version.MPEG25)
                                {
                                    sb.Append("MPEG 2.5");
                                    if (gran.MPEGsampleRateIndex == 0)
                                        sb.Append(" - 11025 Hz");
                                    else if (gran.MPEGsampleRateIndex == 1)
                                        sb.Append(" - 12000 Hz");
                                    else if (gran.MPEGsampleRateIndex == 2)
                                        sb.Append(" - 8000 Hz");
                                    else
                                        sb.Append(" - 0 Hz");
                                }
                                else
                                {
                                    sb.Append("Reserved");
                                }
                                // A channel mode not matched here adds no text, and the mode
                                // extension is printed next as a single hex digit.
                                if (gran.MPEGchannelMode == (int)MPEG.Mode.Stereo)
                                    sb.Append(" - STEREO");
                                else if (gran.MPEGchannelMode == (int)MPEG.Mode.JointStereo)
                                    sb.Append(" - JOINT_STEREO");
                                else if (gran.MPEGchannelMode == (int)MPEG.Mode.DualChannel)
                                    sb.Append(" - DUAL_CHANNEL");
                                else if (gran.MPEGchannelMode == (int)MPEG.Mode.Mono)
                                    sb.Append(" - MONO");
                                sb.Append($" - Ext: 0x{gran.MPEGmodeExtension.ToString("X1")}");

                                // The side-info values are taken from channelInfo[0] only, so only
                                // the first channel is reported.
                                sb.Append("]  ");
                                // Side-info
                                sb.Append($"[Scfsi {gran.channelInfo[0].Scfsi} - Size {gran.channelInfo[0].Size} - SideInfo0 0x{gran.channelInfo[0].SideInfo0.ToString("X4")} - SideInfo1 0x{gran.channelInfo[0].SideInfo1.ToString("X4")}]");

                                sb.AppendLine();
                                // Uncompressed data
                                if (gran.UncCount > 0)
                                {
                                    sb.Append($"[UncCount {gran.UncCount} - UncOffset {gran.UncOffset}]");
                                    sb.AppendLine();
                                    // Prints UncCount times MPEGchannels words as 4-digit hex. The
                                    // line break after every index divisible by 20 (except 0) puts
                                    // 21 values on the first line and 20 on each later line.
                                    for (int i = 0; i < gran.UncCount * gran.MPEGchannels; i++)
                                    {
                                        sb.Append($"{gran.UncData[i].ToString("X4")} ");
                                        if (i > 0 && i % 20 == 0)
                                            sb.AppendLine();
                                    }
                                    sb.AppendLine();
                                }
                                // Granules 0 and 1 share a frame number. The count increases after
                                // granule 1 is printed.
                                if (gran.Index == 1)
                                    frame++;
                                sb.AppendLine();
                            }
                            // The cursor is restored before the modal window opens, so it does not
                            // stay busy while the report is shown.
                            Cursor.Current = Cursors.Default;
                            // A fixed 850 by 730 window holds a scrollable 830 by 650 text box and
                            // an OK button that closes it.
                            Form audPopup = new Form();
                            TextBox audDetails = new TextBox();
                            Button audOK = new Button() { Text = "OK", Left = 400, Width = 80, Top = 660 };
                            audOK.Click += (sender1, e1) => { audPopup.Close(); };
                            audPopup.Size = new Size(850, 730);
                            audPopup.Controls.Add(audOK);
                            audPopup.Controls.Add(audDetails);
                            audDetails.Multiline = true;
                            audDetails.ScrollBars = ScrollBars.Both;
                            audDetails.Size = new Size(830, 650);
                            // A monospaced font keeps the hex columns lined up. It is created here
                            // and disposed once the window closes.
                            audDetails.Font = new Font(FontFamily.GenericMonospace, audDetails.Font.Size);
                            audDetails.Text = sb.ToString();
                            // ShowDialog blocks until the window is closed, after which the form
                            // and the font created for it are released.
                            audPopup.ShowDialog();
                            audPopup.Dispose();
                            audDetails.Font.Dispose();
                        }
                    }
                }
            }
        }
    }
}
