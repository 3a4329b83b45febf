/*
 * Gives PowerPoint the add-in's command bar and adds its menu to the "Menu Bar" command bar, both
 * through the ClassicUI base.
 */
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ClassicUIPowerPoint : ClassicUI
    {
        public ClassicUIPowerPoint(ConnectBase connectBase) : base(connectBase)
        {
        }

        public void SetupClassicGui()
        {
            Logger.LogStack(Logger.Level.Debug);
            // The cast requires the connect object to be a ConnectPowerPoint; any other kind
            // throws InvalidCastException.
            var powerPoint = ((ConnectPowerPoint)connectBase).PowerPointApplication;
            CreateWelvitorCommandBar(powerPoint.CommandBars);
            CreateWelvitorMenu(powerPoint.CommandBars["Menu Bar"]);
        }
    }
}
