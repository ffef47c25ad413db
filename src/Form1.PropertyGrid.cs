using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TS4SoundTool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows the entry in a property grid. Afterwards the entry counts as changed, and the
        /// gain and parent key boxes show its values again, since SavePROPXtoPackage takes the
        /// gain from txtGain.
        /// </summary>
        private void btnPropertyGrid_Click(object sender, EventArgs e)
        {
            if (propx == null)
                return;

            Form propertyForm = new Form()
            {
                Width = 500,
                Height = 600,
                Text = "Audio Configuration Properties",
                StartPosition = FormStartPosition.CenterParent
            };
            PropertyGrid grid = new PropertyGrid() { Dock = DockStyle.Fill, SelectedObject = propx };
            Button close = new Button() { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            propertyForm.Controls.Add(grid);
            propertyForm.Controls.Add(close);
            propertyForm.CancelButton = close;
            Dictionary<PROPX.ConfigurationEntry, object> before = propx.properties.ToDictionary(entry => entry, entry => entry.value);
            propertyForm.ShowDialog(this);
            propertyForm.Dispose();

            // Mono's property grid stores text typed into an object property as text, without
            // its converter; WriteDataType needs the boxed type of the entry's dataType. Text
            // that cannot be read so is refused, and the entry keeps its value from before.
            foreach (PROPX.ConfigurationEntry entry in propx.properties)
            {
                if (entry.value is string text)
                {
                    try
                    {
                        entry.value = ConfigurationEntryTypeConverter.Parse(entry, text, CultureInfo.CurrentCulture);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Invalid value {text} for property {entry.key:X8}: {ex.Message}");
                        before.TryGetValue(entry, out object value);
                        entry.value = value;
                    }
                }
            }
            propx.hasChanges = true;
            txtGain.Text = propx.gain.ToString();
            txtParentKey.Text = propx.parentKey.ToString("X16");
        }
    }
}
