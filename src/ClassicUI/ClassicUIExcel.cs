/*
 * Builds the classic Excel toolbar and worksheet menu with the base-class helpers, using the Excel
 * application held by the connect instance.
 */
using System;
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ClassicUIExcel : ClassicUI
    {
        public ClassicUIExcel(ConnectBase connectBase) : base(connectBase)
        {
        }

        public void SetupClassicGui()
        {
            SetupGui();
        }

        private void SetupGui()
        {
            Logger.LogStack(Logger.Level.Debug);
            // The cast requires connectBase to be a ConnectExcel; any other type throws here.
            var excel = ((ConnectExcel)connectBase).ExcelApplication;
            // create new toolbar on excel applicaton object
            CreateWelvitorCommandBar(excel.CommandBars);
            // create welvitor menu
            CreateWelvitorMenu(excel.CommandBars["Worksheet Menu Bar"]);
        }
    }
}
