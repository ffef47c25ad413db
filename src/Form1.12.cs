using System;
using System.Windows.Forms;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the entry in a property grid. Afterwards the entry counts as changed, and the
        /// gain and parent key boxes show its values again, since SaveBROBXtoPackage takes the
        /// gain from txtGain.
        /// </summary>
        private void btnPropertyGrid_Click(object sender, EventArgs e)
        {
            if (brobx == null)
                return;

            Form propertyForm = new Form()
            {
                Width = 500,
                Height = 600,
                Text = "Audio Configuration Properties",
                StartPosition = FormStartPosition.CenterParent
            };
            PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Fill, SelectedObject = brobx };
            propertyForm.Controls.Add(grid);
            propertyForm.ShowDialog(this);

            brobx.hasChanges = true;
            txtGain.Text = brobx.gain.ToString();
            txtParentKey.Text = brobx.parentKey.ToString("X16");
        }
    }
}
