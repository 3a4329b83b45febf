using System;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.Connect;
using NetOffice.ExcelApi;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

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
            var excel = ((ConnectExcel)connectBase).ExcelApplication;
            // create new toolbar on excel applicaton object
            CreateWelvitorCommandBar(excel);
            // create welvitor menu
            CreateWelvitorMenu(excel);
        }

        private void CreateWelvitorCommandBar(Application ExcelApplication)
        {
            Logger.LogStack(Logger.Level.Debug, ExcelApplication);
            CommandBar newCmdBar = null;
            try
            {
                newCmdBar = ExcelApplication.CommandBars.Add(UI.Properties.strings.WelvitorToolBar,
                                                             MsoBarPosition.msoBarTop, Type.Missing, true);
                newCmdBar.Visible = true;

                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png", ".UIResources.ContextMenu.create_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromActiveDocument));
                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Button_CreateSecurePDF, ".UIResources.ContextMenu.create_secure_pdf.png", ".UIResources.ContextMenu.create_secure_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreateSecurePDFFromActiveDocument));
                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Button_CreatePDFAndEmail, ".UIResources.ContextMenu.context_create_pdf_from_email.png", ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromAttachments));

                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Menu_Settings, ".UIResources.ContextMenu.settings.png", ".UIResources.ContextMenu.settings_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickSettingsButton));
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
                if (null != newCmdBar)
                    newCmdBar.Delete();
            }
        }

        private void CreateWelvitorMenu(Application ExcelApplication)
        {
            Logger.LogStack(Logger.Level.Debug, ExcelApplication);

            CommandBarPopup newMenu = null;
            try
            {
                CommandBar oldCmdBar = ExcelApplication.CommandBars["Worksheet Menu Bar"];
                newMenu = (CommandBarPopup)oldCmdBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                newMenu.Caption = UI.Properties.strings.Menu_Welvitor;
                newMenu.Tag = UI.Properties.strings.Menu_Welvitor;

                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png", ".UIResources.ContextMenu.create_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromActiveDocument));
                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Button_CreateSecurePDF, ".UIResources.ContextMenu.create_secure_pdf.png", ".UIResources.ContextMenu.create_secure_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreateSecurePDFFromActiveDocument));
                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Button_CreatePDFAndEmail, ".UIResources.ContextMenu.context_create_pdf_from_email.png", ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromAttachments));

                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Menu_Settings, ".UIResources.ContextMenu.settings.png", ".UIResources.ContextMenu.settings_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickSettingsButton));
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
                if (null != newMenu)
                    newMenu.Delete();
            }
        }


        private void OnClickCreatePDFFromAttachments(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
            connectBase.AddinManager.CreatePDFAndAttach();
        }
    }
}
