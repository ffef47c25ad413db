/*
 * Drives the form's package commands. Opening a package reads every resource of type 0x0166038C
 * into nameMap and one audio category, derives short event names for ids that have a matching
 * 0xFD04E3BE resource, and fills the combo box for that category. The lookup dialog and
 * btnMaster_Click then search lookupCPacks, which btnPackage_Click builds with the opened package
 * in slot 0 and allCPacks from slot 2. They load the first matching resource into propx and list
 * its sample ids in dgAUD. CreateTempFiles keeps sourceFiles and destinationFiles paired and at
 * least as long as the sample list, and RunEALayer3 runs the external program at ealayer3FileName,
 * reading propx when encoding, so lookups need a package opened first and encoding needs propx
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Xmods.DataLib;
using s4pi.Interfaces;
using s4pi.Package;

namespace TS4SoundTool
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Opens a package read-write and makes it the current package and lookup slot 0. It
		/// rebuilds nameMap and SoundEvents from the package's name maps, resets every category
		/// combo box, and fills the one chosen by the last AudioType entry read, with SoundEvent as
		/// the default. If opening fails, the earlier package and lists stay in place.
		/// </summary>
		private void btnPackage_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Filter = "Package files (*.package)|*.package|All files (*.*)|*.*";
			ofd.FilterIndex = 1;
			ofd.CheckFileExists = true;
			ofd.Title = "Open Package";

			if (ofd.ShowDialog() == DialogResult.OK)
			{
				txtPackage.Text = ofd.FileName;
				// OpenPackage shows its own message and returns null on failure, so nothing below
				// runs then.
				Package opened = OpenPackage(ofd.FileName, true);
				if (opened == null) return;
				package = opened;
				this.packageIsNew = false;
				// The lookup array is built once, sized from allCPacks on the first open; later
				// opens only replace slot 0. Slot 1 is left null here, and lookups skip null
				// slots.
				if (this.lookupCPacks == null)
				{
					this.lookupCPacks = new Package[this.allCPacks.Length + 2];
					Array.Copy(this.allCPacks, 0, this.lookupCPacks, 2, this.allCPacks.Length);
				}
				lookupCPacks[0] = package;

				Predicate<IResourceIndexEntry> match = r => r.ResourceType == 0x0166038C;

				// Both collections are rebuilt for each package, so names from a package opened
				// earlier do not carry over.
				this.SoundEvents = new HashSet<string>();
				this.nameMap = new Dictionary<ulong, string>();
				// The map kept belongs to the package opened before, if any.
				this.rieNameMap = null;
				// Stays SoundEvent unless a name map holds an AudioType entry.
				AudioType audioType = AudioType.SoundEvent;

				var rieSet = package.FindAll(match);
				foreach (IResourceIndexEntry rie in rieSet)
				{
					Stream s = package.GetResource(rie);
					s.Position = 0;
					// Each map is a skipped 32-bit header and a 32-bit entry count, then for each
					// entry a 64-bit id, a 32-bit length and that many characters. A count of zero
					// or less reads no entries.
					BinaryReader reader = new BinaryReader(s);

					// skip the header
					reader.ReadUInt32();

					// read the dictionary
					int dictionaryEntries = reader.ReadInt32();
					while (dictionaryEntries > 0)
					{
						ulong diid = reader.ReadUInt64();
						int strLen = reader.ReadInt32();
						// ReadChars counts characters, not bytes, and decodes with the reader's
						// default UTF-8 encoding.
						string name = new string(reader.ReadChars(strLen));
						// The "AudioType" entry carries the category in its id and is not a sound
						// name. Only ids 0 to 8 are taken. A larger id falls through and is stored
						// as a name. If several maps hold this entry or a name's id, the last
						// one read decides the category or the name.
						if (name == "AudioType" && diid >= 0 && diid <= 8) audioType = (AudioType)diid;
						else nameMap[diid] = name;
						dictionaryEntries--;
					}

					if (this.rieNameMap == null)
					{
						// Save the AudioNameMap resource
						this.rieNameMap = rie;
					}
					else
					{
						// Delete this AudioNameMap resource, we can figure it out later...
						package.DeleteResource(rie);
					}
				}

				// Collect the sound event names, semi-intelligently pulling out two-part sounds
				foreach (var item in this.nameMap)
				{
					// A name is listed only if this package also holds a resource of type
					// 0xFD04E3BE in group 0 whose instance equals the name's id; ids without one
					// are skipped.
					Predicate<IResourceIndexEntry> checkSound = r => r.ResourceType == 0xFD04E3BE && r.ResourceGroup == 0x00000000 && r.Instance == item.Key;
					var sound = package.Find(checkSound);
					if (sound != null)
					{
						// Voice names are cut back to the part before a known suffix chain, so all
						// their variants collapse to one entry. For example
						// voec_greet_c2skill_sad_fa ends with _c2skill + _sad + _fa and is listed
						// as voec_greet. A voice name that matches no chain is not listed at all.
						if (item.Value.StartsWith("voec_"))
						{
							foreach (string suffix1 in new string[] { "_c1skill", "_c2skill", "_c3skill", "_c4skill", "_c5skill" })
							{
								foreach (string suffix2 in new string[] { "_ehi", "_elo", "_angry", "_happy", "_neutral", "_sad" })
								{
									foreach (string suffix3 in new string[] { "_ca", "_cb", "_fa", "_fc", "_fd", "_ma", "_mb", "_mc", "_pa", "_tfa", "_tfc", "_tfd", "_tma", "_tmb", "_tmc", "_efa", "_efc", "_efd", "_ema", "_emb", "_emc", "_ada", "_adb", "_add", "_adc", "_cda", "_ade", "_cdb", "_aca", "_cca", "_acb", "_acc", "_ccb", "_ky", "_ho", "_re", "_1pchip", "_2pchip", "_3pchip", "_4pchip", "_5pchip", "_6pchip", "_7pchip", "_8pchip", "_aha", "_cha", "_ag", "_as" })
									{
										// The chain is skill, then emotion, then the last part, in
										// that order; the same parts in another order do not
										// match.
										string suffix = suffix1 + suffix2 + suffix3;
										if (item.Value.EndsWith(suffix))
										{
											string shortName = item.Value.Substring(0, item.Value.Length - suffix.Length);
											if (!this.SoundEvents.Contains(shortName)) this.SoundEvents.Add(shortName);
										}
									}
								}
							}
						}
						else if (item.Value.StartsWith("voc_") || item.Value.StartsWith("voact_"))
						{
							// voc_ and voact_ names drop a skill part plus a last part, with extra
							// _m and _a skill values; for example voc_hi_m3skill_ky becomes
							// voc_hi.
							foreach (string suffix1 in new string[] { "_c1skill", "_c2skill", "_c3skill", "_c4skill", "_c5skill", "_m1skill", "_m2skill", "_m3skill", "_m4skill", "_a1skill", "_a2skill", "_a3skill" })
							{
								foreach (string suffix2 in new string[] { "_ca", "_cb", "_fa", "_fc", "_fd", "_ma", "_mb", "_mc", "_pa", "_tfa", "_tfc", "_tfd", "_tma", "_tmb", "_tmc", "_efa", "_efc", "_efd", "_ema", "_emb", "_emc", "_ada", "_adb", "_add", "_adc", "_cda", "_ade", "_cdb", "_aca", "_cca", "_acb", "_acc", "_ccb", "_ky", "_ho", "_re", "_1pchip", "_2pchip", "_3pchip", "_4pchip", "_5pchip", "_6pchip", "_7pchip", "_8pchip", "_aha", "_cha", "_ag", "_as" })
								{
									string suffix = suffix1 + suffix2;
									if (item.Value.EndsWith(suffix))
									{
										string shortName = item.Value.Substring(0, item.Value.Length - suffix.Length);
										if (!this.SoundEvents.Contains(shortName)) this.SoundEvents.Add(shortName);
									}
								}
							}
						}
						else if (item.Value.StartsWith("voe_"))
						{
							// voe_ names drop an emotion part and a last part, so
							// voe_laugh_happy_ca becomes voe_laugh.
							foreach (string suffix1 in new string[] { "_ehi", "_elo", "_angry", "_happy", "_neutral", "_sad" })
							{
								foreach (string suffix2 in new string[] { "_ca", "_cb", "_fa", "_fc", "_fd", "_ma", "_mb", "_mc", "_pa", "_tfa", "_tfc", "_tfd", "_tma", "_tmb", "_tmc", "_efa", "_efc", "_efd", "_ema", "_emb", "_emc", "_ada", "_adb", "_add", "_adc", "_cda", "_ade", "_cdb", "_aca", "_cca", "_acb", "_acc", "_ccb", "_ky", "_ho", "_re", "_1pchip", "_2pchip", "_3pchip", "_4pchip", "_5pchip", "_6pchip", "_7pchip", "_8pchip", "_aha", "_cha", "_ag", "_as" })
								{
									string suffix = suffix1 + suffix2;
									if (item.Value.EndsWith(suffix))
									{
										string shortName = item.Value.Substring(0, item.Value.Length - suffix.Length);
										if (!this.SoundEvents.Contains(shortName)) this.SoundEvents.Add(shortName);
									}
								}
							}
						}
						else if (item.Value.StartsWith("vo_"))
						{
							// vo_ names drop only the last part, so vo_yes_tma becomes vo_yes.
							foreach (string suffix in new string[] { "_ca", "_cb", "_fa", "_fc", "_fd", "_ma", "_mb", "_mc", "_pa", "_tfa", "_tfc", "_tfd", "_tma", "_tmb", "_tmc", "_efa", "_efc", "_efd", "_ema", "_emb", "_emc", "_ada", "_adb", "_add", "_adc", "_cda", "_ade", "_cdb", "_aca", "_cca", "_acb", "_acc", "_ccb", "_ky", "_ho", "_re", "_1pchip", "_2pchip", "_3pchip", "_4pchip", "_5pchip", "_6pchip", "_7pchip", "_8pchip", "_aha", "_cha", "_ag", "_as" })
							{
								if (item.Value.EndsWith(suffix))
								{
									string shortName = item.Value.Substring(0, item.Value.Length - suffix.Length);
									if (!this.SoundEvents.Contains(shortName)) this.SoundEvents.Add(shortName);
								}
							}
						}
						else if (item.Value.StartsWith("foot_"))
						{
							// Footstep names drop a surface part and a shoe part, so
							// foot_walk_grass_boot becomes foot_walk. _sand is in both lists, so
							// foot_walk_sand_sand also becomes foot_walk.
							foreach (string suffix1 in new string[] { "_cpet", "_cment", "_dirt", "_generic", "_grass", "_gravel", "_leaves", "_lino", "_metal", "_puddle", "_sand", "_snow", "_stone", "_wood", "_wdeck" })
							{
								foreach (string suffix2 in new string[] { "_leath", "_rub", "_heel", "_boot", "_slip", "_sand", "_flip", "_bare", "_armor", "_todrub", "_todbare", "_ldog", "_sdog", "_cat", "_kitten", "_puppy", "_skeleton" })
								{
									string suffix = suffix1 + suffix2;
									if (item.Value.EndsWith(suffix))
									{
										string shortName = item.Value.Substring(0, item.Value.Length - suffix.Length);
										if (!this.SoundEvents.Contains(shortName)) this.SoundEvents.Add(shortName);
									}
								}
							}
						}
						else
						{
							// Any other name is listed whole. SoundEvents is a HashSet, so a
							// repeated name would be ignored even without the Contains check.
							if (!this.SoundEvents.Contains(item.Value)) this.SoundEvents.Add(item.Value);
						}
					}
				}

				// Clears the fields and every category list, so values from the earlier package do
				// not remain even in lists not filled below.
				txtHash.Text = string.Empty;
				txtParentKey.Text = string.Empty;
				txtGain.Text = string.Empty;
				SoundEvent_comboBox.Items.Clear();
				SoundEvent_comboBox.Text = string.Empty;
				MusicData_comboBox.Items.Clear();
				MusicData_comboBox.Text = string.Empty;
				ModalMusic_comboBox.Items.Clear();
				ModalMusic_comboBox.Text = string.Empty;
				MusicClip_comboBox.Items.Clear();
				MusicClip_comboBox.Text = string.Empty;
				AudioBumper_comboBox.Items.Clear();
				AudioBumper_comboBox.Text = string.Empty;
				AudioSting_comboBox.Items.Clear();
				AudioSting_comboBox.Text = string.Empty;
				AudioSFX_comboBox.Items.Clear();
				AudioSFX_comboBox.Text = string.Empty;
				Ambience_ComboBox.Items.Clear();
				Ambience_ComboBox.Text = string.Empty;
				UISounds_ComboBox.Items.Clear();
				UISounds_ComboBox.Text = string.Empty;

				// Figure out the general type of the AudioNameMap resource.
				if (audioType == AudioType.SoundEvent)
				{
					tabControl1.SelectTab(0);
					// Items go in before Sorted is set, and setting Sorted sorts the items already
					// added, so index 0 is the first name in sorted order.
					SoundEvent_comboBox.Items.AddRange(SoundEvents.ToArray());
					SoundEvent_comboBox.Sorted = true;
					SoundEvent_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						SoundEvent_comboBox.SelectedIndex = 0;
						// After the first entry is selected, the selection handler is also called
						// directly with null arguments.
						SoundEvent_comboBox_SelectedValueChanged(null, null);
					}
					else
					{
						// With no events, the sub-type lists are reset to their first item and
						// locked.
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
				}
				else if (audioType == AudioType.MusicStation)
				{
					// The three music categories share tab 1, and each fills its own list.
					tabControl1.SelectTab(1);
					MusicData_comboBox.Items.AddRange(SoundEvents.ToArray());
					MusicData_comboBox.Sorted = true;
					MusicData_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						MusicData_comboBox.SelectedIndex = 0;
						MusicData_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.MusicModal)
				{
					tabControl1.SelectTab(1);
					ModalMusic_comboBox.Items.AddRange(SoundEvents.ToArray());
					ModalMusic_comboBox.Sorted = true;
					ModalMusic_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						ModalMusic_comboBox.SelectedIndex = 0;
						ModalMusic_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.MusicInstrument)
				{
					tabControl1.SelectTab(1);
					MusicClip_comboBox.Items.AddRange(SoundEvents.ToArray());
					MusicClip_comboBox.Sorted = true;
					MusicClip_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						MusicClip_comboBox.SelectedIndex = 0;
						MusicClip_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.AudioBumper)
				{
					// Bumper, sting, SFX, ambience and UI categories all share tab 2.
					tabControl1.SelectTab(2);
					AudioBumper_comboBox.Items.AddRange(SoundEvents.ToArray());
					AudioBumper_comboBox.Sorted = true;
					AudioBumper_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						AudioBumper_comboBox.SelectedIndex = 0;
						AudioBumper_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.AudioSting)
				{
					tabControl1.SelectTab(2);
					AudioSting_comboBox.Items.AddRange(SoundEvents.ToArray());
					AudioSting_comboBox.Sorted = true;
					AudioSting_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						AudioSting_comboBox.SelectedIndex = 0;
						AudioSting_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.AudioSFX)
				{
					tabControl1.SelectTab(2);
					AudioSFX_comboBox.Items.AddRange(SoundEvents.ToArray());
					AudioSFX_comboBox.Sorted = true;
					AudioSFX_comboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						AudioSFX_comboBox.SelectedIndex = 0;
						AudioSFX_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.Ambience)
				{
					tabControl1.SelectTab(2);
					Ambience_ComboBox.Items.AddRange(SoundEvents.ToArray());
					Ambience_ComboBox.Sorted = true;
					Ambience_ComboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						Ambience_ComboBox.SelectedIndex = 0;
						Ambience_comboBox_SelectedValueChanged(null, null);
					}
				}
				else if (audioType == AudioType.UISound)
				{
					tabControl1.SelectTab(2);
					UISounds_ComboBox.Items.AddRange(SoundEvents.ToArray());
					UISounds_ComboBox.Sorted = true;
					UISounds_ComboBox.Enabled = true;
					if (SoundEvents.Count > 0)
					{
						UISounds_ComboBox.SelectedIndex = 0;
						UISounds_comboBox_SelectedValueChanged(null, null);
					}
				}
				// Clone stays off until a lookup loads propx; the other actions are enabled once
				// any package is open.
				btnClone.Enabled = false;
				btnPropertyGrid.Enabled = true;
				btnSavePackage.Enabled = true;
				btnCancel.Enabled = true;
				btnAdd.Enabled = true;
				btnDelete.Enabled = true;
				btnSaveAll.Enabled = true;
				btnExportAll.Enabled = true;
				btnDeleteAll.Enabled = true;
			}
		}

		/// <summary>
		/// Shows a small modal dialog for an instance id. Its OK button does the search and sets
		/// propx, and only then does this method clear dgAUD and list the found resource's samples.
		/// The dialog and its error provider are disposed once the dialog closes.
		/// </summary>
		private void btnLookup_Click(object sender, EventArgs e)
		{
			Form promptName = new Form()
			{
				Width = 450,
				Height = 150,
				FormBorderStyle = FormBorderStyle.FixedDialog,
				Text = "Lookup Instance ID",
				StartPosition = FormStartPosition.CenterScreen,
				TopMost = true
			};

			Label lblIID = new Label() { Left = 10, Top = 20, Text = "Instance ID" };
			TextBox tbIID = new TextBox() { Left = 110, Top = 20, Width = 300, Name = "txtIID" };
			Button buttonOK = new Button() { Text = "OK", Left = 150, Width = 80, Top = 70 };
			Button buttonCancel = new Button() { Text = "Cancel", Left = 240, Width = 80, Top = 70, DialogResult = DialogResult.Cancel };

			// Reset so that a value parsed in an earlier dialog is not reused if this one never
			// parses.
			this.lookupIID = 0x0000000000000000;
			// Validated fires when focus leaves the box; it parses, reformats and flags the text
			// without closing the dialog.
			tbIID.Validated += new EventHandler(txtIID_Validated);
			buttonOK.Click += new EventHandler(btnLookupOK_Click);
			buttonCancel.Click += (sender1, e1) => { promptName.Close(); };
			promptName.Controls.Add(lblIID);
			promptName.Controls.Add(tbIID);
			promptName.Controls.Add(buttonOK);
			promptName.Controls.Add(buttonCancel);
			promptName.AcceptButton = buttonOK;
			// A new error provider for each dialog, kept in a field so txtIID_Validated can reach
			// it; it is disposed with the dialog below.
			this.IIDErrorProvider = new ErrorProvider();
			this.IIDErrorProvider.SetIconAlignment(tbIID, ErrorIconAlignment.MiddleRight);
			this.IIDErrorProvider.SetIconPadding(tbIID, 1);
			this.IIDErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

			// OK is only reached when btnLookupOK_Click loaded propx.
			if (promptName.ShowDialog() == DialogResult.OK)
			{
				dgAUD.Rows.Clear();
				dgAUD.Refresh();

				// propx may still hold an earlier resource if the OK path never set it; on OK it
				// is the one btnLookupOK_Click just loaded.
				if (this.propx != null)
				{
					btnClone.Enabled = true;
					txtParentKey.Text = this.propx.parentKey.ToString("X16");
					txtGain.Text = this.propx.gain.ToString();

					if (this.propx.sampleSize > 0)
					{
						for (int i = 0; i < this.propx.sampleSize; i++)
						{
							string name = string.Empty;
							// TryGetValue writes null to name when the id is missing, so an
							// unknown sample gets a blank name cell.
							audNameMap.TryGetValue(this.propx.samples[i], out name);
							// Columns are the id as 16 hex digits, the name, and three button
							// captions.
							dgAUD.Rows.Add(new string[] { this.propx.samples[i].ToString("X16"), name, "Play", "Save As", "Info" });
						}

						// Create the Temp(omporary) Files
						CreateTempFiles(this.propx.sampleSize);

						btnSaveAll.Enabled = true;
						btnExportAll.Enabled = true;
					}
				}
			}
			promptName.Dispose();
			this.IIDErrorProvider.Dispose();
		}

		/// <summary>
		/// Runs after the id box loses focus. On success the text has already been rewritten to 16
		/// hex digits, and an empty message clears the error icon.
		/// </summary>
		private void txtIID_Validated(object sender, EventArgs e)
		{
			TextBox tbIID = sender as TextBox;
			if (!ValidateIID(tbIID))
			{
				IIDErrorProvider.SetError(tbIID, "Invalid instance ID.");
			}
			else
			{
				IIDErrorProvider.SetError(tbIID, string.Empty);
			}
		}

		/// <summary>
		/// Parses the box text as hexadecimal into lookupIID and rewrites it padded to 16
		/// upper-case digits, so 1a becomes 000000000000001A. Any parse failure returns false and
		/// leaves lookupIID as it was. Sixteen digits with the top bit set parse as a negative
		/// Int64, and the cast turns that back into the same 64-bit pattern.
		/// </summary>
		private bool ValidateIID(TextBox txtIID)
		{
			bool valid = true;

			try
			{
				lookupIID = (ulong)Convert.ToInt64(txtIID.Text, 16);
				txtIID.Text = lookupIID.ToString("X16");
			}
			catch
			{
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Handles OK inside the dialog: it finds the form through the button's parent and the id
		/// box by its control name txtIID.
		/// </summary>
		private void btnLookupOK_Click(object sender, EventArgs e)
		{
			Button btnOK = sender as Button;
			Form prompt = btnOK.Parent as Form;
			TextBox tbIID = prompt.Controls["txtIID"] as TextBox;

			// Starts from None so a failed search leaves the dialog open for another try; setting
			// OK below is what ends ShowDialog with OK.
			prompt.DialogResult = DialogResult.None;

			if (ValidateIID(tbIID))
			{
				TGI tgiLookup = new TGI(0xFD04E3BE, 0x00000000, lookupIID);
				Predicate<IResourceIndexEntry> lookup = r => r.ResourceType == tgiLookup.Type && r.ResourceGroup == tgiLookup.Group && r.Instance == tgiLookup.Instance;
				// lookupCPacks exists only after a package has been opened. The first package
				// containing the instance wins.
				foreach (Package package in this.lookupCPacks)
				{
					if (package != null)
					{
						IResourceIndexEntry rie = package.Find(lookup);
						if (rie != null)
						{
							Stream s = package.GetResource(rie);
							s.Position = 0;
							BinaryReader reader = new BinaryReader(s);
							// PROPX reads the resource from the stream. The fields set after it do
							// not come from the data: the name is the hex instance, the type is
							// forced to SoundEvent and the object starts unchanged.
							this.propx = new PROPX(reader);

							this.propx.name = lookupIID.ToString("X16");
							this.propx.instance = tgiLookup.Instance;
							this.propx.audioType = AudioType.SoundEvent;
							this.propx.hasChanges = false;
							txtHash.Text = lookupIID.ToString("X16");
							txtHash.ForeColor = Color.Black;
							prompt.DialogResult = DialogResult.OK;
							break;
						}
					}
				}
				// This message appears only when no slot held the instance; invalid text gets its
				// own message instead.
				if (prompt.DialogResult != DialogResult.OK) MessageBox.Show("Audio Configuration Resource not found.");
			}
			else MessageBox.Show("Invalid instance ID.");

			if (prompt.DialogResult == DialogResult.OK) prompt.Close();
		}

		/// <summary>
		/// Loads one fixed instance of type 0xFD04E3BE from the first lookup slot that has it, as
		/// MusicModal, and lists its samples the same way btnLookup_Click does. If no slot has it,
		/// nothing changes and no message is shown. lookupCPacks must already be built by opening a
		/// package.
		/// </summary>
		private void btnMaster_Click(object sender, EventArgs e)
		{
			TGI tgiMaster = new TGI(0xFD04E3BE, 0x00000000, 5793050233041862171ul);
			Predicate<IResourceIndexEntry> lookupMaster = r => r.ResourceType == tgiMaster.Type && r.ResourceGroup == tgiMaster.Group && r.Instance == tgiMaster.Instance;
			foreach (Package package in this.lookupCPacks)
			{
				if (package != null)
				{
					IResourceIndexEntry rie = package.Find(lookupMaster);
					if (rie != null)
					{
						Stream s = package.GetResource(rie);
						s.Position = 0;
						BinaryReader reader = new BinaryReader(s);
						this.propx = new PROPX(reader);

						this.propx.name = tgiMaster.Instance.ToString("X16");
						this.propx.instance = tgiMaster.Instance;
						// MusicModal makes RunEALayer3 pass eight input files when encoding.
						this.propx.audioType = AudioType.MusicModal;
						this.propx.hasChanges = false;
						this.txtHash.Text = tgiMaster.Instance.ToString("X16");
						this.txtHash.ForeColor = Color.Black;

						this.dgAUD.Rows.Clear();
						this.dgAUD.Refresh();

						btnClone.Enabled = true;
						txtParentKey.Text = this.propx.parentKey.ToString("X16");
						txtGain.Text = this.propx.gain.ToString();

						// With no samples the grid stays empty and no temp files are made.
						if (this.propx.sampleSize > 0)
						{
							for (int i = 0; i < this.propx.sampleSize; i++)
							{
								string name = string.Empty;
								audNameMap.TryGetValue(this.propx.samples[i], out name);
								dgAUD.Rows.Add(new string[] { this.propx.samples[i].ToString("X16"), name, "Play", "Save As", "Info" });
							}

							// Create the Temp(omporary) Files
							CreateTempFiles(this.propx.sampleSize);

							btnSaveAll.Enabled = true;
							btnExportAll.Enabled = true;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Prepares one source and one destination temp file for each sample. The lists grow in
		/// pairs, so they stay the same length, which the shared index relies on. They never
		/// shrink: after 5 samples and then 3, five pairs remain and the extra two are only
		/// cleared.
		/// </summary>
		private void CreateTempFiles(int sampleSize)
		{
			// Update the temp file names first in case there was an error on a previous run...
			for (int i = 0; i < this.sourceFiles.Count; i++)
			{
				sourceFiles[i].sInstance = string.Empty;
				destinationFiles[i].sInstance = string.Empty;
				try
				{
					// Opening and closing at once checks that the file can be reached. A missing
					// file (FileNotFoundException is an IOException) or a locked one gets a new
					// name.
					using (File.Open(sourceFiles[i].tempFileName, FileMode.Open)) { }
				}
				catch (IOException)
				{
					sourceFiles[i].tempFileName = Path.GetTempFileName();
				}
				try
				{
					using (File.Open(destinationFiles[i].tempFileName, FileMode.Open)) { }
				}
				catch (IOException)
				{
					destinationFiles[i].tempFileName = Path.GetTempFileName();
				}
			}

			// Add any new temp file names as well
			if (sourceFiles.Count < sampleSize)
			{
				for (int i = sourceFiles.Count; i < sampleSize; i++)
				{
					TempAUD aud = new TempAUD();
					aud.sInstance = string.Empty;
					// GetTempFileName creates an empty file and returns its path.
					aud.tempFileName = Path.GetTempFileName();
					sourceFiles.Add(aud);
					aud = new TempAUD();
					aud.sInstance = string.Empty;
					aud.tempFileName = Path.GetTempFileName();
					destinationFiles.Add(aud);
				}
			}
		}

		/// <summary>
		/// Builds the argument string, runs the program without a window, waits for it to exit and
		/// returns its exit code. Decode reads only InputFilenames[0]. Encode for MusicModal passes
		/// eight inputs: InputFilenames 0 to 7 when exactly eight are given, otherwise the first
		/// one eight times. An action that is neither Decode nor Encode gets only -b- and the
		/// output path.
		/// </summary>
		private int RunEALayer3(EALayer3Action Action, SoundFormat TargetFormat, int? ch, string[] InputFilenames, string OutputFilename)
		{
			Process process = new Process();
			process.StartInfo.FileName = ealayer3FileName;
			process.StartInfo.UseShellExecute = false;
			process.StartInfo.CreateNoWindow = true;

			if (Action == EALayer3Action.Decode)
			{
				process.StartInfo.Arguments = "\"" + InputFilenames[0] + "\"";
			}
			else if (Action == EALayer3Action.Encode)
			{
				process.StartInfo.Arguments = "-E \"" + InputFilenames[0] + "\"";
				// propx must be loaded before encoding.
				if (this.propx.audioType == AudioType.MusicModal)
				{
					for (int i = 1; i < 8; i++)
					{
						if (InputFilenames.Length == 8) process.StartInfo.Arguments += " \"" + InputFilenames[i] + "\"";
						else process.StartInfo.Arguments += " \"" + InputFilenames[0] + "\"";
					}
				}
			}

			if (Action == EALayer3Action.Decode)
			{
				// ch is zero-based here and passed one-based, so ch 0 gives -s 1; a null ch leaves
				// the option out.
				if (ch != null) process.StartInfo.Arguments += " -s " + (ch + 1).ToString();
				if (TargetFormat == SoundFormat.mp3) process.StartInfo.Arguments += " -m";
				else if (TargetFormat == SoundFormat.wav) process.StartInfo.Arguments += " -w";
			}
			else if (Action == EALayer3Action.Encode)
			{
				// For encoding, only the snr target adds --single-block.
				if (TargetFormat == SoundFormat.snr) process.StartInfo.Arguments += " --single-block";
			}
			process.StartInfo.Arguments += " -b-";
			process.StartInfo.Arguments += " -o \"" + OutputFilename + "\"";

			// Both streams are redirected and read asynchronously, which keeps the child from
			// stalling on a full pipe. WaitForExit with no timeout also waits for these readers to
			// finish, and it blocks the calling thread until then.
			process.StartInfo.RedirectStandardOutput = true;
			process.OutputDataReceived += new DataReceivedEventHandler(OutputDataHandler);
			process.StartInfo.RedirectStandardError = true;
			process.ErrorDataReceived += new DataReceivedEventHandler(ErrorDataHandler);

			process.Start();
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			process.WaitForExit();
			int exitCode = process.ExitCode;
			process.Dispose();
			return exitCode;
		}

		/// <summary>
		/// Subscribed only so the output stream is drained; each line is dropped.
		/// </summary>
		private static void OutputDataHandler(object sendingProcess, DataReceivedEventArgs outLine)
		{
			// Do nothing...it's not needed.
		}

		/// <summary>
		/// Shows each non-empty line from the program's error stream in its own message box; blank
		/// lines and the null sent at stream end are skipped.
		/// </summary>
		private static void ErrorDataHandler(object sendingProcess, DataReceivedEventArgs errLine)
		{
			if (!String.IsNullOrEmpty(errLine.Data))
			{
				MessageBox.Show(errLine.Data);
			}
		}

		/// <summary>
		/// Wraps the s4pi open call. Any exception shows a message naming the path and returns
		/// null, which callers treat as failure.
		/// </summary>
		internal Package OpenPackage(string packagePath, bool readwrite)
		{
			try
			{
				return (Package)Package.OpenPackage(0, packagePath, readwrite);
			}
			catch
			{
				MessageBox.Show("Unable to read valid package data from " + packagePath);
				return null;
			}
		}

		/// <summary>
		/// Writes every item of SoundEvent_comboBox to a text file the user picks, one per line, in
		/// the list's current sorted order. Only that list is written, whatever category the
		/// package holds, so a package of another category gives an empty file.
		/// </summary>
		private void btnExport_Click(object sender, EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "Text files (*.txt)|*.txt";
			sfd.Title = "Export Sound Event List";
			sfd.DefaultExt = "txt";
			sfd.FilterIndex = 1;
			sfd.CheckFileExists = false;
			sfd.CheckPathExists = true;
			sfd.OverwritePrompt = true;
			sfd.AddExtension = true;
			sfd.FileName = "sound_events.txt";

			if (sfd.ShowDialog() == DialogResult.OK)
			{
				// The writer replaces an existing file; OverwritePrompt asks the user first.
				using (StreamWriter sw = new StreamWriter(sfd.FileName))
				{
					foreach (object line in SoundEvent_comboBox.Items)
					{
						sw.WriteLine(line.ToString());
					}
				}
			}
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
