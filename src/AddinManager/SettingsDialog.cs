using System.Windows.Forms;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    /// <summary>The advanced settings: a copy of the settings in a property grid; OK applies it, Cancel drops it.</summary>
    public class SettingsDialog : Form
    {
        public SettingsDialog(AddinManagerBase manager)
        {
            // The grid edits a copy; only OK's click puts it in place of the manager's settings,
            // so Cancel leaves them as they were.
            var settings = manager.SettingsCreatePDF.Clone();
            Text = UI.Properties.strings.Menu_Settings;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            // The grid is added first so the bottom-docked buttons take their room before it fills
            // the rest.
            Controls.Add(new PropertyGrid { SelectedObject = settings, Dock = DockStyle.Fill });
            Controls.Add(ok);
            Controls.Add(cancel);
            ok.Click += (sender, e) => manager.SettingsCreatePDF = settings;
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
