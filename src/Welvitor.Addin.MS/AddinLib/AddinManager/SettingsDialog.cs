using System.Windows.Forms;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    /// <summary>The advanced settings: every setting of the application in a property grid.</summary>
    public class SettingsDialog : Form
    {
        public SettingsDialog(SettingsBase settings)
        {
            Text = UI.Properties.strings.Menu_Settings;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(new PropertyGrid { SelectedObject = settings, Dock = DockStyle.Fill });
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
