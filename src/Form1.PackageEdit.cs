using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using s4pi.Interfaces;
using s4pi.Package;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Copies the shown entry into the edited package, making a new package first when none is
        /// open, and records its name and audio type in the package's AudioNameMap.
        /// </summary>
        private void btnClone_Click(object sender, EventArgs e)
        {
            if (package == null)
            {
                package = Package.NewPackage(0);
                packageIsNew = true;
                lookupCPacks[0] = package;
                nameMap = new Dictionary<ulong, string>();
                // SavePROPXtoPackage saves only while txtPackage shows something.
                txtPackage.Text = "(new package)";
                EnablePackageButtons(true);
            }

            MemoryStream entry = new MemoryStream();
            propx.WriteFile(new BinaryWriter(entry));
            entry.Position = 0;
            // An entry already in the package is kept; SavePROPXtoPackage updates it.
            package.AddResource(new TGIBlock(0, null, 0xFD04E3BE, 0x00000000, propx.instance), entry, true);

            // The map layout btnPackage_Click reads: a header, a count, then per name its id,
            // length and characters. The "AudioType" entry carries the category in its id.
            nameMap[propx.instance] = propx.name;
            MemoryStream map = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(map);
            writer.Write(0u);
            writer.Write(nameMap.Count + 1);
            foreach (KeyValuePair<ulong, string> item in nameMap)
            {
                writer.Write(item.Key);
                writer.Write(item.Value.Length);
                writer.Write(item.Value.ToCharArray());
            }
            writer.Write((ulong)propx.audioType);
            writer.Write("AudioType".Length);
            writer.Write("AudioType".ToCharArray());
            map.Position = 0;
            if (rieNameMap == null)
                rieNameMap = package.AddResource(new TGIBlock(0, null, 0x0166038C, 0x00000000, propx.instance), map, true);
            else
                package.ReplaceResource(rieNameMap, new Resource(0, map));
        }

        /// <summary>
        /// Writes the edited package: a new one to the file chosen in a dialog, an opened one to
        /// its own file.
        /// </summary>
        private void btnSavePackage_Click(object sender, EventArgs e)
        {
            SavePROPXtoPackage();
            if (packageIsNew)
            {
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Package files (*.package)|*.package";
                sfd.Title = "Save Package";
                sfd.DefaultExt = "package";
                sfd.AddExtension = true;
                sfd.OverwritePrompt = true;

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    package.SaveAs(sfd.FileName);
                    txtPackage.Text = sfd.FileName;
                    packageIsNew = false;
                }
            }
            else
                package.SavePackage();
        }

        /// <summary>
        /// Closes the edited package unsaved and shows the game lists of the chosen pack again.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // txtPackage is emptied first, so nothing below saves into the package.
            txtPackage.Text = string.Empty;
            package = null;
            rieNameMap = null;
            nameMap = new Dictionary<ulong, string>();
            EnablePackageButtons(false);
            // Rebuilds lookupCPacks with an empty slot 0 and clears the shown entry.
            PackFilter_comboBox_SelectedValueChanged(null, null);
        }

        /// <summary>
        /// The buttons btnPackage_Click enables once a package is open.
        /// </summary>
        private void EnablePackageButtons(bool enabled)
        {
            foreach (Button button in new Button[] { btnPropertyGrid, btnSavePackage, btnCancel, btnAdd, btnDelete, btnSaveAll, btnExportAll, btnDeleteAll })
            {
                button.Enabled = enabled;
            }
        }
    }
}
