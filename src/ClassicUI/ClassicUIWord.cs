/*
 * Gives Word the add-in's command bar and adds its menu to the "Menu Bar" command bar, both
 * through the ClassicUI base.
 */
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ClassicUIWord : ClassicUI
    {
        public ClassicUIWord(ConnectBase connectBase) : base(connectBase)
        {
        }

        public void SetupClassicGui()
        {
            Logger.LogStack(Logger.Level.Debug);
            // The cast requires the connect object to be a ConnectWord; any other kind throws
            // InvalidCastException.
            var word = ((ConnectWord)connectBase).WordApplication;
            CreateWelvitorCommandBar(word.CommandBars);
            CreateWelvitorMenu(word.CommandBars["Menu Bar"]);
        }
    }
}
