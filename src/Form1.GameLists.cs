/*
 * Reads sound-related game resources from a set of packages and fills the form's combo boxes, from
 * which a user picks a sound to load. LoadCombinedTuning parses a binary tuning resource into
 * linked tables. It walks that resource's element tree for music clips and scans its string table
 * for bumpers, stings, stations, tutorial voice, sound events and effects. It also fills
 * stationNameMap, which LoadModalMusicMappings reads afterwards, so it has to run first. The other
 * loaders read resources of one type each, keep the first resource per instance key across
 * packages, and fill one box. The SelectedValueChanged handlers clear sibling boxes in their group
 * and pass the chosen name with its AudioType to LoadPROPX.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WMPLib;
using s4pi.Interfaces;
using s4pi.Package;
using Xmods.DataLib;

namespace TS4SoundTool {
	public partial class Form1 : System.Windows.Forms.Form {
		/// <summary>
		/// The name sets gather entries across all packages, but data and the tableInfo fields are
		/// overwritten for each package. After the call they describe the last package that had a
		/// tuning resource, and the helpers below read them.
		/// </summary>
		private void LoadCombinedTuning(Package[] packs) {


			// These six sets are recreated once, before the loop. SoundEvents is not recreated
			// here, so its names gather across calls.
			MusicData = new HashSet<string>();
			MusicClips = new HashSet<string>();
			AudioBumpers = new HashSet<string>();
			AudioStings = new HashSet<string>();
			AudioSFX = new HashSet<string>();
			TutorialVoiceover = new HashSet<string>();

			// Maps the FNV64 hash of each station name to the name. LoadModalMusicMappings uses it
			// to tell which instances have a station as parent.
			stationNameMap = new Dictionary<ulong, string>();

			Predicate<IResourceIndexEntry> isXml = r => r.ResourceType == 0x63054F38;
			Cursor.Current = Cursors.WaitCursor;
			foreach (Package package in packs) {
				if (package is null) continue;
				// Find yields a single entry, so only the first matching resource in each package
				// is read.
				IResourceIndexEntry r = package.Find(isXml);
				if (r is not null) {
					Stream s = package.GetResource(r);
					s.Position = 0;
					BinaryReader br = new BinaryReader(s);
					data = new DATA(br);

					tableInfo0 = data.mTable[0];
					tableInfo1 = data.mTable[1];
					tableInfo2 = data.mTable[2];
					tableInfo3 = data.mTable[3];
					tableInfo4 = data.mTable[4];
					tableInfo5 = data.mTable[5];

					// Turns byte offsets stored in the tables into row indices, because the walks
					// below read mValue as a row number. For example, offset 148 with mnRowOffset
					// 100 and mnRowSize 12 gives (148 - 100) / 12 = row 4. Null references keep
					// RELOFFSET_NULL so list walks can stop on them.
					for (int i = 0; i < tableInfo3.mnRowCount; i++) {
						DATA.ObjectRef objRef = (DATA.ObjectRef)tableInfo3.mnValues[i, 0];
						if (objRef.mDataOffset != RELOFFSET_NULL) objRef.mValue = (objRef.mDataOffset - tableInfo1.mnRowOffset) / (int)tableInfo1.mnRowSize;
						else objRef.mValue = RELOFFSET_NULL;
					}
					for (int m = 0; m < tableInfo0.mnRowCount; m++) {
						DATA.ObjectRef objRef = (DATA.ObjectRef)tableInfo0.mnValues[m, 1];
						objRef.mValue = (objRef.mDataOffset - tableInfo1.mnRowOffset) / (int)tableInfo1.mnRowSize;
						objRef = (DATA.ObjectRef)tableInfo0.mnValues[m, 2];
						objRef.mValue = (objRef.mDataOffset - tableInfo1.mnRowOffset) / (int)tableInfo1.mnRowSize;
					}
					// An element row in table 1 links through column 0 to the first row of its
					// child list in table 3. Through column 2 it links to the first row of its
					// attribute list in table 4.
					for (int n = 0; n < tableInfo1.mnRowCount; n++) {
						DATA.ObjectRef objRef = (DATA.ObjectRef)tableInfo1.mnValues[n, 0];
						if (objRef.mDataOffset != RELOFFSET_NULL) objRef.mValue = (objRef.mDataOffset - tableInfo3.mnRowOffset) / (int)tableInfo3.mnRowSize;
						else objRef.mValue = RELOFFSET_NULL;
						objRef = (DATA.ObjectRef)tableInfo1.mnValues[n, 2];
						if (objRef.mDataOffset != RELOFFSET_NULL) objRef.mValue = (objRef.mDataOffset - tableInfo4.mnRowOffset) / (int)tableInfo4.mnRowSize;
						else objRef.mValue = RELOFFSET_NULL;
					}

					// Reset for each package, so a tag name missing from this package's string
					// table leaves its key at 0 instead of a previous package's index.
					classKey = 0;
					resourceKey = 0;
					resourceTypeKey = 0;
					VKey = 0;
					TKey = 0;
					pKey = 0;

					// Finds the string-table index of each tag name once. Tags in table 1 column 1
					// are then compared as indices, not strings.
					for (uint k = 0; k < tableInfo5.mnRowCount; k++) {
						if ((string)data.mTable[5].mnValues[k, 0] == "R") resourceTypeKey = k;
						else if ((string)data.mTable[5].mnValues[k, 0] == "I") resourceKey = k;
						else if ((string)data.mTable[5].mnValues[k, 0] == "c") classKey = k;
						else if ((string)data.mTable[5].mnValues[k, 0] == "V") VKey = k;
						else if ((string)data.mTable[5].mnValues[k, 0] == "T") TKey = k;
						else if ((string)data.mTable[5].mnValues[k, 0] == "p") pKey = k;
					}

					// Root element: table 0 row 0 names a table 1 row, and that row's column 0
					// gives the table 3 row where the root's children begin.
					DATA.ObjectRef nodes = (DATA.ObjectRef)tableInfo0.mnValues[0, 2];
					DATA.ObjectRef row = (DATA.ObjectRef)tableInfo1.mnValues[nodes.mValue, 0];

					int j = row.mValue;
					DATA.ObjectRef objects = (DATA.ObjectRef)tableInfo3.mnValues[j, 0];

					// Children sit in consecutive table 3 rows, and the list ends at the first row
					// whose mValue is RELOFFSET_NULL.
					while (objects.mValue != RELOFFSET_NULL) {
						uint tag = (uint)tableInfo1.mnValues[objects.mValue, 1];
						DATA.ObjectRef val = (DATA.ObjectRef)tableInfo1.mnValues[objects.mValue, 2];

						// Only "R"-tagged children whose "n" attribute is "recipe" are searched
						// for music clips. A missing "n" leaves v1 null, which matches nothing.
						if (tag == resourceTypeKey && val.mDataOffset != RELOFFSET_NULL) {
							Dictionary<string, string> v = GetXmlAttributes(val.mValue);
							string v1 = string.Empty;
							v.TryGetValue("n", out v1);
							if (v1 == "recipe") {
								DATA.ObjectRef vKeyValue = (DATA.ObjectRef)tableInfo1.mnValues[objects.mValue, 0];
								// Runs before the string-table scan below, which needs MusicClips
								// filled to keep clips out of AudioSFX.
								LoadMusicClips(vKeyValue);
							}
						}
						objects = (DATA.ObjectRef)tableInfo3.mnValues[++j, 0];
					}

					// Every string in table 5 is tested against path fragments,
					// case-insensitively. The first branch that matches wins, and the name is
					// stored without its directory or extension.
					for (uint k = 0; k < tableInfo5.mnRowCount; k++) {
						string val = (string)data.mTable[5].mnValues[k, 0];
						if (val.IndexOf(@"\Audio\Bumper\", StringComparison.CurrentCultureIgnoreCase) >= 0 || val.IndexOf(@"\Audio\Music\bumpers", StringComparison.CurrentCultureIgnoreCase) >= 0) AudioBumpers.Add(Path.GetFileNameWithoutExtension(val));
						else if (val.IndexOf(@"\Audio\Stings\", StringComparison.CurrentCultureIgnoreCase) >= 0 || val.IndexOf(@"\Audio\Music\stings", StringComparison.CurrentCultureIgnoreCase) >= 0) AudioStings.Add(Path.GetFileNameWithoutExtension(val));
						else if (val.IndexOf(@"\Audio\Music\stereo\", StringComparison.CurrentCultureIgnoreCase) >= 0) {
							string v = Path.GetFileNameWithoutExtension(val);
							// Station names are stored under their FNV64 hash so a PROPX parentKey
							// can be mapped back to a name later.
							ulong vHash = FNVhash.FNV64(v);
							// When a hash is already present, the name stored first is kept.
							if (!stationNameMap.ContainsKey(vHash)) stationNameMap.Add(vHash, v);
							MusicData.Add(v);
						} else if (val.IndexOf(@"\Audio\FTUE\", StringComparison.CurrentCultureIgnoreCase) >= 0) TutorialVoiceover.Add(Path.GetFileNameWithoutExtension(val));
						else if (val.EndsWith(".propx")) {
							if (Path.GetFileNameWithoutExtension(val).StartsWith("vo_")) {
								if (!(SoundEvents.Contains(Path.GetFileNameWithoutExtension(val)))) SoundEvents.Add(Path.GetFileNameWithoutExtension(val));
							} else {
								// A .propx name already found as a music clip is left out of the
								// effects list.
								if (!(MusicClips.Contains(Path.GetFileNameWithoutExtension(val)))) AudioSFX.Add(Path.GetFileNameWithoutExtension(val));
							}
						}
					}

					// The boxes are refilled inside the package loop, so each package with a
					// tuning resource refreshes them with the sets gathered so far.
					SoundEvent_comboBox.Items.Clear();
					SoundEvent_comboBox.Items.AddRange(SoundEvents.ToArray<string>());
					SoundEvent_comboBox.Sorted = true;
					SoundEvent_comboBox.Enabled = true;

					AudioBumper_comboBox.Items.Clear();
					AudioBumper_comboBox.Items.AddRange(AudioBumpers.ToArray<string>());
					AudioBumper_comboBox.Sorted = true;
					AudioBumper_comboBox.Enabled = true;

					AudioSting_comboBox.Items.Clear();
					AudioSting_comboBox.Items.AddRange(AudioStings.ToArray<string>());
					AudioSting_comboBox.Sorted = true;
					AudioSting_comboBox.Enabled = true;

					AudioSFX_comboBox.Items.Clear();
					AudioSFX_comboBox.Items.AddRange(AudioSFX.ToArray<string>());
					AudioSFX_comboBox.Sorted = true;
					AudioSFX_comboBox.Enabled = true;

					MusicData_comboBox.Items.Clear();
					MusicData_comboBox.Items.AddRange(MusicData.ToArray<string>());
					MusicData_comboBox.Sorted = true;
					MusicData_comboBox.Enabled = true;
				}
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Bumper, sting, effect, ambience and UI boxes form one group. Picking in one clears the
		/// other four, so a single sound from the group stays selected.
		/// </summary>
		private void AudioBumper_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)AudioBumper_comboBox.SelectedItem;
			// A cleared box yields null and loads nothing, so clearing from a sibling handler does
			// not start a second load.
			if (name is not null) {
				AudioSting_comboBox.SelectedItem = null;
				AudioSFX_comboBox.SelectedItem = null;
				Ambience_ComboBox.SelectedItem = null;
				UISounds_ComboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.AudioBumper);
			}
		}

		private void AudioSting_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)AudioSting_comboBox.SelectedItem;
			if (name is not null) {
				AudioBumper_comboBox.SelectedItem = null;
				AudioSFX_comboBox.SelectedItem = null;
				Ambience_ComboBox.SelectedItem = null;
				UISounds_ComboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.AudioSting);
			}
		}

		private void AudioSFX_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)AudioSFX_comboBox.SelectedItem;
			if (name is not null) {
				AudioBumper_comboBox.SelectedItem = null;
				AudioSting_comboBox.SelectedItem = null;
				Ambience_ComboBox.SelectedItem = null;
				UISounds_ComboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.AudioSFX);
			}
		}

		/// <summary>
		/// nodes.mValue is the table 3 row where a recipe's children begin. For each "I" child
		/// whose "c" attribute is "MusicTrack", it searches that child's own children for the first
		/// "V" child named "music_clip". It then reads the "p" attribute of that child's first "T"
		/// child.
		/// </summary>
		private void LoadMusicClips(DATA.ObjectRef nodes) {
			int h = nodes.mValue;
			DATA.ObjectRef objects = (DATA.ObjectRef)tableInfo3.mnValues[h, 0];
			while (objects.mValue != RELOFFSET_NULL) {
				DATA.ObjectRef val = (DATA.ObjectRef)tableInfo1.mnValues[objects.mValue, 2];

				if ((uint)tableInfo1.mnValues[objects.mValue, 1] == resourceKey && val.mDataOffset != RELOFFSET_NULL) {
					Dictionary<string, string> v = GetXmlAttributes(val.mValue);
					string v1 = string.Empty;
					v.TryGetValue("c", out v1);
					if (v1 == "MusicTrack") {
						DATA.ObjectRef vKeyValue = (DATA.ObjectRef)tableInfo1.mnValues[objects.mValue, 0];
						int j = vKeyValue.mValue;
						DATA.ObjectRef objects1 = (DATA.ObjectRef)tableInfo3.mnValues[j, 0];
						while (objects1.mValue != RELOFFSET_NULL) {
							DATA.ObjectRef val2 = (DATA.ObjectRef)tableInfo1.mnValues[objects1.mValue, 2];
							if ((uint)tableInfo1.mnValues[objects1.mValue, 1] == VKey && val2.mDataOffset != RELOFFSET_NULL) {
								v = GetXmlAttributes(val2.mValue);
								v1 = string.Empty;
								v.TryGetValue("n", out v1);
								if (v1 == "music_clip") {
									DATA.ObjectRef objKeyValue = (DATA.ObjectRef)tableInfo1.mnValues[objects1.mValue, 0];
									// The music_clip element's first child is the only one checked
									// for the "T" tag.
									DATA.ObjectRef objKeyValue1 = (DATA.ObjectRef)tableInfo3.mnValues[objKeyValue.mValue, 0];
									if (objKeyValue1.mValue != RELOFFSET_NULL && (uint)tableInfo1.mnValues[objKeyValue1.mValue, 1] == TKey) {
										DATA.ObjectRef val3 = (DATA.ObjectRef)tableInfo1.mnValues[objKeyValue1.mValue, 2];
										// With no attribute list an empty dictionary is used, so
										// TryGetValue fails and nothing is added.
										v = val3.mDataOffset != RELOFFSET_NULL ? GetXmlAttributes(val3.mValue) : new Dictionary<string, string>();
										v1 = string.Empty;
										if (v.TryGetValue("p", out v1)) {
											if (!MusicClips.Contains(v1)) MusicClips.Add(Path.GetFileNameWithoutExtension(v1));
										}
									}
									// Stops after the first music_clip of a track, whether or not
									// it produced a clip name.
									break;
								}
							}
							objects1 = (DATA.ObjectRef)tableInfo3.mnValues[++j, 0];
						}
					}
				}
				objects = (DATA.ObjectRef)tableInfo3.mnValues[++h, 0];
			}

			// Refilled on every call. LoadCombinedTuning calls this once for each recipe, so the
			// box ends up with all clips gathered so far.
			MusicClip_comboBox.Items.Clear();
			MusicClip_comboBox.Items.AddRange(MusicClips.ToArray<string>());
			MusicClip_comboBox.Sorted = true;
			MusicClip_comboBox.Enabled = true;
		}

		/// <summary>
		/// Builds a name-to-value map from the attribute list that starts at table 4 row idx. It
		/// follows consecutive rows until a null offset. Each row points to a table 2 pair of
		/// string indices into table 5.
		/// </summary>
		private Dictionary<string, string> GetXmlAttributes(int idx) {
			Dictionary<string, string> dict = new Dictionary<string, string>();
			DATA.ObjectRef objRef = (DATA.ObjectRef)tableInfo4.mnValues[idx, 0];
			while (objRef.mDataOffset != RELOFFSET_NULL) {
				// Same offset-to-row arithmetic as in LoadCombinedTuning, here into table 2.
				int j = (objRef.mDataOffset - tableInfo2.mnRowOffset) / (int)tableInfo2.mnRowSize;
				uint value = (uint)tableInfo2.mnValues[j, 0];
				uint value1 = (uint)tableInfo2.mnValues[j, 1];
				// Column 1 gives the attribute name and column 0 its value. Any exception is
				// swallowed, so a repeated name keeps its first value.
				try { dict.Add((string)tableInfo5.mnValues[(int)value1, 0], (string)tableInfo5.mnValues[(int)value, 0]); } catch { }
				objRef = (DATA.ObjectRef)tableInfo4.mnValues[++idx, 0];
			}
			return dict;
		}

		/// <summary>
		/// The three music boxes form their own group, separate from the effects group.
		/// </summary>
		private void MusicClip_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)MusicClip_comboBox.SelectedItem;
			if (name is not null) {
				MusicData_comboBox.SelectedItem = null;
				ModalMusic_comboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.MusicInstrument);
			}
		}

		/// <summary>
		/// Fills audNameMap with FNV64 hash to track name for every Entry element that has a Track
		/// attribute. The first resource per instance key and the first name per hash win.
		/// </summary>
		private void LoadMusicData(Package[] packs) {
			HashSet<ulong> musicKeys = new HashSet<ulong>();
			audNameMap = new Dictionary<ulong, string>();

			Predicate<IResourceIndexEntry> isMusicData = r => r.ResourceType == 0xC19EF130;
			foreach (Package package in packs) {
				if (package is null) continue;
				List<IResourceIndexEntry> vrList = package.FindAll(isMusicData);
				foreach (IResourceIndexEntry vr in vrList) {
					if (!musicKeys.Contains(vr.Instance)) {
						musicKeys.Add(vr.Instance);
						Stream s = package.GetResource(vr);
						s.Position = 0;
						XmlDocument doc = new XmlDocument();
						// With no resolver, loading the document fetches no external resources.
						doc.XmlResolver = null;
						doc.Load(s);
						foreach (XmlNode o in doc.SelectNodes("//Entry")) {
							if (o != null && o.Attributes["Track"] != null) {
								string track = o.Attributes["Track"].InnerText;
								ulong trackHash = FNVhash.FNV64(track);
								if (!audNameMap.ContainsKey(trackHash)) audNameMap.Add(trackHash, track);
							}
						}
					}
				}
			}
		}

		private void MusicData_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)MusicData_comboBox.SelectedItem;
			if (name is not null) {
				ModalMusic_comboBox.SelectedItem = null;
				MusicClip_comboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.MusicStation);
			}
		}

		/// <summary>
		/// Maps hashes of modal sound names to names from XML track resources. It then reads each
		/// music instance's PROPX in allCPacks. Instances whose parent is a known modal sound
		/// become ModalMusic entries, and instances whose parent is a station lead to derived
		/// station names in MusicData.
		/// </summary>
		private void LoadModalMusicMappings(Package[] packs) {
			HashSet<ulong> modalKeys = new HashSet<ulong>();
			modalNameMap = new Dictionary<ulong, string>();

			Predicate<IResourceIndexEntry> isTrackData = r => r.ResourceType == 0x1A7A952D;
			Cursor.Current = Cursors.WaitCursor;

			foreach (Package package in packs) {
				if (package is null) continue;
				List<IResourceIndexEntry> trkResources = package.FindAll(isTrackData);
				foreach (IResourceIndexEntry resource in trkResources) {
					if (!modalKeys.Contains(resource.Instance)) {
						modalKeys.Add(resource.Instance);
						Stream s = package.GetResource(resource);
						s.Position = 0;
						XmlDocument doc = new XmlDocument();
						doc.XmlResolver = null;
						doc.Load(s);
						// XPath is case-sensitive, and these resources are read with lowercase
						// "entry" and the "Sound" attribute.
						foreach (XmlNode o in doc.SelectNodes("//entry")) {
							if (o != null && o.Attributes["Sound"] != null) {
								string track = o.Attributes["Sound"].InnerText;
								ulong trackHash = FNVhash.FNV64(track);
								if (!modalNameMap.ContainsKey(trackHash)) modalNameMap.Add(trackHash, track);
							}
						}
					}
				}
			}

			Dictionary<ulong, int> keyMap = new Dictionary<ulong, int>();
			Dictionary<ulong, ulong> parentMap = new Dictionary<ulong, ulong>();
			// MusicData is replaced, so after this call the set holds only the derived names
			// below, not the stations found by LoadCombinedTuning.
			ModalMusic = new HashSet<string>();
			MusicData = new HashSet<string>();

			Predicate<IResourceIndexEntry> isMusicInstance = r => r.ResourceType == 0xFCEF4C7E;
			int i = 0;
			// i indexes allPackKeys in step with allCPacks, and it also advances for null slots,
			// which keeps the two arrays aligned.
			foreach (Package package in allCPacks) {
				if (package is not null) {
					List<IResourceIndexEntry> vmList = package.FindAll(isMusicInstance);
					foreach (IResourceIndexEntry vm in vmList) {
						// The first package holding an instance keeps it, and keyMap records that
						// package's index.
						if (!keyMap.ContainsKey(vm.Instance)) {
							keyMap.Add(vm.Instance, i);
							Stream s = package.GetResource(vm);
							// Empty resources are still recorded in keyMap but are not parsed.
							if (s.Length > 0) {
								s.Position = 0;
								BinaryReader br = new BinaryReader(s);
								propx = new PROPX(br);
								string sound = string.Empty;
								if (modalNameMap.TryGetValue(propx.parentKey, out sound)) {
									// Entry format: sound "s" in pack "K" with instance 0x1A gives
									// "s_K_000000000000001A".
									ModalMusic.Add(sound + "_" + allPackKeys[i] + "_" + vm.Instance.ToString("X16"));
									// A BG instance is also stored under its own key, so instances
									// read later whose parent is this one still resolve to the
									// sound. A key that already names a track keeps that name.
									if (allPackKeys[i] == "BG" && !modalNameMap.ContainsKey(vm.Instance)) modalNameMap.Add(vm.Instance, sound);
								}
								// keyMap lets each instance reach this line only once, so Add
								// never meets a duplicate key. Instances that are stations
								// themselves are skipped.
								if (stationNameMap.TryGetValue(propx.parentKey, out sound) && !stationNameMap.ContainsKey(vm.Instance)) parentMap.Add(vm.Instance, propx.parentKey);
							}
						}
					}
				}
				i++;
			}

			foreach (KeyValuePair<ulong, ulong> kvp in parentMap) {
				string n = string.Empty;
				int packIndex = 0;
				if (stationNameMap.TryGetValue(kvp.Value, out n)) {
					// Every key in parentMap came through keyMap, so this lookup finds its pack
					// index.
					keyMap.TryGetValue(kvp.Key, out packIndex);
					if (allPackKeys[packIndex] != "BG") {
						int l = n.LastIndexOf("_");
						if (l > 0) {
							// Inserts the pack key before the last underscore part. With station
							// "a_b_c" and pack "K" this gives "a_b_K_c". With l at 0 or -1, no
							// name is built.
							string modalObjectKey = n.Substring(0, l) + "_" + allPackKeys[packIndex] + n.Substring(l);
							ulong m = FNVhash.FNV64(modalObjectKey);
							// The derived name is kept only if its hash is a known music instance.
							// Otherwise the same test is repeated with a leading underscore, for
							// example "_a_b_K_c".
							if (keyMap.ContainsKey(m)) MusicData.Add(modalObjectKey);
							else {
								n = "_" + modalObjectKey;
								m = FNVhash.FNV64(n);
								if (keyMap.ContainsKey(m)) MusicData.Add(n);
							}
						}
					}
				}
			}

			ModalMusic_comboBox.Items.Clear();
			ModalMusic_comboBox.Items.AddRange(ModalMusic.ToArray<string>());
			ModalMusic_comboBox.Sorted = true;
			ModalMusic_comboBox.Enabled = true;
			// Appended without clearing, so the station names placed by LoadCombinedTuning stay in
			// the box. Nothing is added when no name was derived.
			if (MusicData.Count > 0) {
				MusicData_comboBox.Items.AddRange(MusicData.ToArray<string>());
				MusicData_comboBox.Sorted = true;
				MusicData_comboBox.Enabled = true;
			}
			Cursor.Current = Cursors.Default;
		}

		private void ModalMusic_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)ModalMusic_comboBox.SelectedItem;
			if (name is not null) {
				MusicData_comboBox.SelectedItem = null;
				MusicClip_comboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.MusicModal);
			}
		}

		/// <summary>
		/// Collects the name attribute of every event element in ambience XML resources. The set
		/// merges names repeated across resources.
		/// </summary>
		private void LoadAmbience(Package[] packs) {
			HashSet<ulong> ambienceKeys = new HashSet<ulong>();
			Ambience = new HashSet<string>();

			Predicate<IResourceIndexEntry> isAmbience = r => r.ResourceType == 0xD2E90E6D;
			Cursor.Current = Cursors.WaitCursor;
			foreach (Package package in packs) {
				if (package is null) continue;
				List<IResourceIndexEntry> vrList = package.FindAll(isAmbience);
				foreach (IResourceIndexEntry vr in vrList) {
					if (!ambienceKeys.Contains(vr.Instance)) {
						ambienceKeys.Add(vr.Instance);
						Stream s = package.GetResource(vr);
						s.Position = 0;
						XmlDocument doc = new XmlDocument();
						doc.XmlResolver = null;
						doc.Load(s);
						foreach (XmlNode o in doc.SelectNodes("//event")) {
							if (o != null && o.Attributes["name"] != null) {
								string track = o.Attributes["name"].InnerText;
								Ambience.Add(track);
							}
						}
					}
				}
			}

			Ambience_ComboBox.Items.Clear();
			Ambience_ComboBox.Items.AddRange(Ambience.ToArray<string>());
			Ambience_ComboBox.Sorted = true;
			Ambience_ComboBox.Enabled = true;
			Cursor.Current = Cursors.Default;
		}

		private void Ambience_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)Ambience_ComboBox.SelectedItem;
			if (name is not null) {
				AudioBumper_comboBox.SelectedItem = null;
				AudioSting_comboBox.SelectedItem = null;
				AudioSFX_comboBox.SelectedItem = null;
				UISounds_ComboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.Ambience);
			}
		}

		/// <summary>
		/// Only one player object is held. The previous one is closed before a new one opens the
		/// url.
		/// </summary>
		private void WMPPlayFile(string url) {
			if (WMPlayer != null) WMPlayer.close();
			WMPlayer = new WindowsMediaPlayer();
			WMPlayer.openPlayer(url);
		}

		/// <summary>
		/// Switching tabs clears the loaded resources and the PROPX view, so no selection from
		/// another tab remains.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
			ResetResources();
			ClearPROPX();
		}

		/// <summary>
		/// Parses each UI sound resource as AUEV and collects names from its nItems list, one
		/// resource per instance key.
		/// </summary>
		private void LoadUISounds(Package[] packs) {
			HashSet<ulong> UISoundsKeys = new HashSet<ulong>();
			UISounds = new HashSet<string>();
			AUEV ae;

			Predicate<IResourceIndexEntry> isUISounds = r => r.ResourceType == 0xBDD82221;
			Cursor.Current = Cursors.WaitCursor;

			foreach (Package package in packs) {
				if (package is null) continue;
				List<IResourceIndexEntry> vrList = package.FindAll(isUISounds);
				foreach (IResourceIndexEntry vr in vrList) {
					if (!UISoundsKeys.Contains(vr.Instance)) {
						UISoundsKeys.Add(vr.Instance);
						Stream s = package.GetResource(vr);
						// Zero-length resources are skipped before parsing.
						if (s.Length > 0) {
							s.Position = 0;
							BinaryReader br = new BinaryReader(s);
							ae = new AUEV(br);

							for (int m = 1; m < (ae.mGroupCount * 2) + 1; m = m + 3) {
								if (!UISounds.Contains(ae.nItems[m])) UISounds.Add(ae.nItems[m]);
							}
						}
					}
				}
			}

			UISounds_ComboBox.Items.Clear();
			UISounds_ComboBox.Items.AddRange(UISounds.ToArray<string>());
			UISounds_ComboBox.Sorted = true;
			UISounds_ComboBox.Enabled = true;
			Cursor.Current = Cursors.Default;
		}

		private void UISounds_comboBox_SelectedValueChanged(object sender, EventArgs e) {
			string name = (string)UISounds_ComboBox.SelectedItem;
			if (name is not null) {
				AudioBumper_comboBox.SelectedItem = null;
				AudioSting_comboBox.SelectedItem = null;
				AudioSFX_comboBox.SelectedItem = null;
				Ambience_ComboBox.SelectedItem = null;
				LoadPROPX(name, AudioType.UISound);
			}
		}

		/// <summary>
		/// components is disposed only on an explicit dispose; the base class then releases the
		/// form itself.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
