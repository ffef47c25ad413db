/*
 * Finds the game's installation directory, opens every client and simulation package file beneath
 * it and sorts them into per-folder fields of the form, filling the pack filter combo box on the
 * way. The directory comes from a registry value or, when that is absent, from the first line of
 * Install_Dir.txt beside the executing assembly; every failure shows a message box and then throws
 * IOException. Each client file is kept in allCPacks, with a folder key at the same index in
 * allPackKeys. Simulation files, build 0 only, are matched per folder with delta preferred over
 * full, then gathered in a fixed folder order into allSPacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using s4pi.Package;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Runs its steps in a fixed order: resolve the directory, search and open client files,
        /// search and open simulation files, then build allSPacks. An exception from any step
        /// leaves the effects of the earlier steps in place, because nothing is undone on the way
        /// out. The simulation branches rely on slot 0 of each simulation array being null on
        /// entry, since a full build file may only fill a slot that is still null. The combo box
        /// entries are appended, not replaced.
        /// </summary>
        private void SetupGamePacks()
        {

            // Caption for every message box below. Each failure path first shows its own message
            // under this caption and then throws a new IOException with no message or inner
            // exception. A caller that catches it learns only that setup failed; the explanation
            // has already reached the user through the message box.
            string Title_Label = "TS4 Sound Tool launch error";

            // Reads the value named Install Dir from a fixed key under
            // HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node. Registry.GetValue returns null when the key
            // is missing and returns the supplied default, here also null, when the value name is
            // missing. Both cases therefore lead to the file fallback below, and one null test
            // covers them.
            string Installation_Directory_Path = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Maxis\The Sims 4", "Install Dir", null);

            // A non-null registry value goes straight to the existence check in the else branch.
            // Install_Dir.txt is consulted only when the registry gives nothing, so the file
            // cannot override a registry path. A registry path that does not exist is an error
            // even when the file is present.
            if (Installation_Directory_Path == null)
            {

                // Uses the directory of the running assembly, not the process's current directory.
                // The text file must therefore sit beside the tool's own assembly, wherever the
                // tool was launched from.
                string selfLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Built by plain concatenation with a backslash. For an assembly in C:\Tools this
                // gives C:\Tools\Install_Dir.txt, and that full path is what the read-failure and
                // empty-content messages show the user.
                string installDirFileName = selfLocation + "\\Install_Dir.txt";

                FileInfo installDirFile = new FileInfo(installDirFileName);

                // Existence is checked before opening, so a missing file gets its own instruction
                // message asking the user to create it. Without this check it would fall into the
                // generic read-failure message.
                if (installDirFile.Exists)
                {

                    // Only the opening and reading are guarded. The content checks sit outside the
                    // try, so the IOExceptions they throw pass through instead of being caught
                    // here and reported as a read failure.
                    try
                    {

                        using (StreamReader sr = new StreamReader(installDirFileName))
                        {
                            // Only the first line is used; the rest of the file is ignored.
                            // ReadLine returns null for an empty file and otherwise returns the
                            // line without its terminator. Leading and trailing spaces are not
                            // trimmed, so they stay part of the path handed to DirectoryInfo
                            // below.
                            Installation_Directory_Path = sr.ReadLine();
                        }

                    }
                    catch
                    {

                        // Reached for any exception while the file is opened or read, for example
                        // a locked file or denied access. The caught exception is dropped, and a
                        // fresh IOException is thrown after the message.
                        MessageBox.Show(String.Format("Unable to read content of {0}.", installDirFileName), Title_Label);
                        throw new IOException();

                    }

                    // One test covers three inputs: an empty file, where ReadLine gave null; an
                    // empty first line, which gives ""; and a first line holding only spaces or
                    // tabs. A valid path on a later line does not help, because only the first
                    // line was read.
                    if (String.IsNullOrWhiteSpace(Installation_Directory_Path))
                    {

                        MessageBox.Show(String.Format("{0} does not contain a path to your Sims 4 installation directory.", installDirFileName), Title_Label);
                        throw new IOException();

                    }

                    // A path from the file gets the same existence rule as a registry path.
                    // DirectoryInfo.Exists is false when nothing is there, when the path names a
                    // file rather than a directory, and when the check itself fails. All of these
                    // end in the same message.
                    DirectoryInfo installDir = new DirectoryInfo(Installation_Directory_Path);

                    if (!installDir.Exists)
                    {

                        MessageBox.Show(String.Format("The Sims 4 installation directory path {0} in Install_Dir.txt does not exists.", Installation_Directory_Path), Title_Label);
                        throw new IOException();

                    }

                }
                else
                {

                    // Reached when neither source gives a path: the registry returned null and
                    // Install_Dir.txt does not exist. The message shows the assembly directory, so
                    // the user knows where to create the file. The branch above reads that file
                    // the next time this method runs.
                    MessageBox.Show(String.Format("Unable to locate Sims 4 installation directory in the Windows Registry, please create a file named Install_Dir.txt in {0} containing one line with the path to your Sims 4 installation directory.", selfLocation), Title_Label);
                    throw new IOException();

                }

            }
            else
            {

                // A registry path gets only an existence check; no file is read. When either
                // branch completes, Installation_Directory_Path names a directory that existed at
                // the time of the check. Both searches below use it as their root.
                DirectoryInfo installDir = new DirectoryInfo(Installation_Directory_Path);

                if (!installDir.Exists)
                {

                    MessageBox.Show(String.Format("The Sims 4 installation directory path {0} found in the Windows Registry does not exists.", Installation_Directory_Path), Title_Label);
                    throw new IOException();

                }

            }

            // Declared outside the try so the result is visible after it. It stays null only if
            // GetFiles throws, and that path always ends in a throw, so the code below never sees
            // null here.
            string[] AllCPackFilesPath = null;

            try
            {

                // The wildcards match names such as ClientFullBuild0.package and
                // ClientDeltaBuild3.package in every folder below the install directory, base game
                // and pack folders alike. AllDirectories walks the whole tree, so a single
                // unreadable subfolder makes GetFiles throw and aborts setup through the catch
                // below.
                AllCPackFilesPath = Directory.GetFiles(Installation_Directory_Path, @"Client*Build*.package", SearchOption.AllDirectories);
                // Mono returns '/'-separated paths; the folder tests below look for backslashes.
                AllCPackFilesPath = AllCPackFilesPath.Select(f => f.Replace('/', '\\')).ToArray();

            }
            catch
            {

                // Catches any exception from the search or from the separator rewrite. The message
                // is the same whatever the cause.
                MessageBox.Show(String.Format("Unable to perform a directory search in {0}.", Installation_Directory_Path), Title_Label);
                throw new IOException();

            }

            // An install directory with no client packages is an error even though the directory
            // exists. Passing this check also means the two arrays allocated below have at least
            // one element.
            if (AllCPackFilesPath.Length == 0)
            {

                MessageBox.Show(String.Format("Unable to locate game packages in {0}.", Installation_Directory_Path), Title_Label);
                throw new IOException();

            }

            // Shown while the client packages are opened. It is restored after the client loop and
            // set again for the simulation loop.
            Cursor.Current = Cursors.WaitCursor;

            // Parallel arrays indexed by search position: allCPacks[i] and allPackKeys[i] both
            // describe AllCPackFilesPath[i]. Every opened file gets a package entry, but it gets a
            // key only when its path matches a folder test. For example, a file under a folder
            // named SP19 matches no branch and keeps a null key beside its non-null package.
            allCPacks = new Package[AllCPackFilesPath.Length];
            allPackKeys = new string[AllCPackFilesPath.Length];

            // Two fixed entries come first, and one more is appended for each pack whose
            // ClientFullBuild0.package is found. Nothing clears the list beforehand, so these two
            // land at indexes 0 and 1 only when the combo box starts empty.
            PackFilter_comboBox.Items.Add("All");
            PackFilter_comboBox.Items.Add("Base Game");

            // Each iteration opens one file and then walks an else-if chain of path tests. The
            // first test that matches decides the slot and the key, so the order of the chain
            // matters whenever a path could satisfy two tests. For example, a path containing both
            // \Data\Client\ and a pack tag is claimed by the base test, because that test comes
            // first.
            for (int i = 0; i < AllCPackFilesPath.Length; i++)
            {

                // The file is opened before any classification, so every search hit is opened and
                // kept in allCPacks even when no branch below claims it.
                Package currentPack = OpenPackage(AllCPackFilesPath[i], false);

                allCPacks[i] = currentPack;

                // Base client files are recognised by the \Data\Client\ segment anywhere in the
                // path. The comparison ignores case, so DATA\CLIENT matches too. The backslashes
                // on both sides restrict the test to whole folder names.
                if (AllCPackFilesPath[i].IndexOf(@"\Data\Client\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Base build numbers map to fixed slots. Build 0 goes to baseCPacks0, with
                    // delta in slot 0 and full in slot 1. Builds 1 to 5 go to baseCPacks12345,
                    // with delta at index 2*(N-1) and full at 2*(N-1)+1. Worked example:
                    // ClientFullBuild3.package gives 2*2+1 = 5, and ClientDeltaBuild5.package
                    // gives 2*4 = 8. A base file with any other build number matches none of these
                    // tests and is held only in allCPacks.
                    if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks0[0] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks0[1] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[0] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[1] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild2.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[2] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild2.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[3] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild3.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[4] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild3.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[5] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild4.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[6] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild4.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[7] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild5.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[8] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild5.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseCPacks12345[9] = currentPack;

                    // Every file under \Data\Client\ gets the BG key, including files that matched
                    // no build test. No combo entry is added here, because the base entry was
                    // added before the loop.
                    allPackKeys[i] = "BG";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Single-array layout used by most packs. ClientFullBuild0.package goes to
                    // slot 1 and adds the pack's filter entry, and every other client file in the
                    // folder goes to slot 0. When a folder holds several such files, for example a
                    // delta file and a ClientFullBuild1, each one overwrites slot 0 in turn, and
                    // the one the search lists last remains.
                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        // A filter entry exists only for packs whose full build 0 file was found.
                        // A folder with only a delta file still contributes packages and keys but
                        // adds no entry. Entries appear in the order GetFiles returns the files,
                        // which need not follow the folder numbering.
                        PackFilter_comboBox.Items.Add("Get to Work");
                        EP01CPacks[1] = currentPack;

                    }

                    else
                        EP01CPacks[0] = currentPack;

                    // The key is the folder tag this branch searched for, without backslashes. It
                    // records the folder, not the display text added to the combo box, and the two
                    // are linked only by being set in the same branch.
                    allPackKeys[i] = "EP01";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP02\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Get Together");
                        EP02CPacks[1] = currentPack;

                    }

                    else
                        EP02CPacks[0] = currentPack;

                    allPackKeys[i] = "EP02";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP03\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Two-array layout used by EP03, EP04, EP06, EP17 and EP19. Build 0 files fill
                    // EP03CPacks0 and build 1 files fill EP03CPacks1, with delta in slot 0 and
                    // full in slot 1 of each. Example: ClientDeltaBuild1.package goes to
                    // EP03CPacks1[0]. Full files are tested before delta files within the branch.
                    // A client file of any other build number in this folder matches no inner test
                    // and is held only in allCPacks.
                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("City Living");
                        EP03CPacks0[1] = currentPack;

                    }
                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP03CPacks1[1] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP03CPacks0[0] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP03CPacks1[0] = currentPack;

                    // One key covers all four of this folder's possible slots, so the key does not
                    // tell which build or slot a given file filled.
                    allPackKeys[i] = "EP03";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP04\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Only ClientFullBuild0 adds the filter entry here. A ClientFullBuild1 file
                    // fills its slot without adding one, so a folder holding only build 1 files
                    // appears in allPackKeys but not in the combo box.
                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Cats & Dogs");
                        EP04CPacks0[1] = currentPack;

                    }

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP04CPacks1[1] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP04CPacks0[0] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP04CPacks1[0] = currentPack;

                    allPackKeys[i] = "EP04";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP05\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Seasons");
                        EP05CPacks[1] = currentPack;

                    }

                    else
                        EP05CPacks[0] = currentPack;

                    allPackKeys[i] = "EP05";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP06\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Get Famous");
                        EP06CPacks0[1] = currentPack;

                    }

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP06CPacks1[1] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP06CPacks0[0] = currentPack;

                    else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP06CPacks1[0] = currentPack;

                    allPackKeys[i] = "EP06";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP07\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Island Living");
                        EP07CPacks[1] = currentPack;

                    }

                    else
                        EP07CPacks[0] = currentPack;

                    allPackKeys[i] = "EP07";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP08\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Discover University");
                        EP08CPacks[1] = currentPack;

                    }

                    else
                        EP08CPacks[0] = currentPack;

                    allPackKeys[i] = "EP08";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP09\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Eco Lifestyle");
                        EP09CPacks[1] = currentPack;

                    }

                    else
                        EP09CPacks[0] = currentPack;

                    allPackKeys[i] = "EP09";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP10\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Snowy Escape");
                        EP10CPacks[1] = currentPack;

                    }

                    else
                        EP10CPacks[0] = currentPack;

                    allPackKeys[i] = "EP10";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP11\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Cottage Living");
                        EP11CPacks[1] = currentPack;

                    }

                    else
                        EP11CPacks[0] = currentPack;

                    allPackKeys[i] = "EP11";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP12\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("High School Years");
                        EP12CPacks[1] = currentPack;

                    }

                    else
                        EP12CPacks[0] = currentPack;

                    allPackKeys[i] = "EP12";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP13\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Growing Together");
                        EP13CPacks[1] = currentPack;

                    }

                    else
                        EP13CPacks[0] = currentPack;

                    allPackKeys[i] = "EP13";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\EP14\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Horse Ranch");
                        EP14CPacks[1] = currentPack;

                    }

                    else
                        EP14CPacks[0] = currentPack;

                    allPackKeys[i] = "EP14";

                }
				else if (AllCPackFilesPath[i].IndexOf(@"\EP15\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("For Rent");
						EP15CPacks[1] = currentPack;

					}

					else
						EP15CPacks[0] = currentPack;

					allPackKeys[i] = "EP15";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\EP16\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Lovestruck");
						EP16CPacks[1] = currentPack;

					}

					else
						EP16CPacks[0] = currentPack;

					allPackKeys[i] = "EP16";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\EP17\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						// Fills four slots across EP17CPacks0 and EP17CPacks1, like the other
						// two-array branches. A file that is neither build 0 nor build 1 falls
						// through every inner test and leaves all four slots as they were, but it
						// still receives the EP17 key below.
						PackFilter_comboBox.Items.Add("Life & Death");
						EP17CPacks0[1] = currentPack;

					}

					else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP17CPacks1[1] = currentPack;

					else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP17CPacks0[0] = currentPack;

					else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP17CPacks1[0] = currentPack;

					allPackKeys[i] = "EP17";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\EP18\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Businesses & Hobbies");
						EP18CPacks[1] = currentPack;

					}

					else
						EP18CPacks[0] = currentPack;

					allPackKeys[i] = "EP18";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\EP19\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Enchanted by Nature");
						EP19CPacks0[1] = currentPack;

					}

					else if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP19CPacks1[1] = currentPack;

					else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP19CPacks0[0] = currentPack;

					else if (AllCPackFilesPath[i].IndexOf(@"ClientDeltaBuild1.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP19CPacks1[0] = currentPack;

					allPackKeys[i] = "EP19";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\FP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // FP01 is tested after the last numbered EP folder. The trailing backslash in
                    // each tag stops a tag from matching a longer folder name that begins with it;
                    // for example, \GP01\ does not match a folder named GP010.
                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Holiday Celebration");
                        FP01CPacks[1] = currentPack;

                    }

                    else
                        FP01CPacks[0] = currentPack;

                    allPackKeys[i] = "FP01";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Outdoor Retreat");
                        GP01CPacks[1] = currentPack;

                    }

                    else
                        GP01CPacks[0] = currentPack;

                    allPackKeys[i] = "GP01";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP02\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Spa Day");
                        GP02CPacks[1] = currentPack;

                    }

                    else
                        GP02CPacks[0] = currentPack;

                    allPackKeys[i] = "GP02";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP03\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Dine Out");
                        GP03CPacks[1] = currentPack;

                    }

                    else
                        GP03CPacks[0] = currentPack;

                    allPackKeys[i] = "GP03";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP04\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Vampires");
                        GP04CPacks[1] = currentPack;

                    }

                    else
                        GP04CPacks[0] = currentPack;

                    allPackKeys[i] = "GP04";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP05\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Parenthood");
                        GP05CPacks[1] = currentPack;

                    }

                    else
                        GP05CPacks[0] = currentPack;

                    allPackKeys[i] = "GP05";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP06\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Jungle Adventure");
                        GP06CPacks[1] = currentPack;

                    }

                    else
                        GP06CPacks[0] = currentPack;

                    allPackKeys[i] = "GP06";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP07\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("StrangerVille");
                        GP07CPacks[1] = currentPack;

                    }

                    else
                        GP07CPacks[0] = currentPack;

                    allPackKeys[i] = "GP07";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP08\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Realm of Magic");
                        GP08CPacks[1] = currentPack;

                    }

                    else
                        GP08CPacks[0] = currentPack;

                    allPackKeys[i] = "GP08";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP09\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Star Wars™: Journey to Batuu");
                        GP09CPacks[1] = currentPack;

                    }

                    else
                        GP09CPacks[0] = currentPack;

                    allPackKeys[i] = "GP09";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP10\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Dream Home Decorator");
                        GP10CPacks[1] = currentPack;

                    }

                    else
                        GP10CPacks[0] = currentPack;

                    allPackKeys[i] = "GP10";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP11\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("My Wedding Stories");
                        GP11CPacks[1] = currentPack;

                    }

                    else
                        GP11CPacks[0] = currentPack;

                    allPackKeys[i] = "GP11";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\GP12\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Werewolves");
                        GP12CPacks[1] = currentPack;

                    }

                    else
                        GP12CPacks[0] = currentPack;

                    allPackKeys[i] = "GP12";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Luxury Party Stuff");
                        SP01CPacks[1] = currentPack;

                    }

                    else
                        SP01CPacks[0] = currentPack;

                    allPackKeys[i] = "SP01";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP02\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Perfect Patio Stuff");
                        SP02CPacks[1] = currentPack;

                    }

                    else
                        SP02CPacks[0] = currentPack;

                    allPackKeys[i] = "SP02";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP03\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Cool Kitchen Stuff");
                        SP03CPacks[1] = currentPack;

                    }

                    else
                        SP03CPacks[0] = currentPack;

                    allPackKeys[i] = "SP03";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP04\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Spooky Stuff");
                        SP04CPacks[1] = currentPack;

                    }

                    else
                        SP04CPacks[0] = currentPack;

                    allPackKeys[i] = "SP04";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP05\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Movie Hangout Stuff");
                        SP05CPacks[1] = currentPack;

                    }

                    else
                        SP05CPacks[0] = currentPack;

                    allPackKeys[i] = "SP05";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP06\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Romantic Garden Stuff");
                        SP06CPacks[1] = currentPack;

                    }

                    else
                        SP06CPacks[0] = currentPack;

                    allPackKeys[i] = "SP06";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP07\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Kids Room Stuff");
                        SP07CPacks[1] = currentPack;

                    }

                    else
                        SP07CPacks[0] = currentPack;

                    allPackKeys[i] = "SP07";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP08\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Backyard Stuff");
                        SP08CPacks[1] = currentPack;

                    }

                    else
                        SP08CPacks[0] = currentPack;

                    allPackKeys[i] = "SP08";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP09\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Vintage Glamour Stuff");
                        SP09CPacks[1] = currentPack;

                    }

                    else
                        SP09CPacks[0] = currentPack;

                    allPackKeys[i] = "SP09";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP10\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Bowling Night Stuff");
                        SP10CPacks[1] = currentPack;

                    }

                    else
                        SP10CPacks[0] = currentPack;

                    allPackKeys[i] = "SP10";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP11\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Fitness Stuff");
                        SP11CPacks[1] = currentPack;

                    }

                    else
                        SP11CPacks[0] = currentPack;

                    allPackKeys[i] = "SP11";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP12\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Toddler Stuff");
                        SP12CPacks[1] = currentPack;

                    }

                    else
                        SP12CPacks[0] = currentPack;

                    allPackKeys[i] = "SP12";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP13\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Laundry Day Stuff");
                        SP13CPacks[1] = currentPack;

                    }

                    else
                        SP13CPacks[0] = currentPack;

                    allPackKeys[i] = "SP13";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP14\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("My First Pet Stuff");
                        SP14CPacks[1] = currentPack;

                    }

                    else
                        SP14CPacks[0] = currentPack;

                    allPackKeys[i] = "SP14";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP15\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Moschino Stuff");
                        SP15CPacks[1] = currentPack;

                    }

                    else
                        SP15CPacks[0] = currentPack;

                    allPackKeys[i] = "SP15";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP16\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Tiny Living Stuff");
                        SP16CPacks[1] = currentPack;

                    }

                    else
                        SP16CPacks[0] = currentPack;

                    allPackKeys[i] = "SP16";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP17\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Nifty Knitting");
                        SP17CPacks[1] = currentPack;

                    }

                    else
                        SP17CPacks[0] = currentPack;

                    allPackKeys[i] = "SP17";

                }
                else if (AllCPackFilesPath[i].IndexOf(@"\SP18\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {

                        PackFilter_comboBox.Items.Add("Paranormal Stuff");
                        SP18CPacks[1] = currentPack;

                    }

                    else
                        SP18CPacks[0] = currentPack;

                    allPackKeys[i] = "SP18";

                }
				else if (AllCPackFilesPath[i].IndexOf(@"\SP22\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					// The numbering jumps after SP18 to SP22, SP40, SP41, SP46, SP49 and SP52.
					// Files under any other SP folder, such as SP19 or SP50, fail every test. They
					// are still opened and kept in allCPacks, but they get a null key and no slot.
					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Bust the Dust Kit");
						SP22CPacks[1] = currentPack;

					}

					else
						SP22CPacks[0] = currentPack;

					allPackKeys[i] = "SP22";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\SP40\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Greenhouse Haven Kit");
						SP40CPacks[1] = currentPack;

					}

					else
						SP40CPacks[0] = currentPack;

					allPackKeys[i] = "SP40";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\SP41\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Basement Treasures Kit");
						SP41CPacks[1] = currentPack;

					}

					else
						SP41CPacks[0] = currentPack;

					allPackKeys[i] = "SP41";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\SP46\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Home Chef Hustle Stuff");
						SP46CPacks[1] = currentPack;

					}

					else
						SP46CPacks[0] = currentPack;

					allPackKeys[i] = "SP46";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\SP49\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Crystal Creations Stuff");
						SP49CPacks[1] = currentPack;

					}

					else
						SP49CPacks[0] = currentPack;

					allPackKeys[i] = "SP49";

				}
				else if (AllCPackFilesPath[i].IndexOf(@"\SP52\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					// Last test in the client chain. There is no final else, so a file that
					// reaches this point unmatched goes straight to the next iteration.
					if (AllCPackFilesPath[i].IndexOf(@"ClientFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{

						PackFilter_comboBox.Items.Add("Riviera Retreat Kit");
						SP52CPacks[1] = currentPack;

					}

					else
						SP52CPacks[0] = currentPack;

					allPackKeys[i] = "SP52";

				}

			}

			// The cursor returns to normal once all client files are open, so any message box from
			// the simulation search below shows with the default cursor. It is set to wait again
			// only after that search succeeds.
			Cursor.Current = Cursors.Default;

			string[] AllSPackFilesPath = null;

            try
            {

                // Only build 0 simulation files are searched for: SimulationDeltaBuild0.package
                // and SimulationFullBuild0.package match, and no build 1 or later file is ever
                // opened. The search walks the same tree from the same root as the client search.
                AllSPackFilesPath = Directory.GetFiles(Installation_Directory_Path, @"Simulation*Build0.package", SearchOption.AllDirectories);
                // Mono returns '/'-separated paths; the folder tests below look for backslashes.
                AllSPackFilesPath = AllSPackFilesPath.Select(f => f.Replace('/', '\\')).ToArray();

            }
            catch
            {

                // Same text as the client search failure, so the message alone does not tell the
                // user which of the two searches failed.
                MessageBox.Show(String.Format("Unable to perform a directory search in {0}.", Installation_Directory_Path), Title_Label);
                throw new IOException();

            }

            // When this throws, all client packages are already open and the combo box is filled,
            // and those fields and items stay populated as the exception leaves the method.
            if (AllSPackFilesPath.Length == 0)
            {

                MessageBox.Show(String.Format("Unable to locate game packages in {0}.", Installation_Directory_Path), Title_Label);
                throw new IOException();

            }

            Cursor.Current = Cursors.WaitCursor;

            for (int i = 0; i < AllSPackFilesPath.Length; i++)
            {

                // Unlike the client loop, no array here holds every opened file. A simulation
                // package is kept only if a branch assigns it, so a file under an unmatched folder
                // is opened and then left with no reference held by this method.
                Package currentPack = OpenPackage(AllSPackFilesPath[i], false);

                // Base simulation files are recognised by the \Data\Simulation\ segment. This test
                // comes before every pack folder test, as in the client chain.
                if (AllSPackFilesPath[i].IndexOf(@"\Data\Simulation\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Delta wins over full whatever the search order. A delta file is always
                    // stored, and a full file is stored only while slot 0 is still null. Traced
                    // both ways: if full is listed first, it fills the slot and the later delta
                    // overwrites it; if delta is listed first, it fills the slot and the later
                    // full is skipped. Either way baseSPack[0] ends as the delta file when one
                    // exists, and as the full file otherwise.
                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        baseSPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && baseSPack[0] == null)
                        baseSPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Only index 0 of each simulation array is written in this method, unlike the
                    // client arrays, which use two slots. The delta-over-full rule applies to
                    // every folder branch in this chain.
                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP01SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP01SPack[0] == null)
                        EP01SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP02\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP02SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP02SPack[0] == null)
                        EP02SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP03\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // Unlike the client side, EP03 gets no second simulation array, because only
                    // build 0 simulation files reach this loop.
                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP03SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP03SPack[0] == null)
                        EP03SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP04\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP04SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP04SPack[0] == null)
                        EP04SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP05\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP05SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP05SPack[0] == null)
                        EP05SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP06\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP06SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP06SPack[0] == null)
                        EP06SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP07\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP07SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP07SPack[0] == null)
                        EP07SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP08\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP08SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP08SPack[0] == null)
                        EP08SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP09\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP09SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP09SPack[0] == null)
                        EP09SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP10\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP10SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP10SPack[0] == null)
                        EP10SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP11\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP11SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP11SPack[0] == null)
                        EP11SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP12\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP12SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP12SPack[0] == null)
                        EP12SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP13\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP13SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP13SPack[0] == null)
                        EP13SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\EP14\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        EP14SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP14SPack[0] == null)
                        EP14SPack[0] = currentPack;

                }
				else if (AllSPackFilesPath[i].IndexOf(@"\EP15\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP15SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP15SPack[0] == null)
						EP15SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\EP16\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP16SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP16SPack[0] == null)
						EP16SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\EP17\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP17SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP17SPack[0] == null)
						EP17SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\EP18\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP18SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP18SPack[0] == null)
						EP18SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\EP19\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						EP19SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && EP19SPack[0] == null)
						EP19SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\FP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    // FP01 follows EP19 here, as in the client chain. Branch order only decides
                    // which test claims a path; the order of allSPacks is set separately below.
                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        FP01SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && FP01SPack[0] == null)
                        FP01SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP01SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP01SPack[0] == null)
                        GP01SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP02\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP02SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP02SPack[0] == null)
                        GP02SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP03\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP03SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP03SPack[0] == null)
                        GP03SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP04\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP04SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP04SPack[0] == null)
                        GP04SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP05\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP05SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP05SPack[0] == null)
                        GP05SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP06\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP06SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP06SPack[0] == null)
                        GP06SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP07\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP07SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP07SPack[0] == null)
                        GP07SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP08\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP08SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP08SPack[0] == null)
                        GP08SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP09\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP09SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP09SPack[0] == null)
                        GP09SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP10\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP10SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP10SPack[0] == null)
                        GP10SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP11\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP11SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP11SPack[0] == null)
                        GP11SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\GP12\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        GP12SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && GP12SPack[0] == null)
                        GP12SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP01\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP01SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP01SPack[0] == null)
                        SP01SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP02\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP02SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP02SPack[0] == null)
                        SP02SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP03\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP03SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP03SPack[0] == null)
                        SP03SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP04\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP04SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP04SPack[0] == null)
                        SP04SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP05\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP05SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP05SPack[0] == null)
                        SP05SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP06\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP06SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP06SPack[0] == null)
                        SP06SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP07\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP07SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP07SPack[0] == null)
                        SP07SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP08\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP08SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP08SPack[0] == null)
                        SP08SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP09\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP09SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP09SPack[0] == null)
                        SP09SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP10\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP10SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP10SPack[0] == null)
                        SP10SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP11\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP11SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP11SPack[0] == null)
                        SP11SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP12\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP12SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP12SPack[0] == null)
                        SP12SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP13\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP13SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP13SPack[0] == null)
                        SP13SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP14\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP14SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP14SPack[0] == null)
                        SP14SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP15\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP15SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP15SPack[0] == null)
                        SP15SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP16\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP16SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP16SPack[0] == null)
                        SP16SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP17\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP17SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP17SPack[0] == null)
                        SP17SPack[0] = currentPack;

                }
                else if (AllSPackFilesPath[i].IndexOf(@"\SP18\", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {

                    if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        SP18SPack[0] = currentPack;

                    else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP18SPack[0] == null)
                        SP18SPack[0] = currentPack;

                }
				else if (AllSPackFilesPath[i].IndexOf(@"\SP22\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					// Same gap in SP numbering as the client chain, so simulation files under
					// unlisted SP folders are never assigned.
					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						SP22SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP22SPack[0] == null)
						SP22SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\SP40\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						SP40SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP40SPack[0] == null)
						SP40SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\SP41\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						SP41SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP41SPack[0] == null)
						SP41SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\SP46\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						SP46SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP46SPack[0] == null)
						SP46SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\SP49\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						SP49SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP49SPack[0] == null)
						SP49SPack[0] = currentPack;

				}
				else if (AllSPackFilesPath[i].IndexOf(@"\SP52\", StringComparison.CurrentCultureIgnoreCase) >= 0)
				{

					// Last simulation test. A file that no branch claimed, including one whose
					// name matches the search pattern but is neither the delta nor the full build
					// 0 name, is not stored anywhere.
					if (AllSPackFilesPath[i].IndexOf(@"SimulationDeltaBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0)
						SP52SPack[0] = currentPack;

					else if (AllSPackFilesPath[i].IndexOf(@"SimulationFullBuild0.package", StringComparison.CurrentCultureIgnoreCase) >= 0 && SP52SPack[0] == null)
						SP52SPack[0] = currentPack;

				}

			}

			// Gathers the chosen simulation packages into one list, in a fixed order written out
			// below, independent of the order in which GetFiles returned the files.
			List<Package> tempSPackList = new List<Package>();

            // The base package is added first, so allSPacks[0] is the base simulation package
            // whenever one was found. Without it, the first pack found in the order below moves up
            // to index 0.
            if (baseSPack[0] != null)
                tempSPackList.Add(baseSPack[0]);

            // These null tests skip folders that supplied no simulation package instead of leaving
            // null entries, so allSPacks never contains null.
            if (EP01SPack[0] != null)
                tempSPackList.Add(EP01SPack[0]);

            if (EP02SPack[0] != null)
                tempSPackList.Add(EP02SPack[0]);

            if (EP03SPack[0] != null)
                tempSPackList.Add(EP03SPack[0]);

            if (EP04SPack[0] != null)
                tempSPackList.Add(EP04SPack[0]);

            if (EP05SPack[0] != null)
                tempSPackList.Add(EP05SPack[0]);

            if (EP06SPack[0] != null)
                tempSPackList.Add(EP06SPack[0]);

            if (EP07SPack[0] != null)
                tempSPackList.Add(EP07SPack[0]);

            if (EP08SPack[0] != null)
                tempSPackList.Add(EP08SPack[0]);

            if (EP09SPack[0] != null)
                tempSPackList.Add(EP09SPack[0]);

            if (EP10SPack[0] != null)
                tempSPackList.Add(EP10SPack[0]);

            if (EP11SPack[0] != null)
                tempSPackList.Add(EP11SPack[0]);

            if (EP12SPack[0] != null)
                tempSPackList.Add(EP12SPack[0]);

            if (EP13SPack[0] != null)
                tempSPackList.Add(EP13SPack[0]);

            if (EP14SPack[0] != null)
                tempSPackList.Add(EP14SPack[0]);

            if (EP15SPack[0] != null)
                tempSPackList.Add(EP15SPack[0]);

            if (EP16SPack[0] != null)
                tempSPackList.Add(EP16SPack[0]);

            if (EP17SPack[0] != null)
                tempSPackList.Add(EP17SPack[0]);

            if (EP18SPack[0] != null)
                tempSPackList.Add(EP18SPack[0]);

            if (EP19SPack[0] != null)
                tempSPackList.Add(EP19SPack[0]);

            // After the EP block come FP01, then GP01 to GP12, then SP01 to SP18, then the SP22 to
            // SP52 group, matching the order of the folder tests above.
            if (FP01SPack[0] != null)
                tempSPackList.Add(FP01SPack[0]);

            if (GP01SPack[0] != null)
                tempSPackList.Add(GP01SPack[0]);

            if (GP02SPack[0] != null)
                tempSPackList.Add(GP02SPack[0]);

            if (GP03SPack[0] != null)
                tempSPackList.Add(GP03SPack[0]);

            if (GP04SPack[0] != null)
                tempSPackList.Add(GP04SPack[0]);

            if (GP05SPack[0] != null)
                tempSPackList.Add(GP05SPack[0]);

            if (GP06SPack[0] != null)
                tempSPackList.Add(GP06SPack[0]);

            if (GP07SPack[0] != null)
                tempSPackList.Add(GP07SPack[0]);

            if (GP08SPack[0] != null)
                tempSPackList.Add(GP08SPack[0]);

            if (GP09SPack[0] != null)
                tempSPackList.Add(GP09SPack[0]);

            if (GP10SPack[0] != null)
                tempSPackList.Add(GP10SPack[0]);

            if (GP11SPack[0] != null)
                tempSPackList.Add(GP11SPack[0]);

            if (GP12SPack[0] != null)
                tempSPackList.Add(GP12SPack[0]);

            if (SP01SPack[0] != null)
                tempSPackList.Add(SP01SPack[0]);

            if (SP02SPack[0] != null)
                tempSPackList.Add(SP02SPack[0]);

            if (SP03SPack[0] != null)
                tempSPackList.Add(SP03SPack[0]);

            if (SP04SPack[0] != null)
                tempSPackList.Add(SP04SPack[0]);

            if (SP05SPack[0] != null)
                tempSPackList.Add(SP05SPack[0]);

            if (SP06SPack[0] != null)
                tempSPackList.Add(SP06SPack[0]);

            if (SP07SPack[0] != null)
                tempSPackList.Add(SP07SPack[0]);

            if (SP08SPack[0] != null)
                tempSPackList.Add(SP08SPack[0]);

            if (SP09SPack[0] != null)
                tempSPackList.Add(SP09SPack[0]);

            if (SP10SPack[0] != null)
                tempSPackList.Add(SP10SPack[0]);

            if (SP11SPack[0] != null)
                tempSPackList.Add(SP11SPack[0]);

            if (SP12SPack[0] != null)
                tempSPackList.Add(SP12SPack[0]);

            if (SP13SPack[0] != null)
                tempSPackList.Add(SP13SPack[0]);

            if (SP14SPack[0] != null)
                tempSPackList.Add(SP14SPack[0]);

            if (SP15SPack[0] != null)
                tempSPackList.Add(SP15SPack[0]);

            if (SP16SPack[0] != null)
                tempSPackList.Add(SP16SPack[0]);

            if (SP17SPack[0] != null)
                tempSPackList.Add(SP17SPack[0]);

            if (SP18SPack[0] != null)
                tempSPackList.Add(SP18SPack[0]);

			// The irregularly numbered SP folders are appended last, in the same order as their
			// folder tests.
			if (SP22SPack[0] != null)
				tempSPackList.Add(SP22SPack[0]);

			if (SP40SPack[0] != null)
				tempSPackList.Add(SP40SPack[0]);

			if (SP41SPack[0] != null)
				tempSPackList.Add(SP41SPack[0]);

			if (SP46SPack[0] != null)
				tempSPackList.Add(SP46SPack[0]);

			if (SP49SPack[0] != null)
				tempSPackList.Add(SP49SPack[0]);

			if (SP52SPack[0] != null)
				tempSPackList.Add(SP52SPack[0]);

			// The array length equals the number of folders that supplied a simulation package.
			// Example: with the base folder, EP01 and GP02 found, allSPacks is [base, EP01, GP02],
			// length 3. When simulation files were found but none sat in a recognised folder, the
			// array is empty rather than null.
			allSPacks = tempSPackList.ToArray();
            
            // Ends the wait cursor set before the simulation loop. The method's own error exits
            // all happen while the default cursor is showing, because each comes either before the
            // first wait cursor or after the cursor was reset between the two searches.
            Cursor.Current = Cursors.Default;

        }

    }
}
