using System;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.OfficeAddin.Net.Utils;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

namespace Welvitor.OfficeAddin.Net.ClassicUI
{
    public class ClassicUI
    {
        protected const string ContextName = "Welvitor_ContextMenu";
        protected readonly ConnectBase connectBase;

        public ClassicUI(ConnectBase connectBase)
        {
            this.connectBase = connectBase;
        }

        protected void RemoveGui(CommandBar menuBar)
        {
            if (null == menuBar)
                return;

            var tb = menuBar.FindControl(Type.Missing, Type.Missing, UI.Properties.strings.Menu_Welvitor, Type.Missing, false);
            if (null != tb)
            {
                tb.Delete();
            }
            menuBar.Dispose();
        }

        protected virtual CommandBarButton CreateWelvitorToolbarButton(CommandBar parent, string button, string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            var newButton = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            try
            {
                newButton.Style = MsoButtonStyle.msoButtonIconAndCaption;

                newButton.Picture = (stdole.Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                if (!string.IsNullOrEmpty(resourceMaskPath))
                    newButton.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as stdole.Picture;
                newButton.TooltipText = button;
                newButton.Tag = button + Guid.NewGuid();
                if (null != clickEventHandler)
                    newButton.ClickEvent += clickEventHandler;

                newButton.Visible = true;
            }
            catch (Exception)
            {
                newButton.Delete();
                throw;
            }

            return newButton;
        }

        protected virtual CommandBarButton CreateWelvitorMenuItem(CommandBarPopup parent, string menu, string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            var newSubMenu = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            try
            {
// ReSharper disable once PossibleNullReferenceException
                newSubMenu.Picture = (stdole.Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                newSubMenu.Style = MsoButtonStyle.msoButtonIconAndCaption;
                newSubMenu.Caption = menu;
                newSubMenu.Tag = menu + Guid.NewGuid();
                if (!string.IsNullOrEmpty(resourceMaskPath))
                    newSubMenu.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as stdole.Picture;
                if (null != clickEventHandler)
                newSubMenu.ClickEvent += clickEventHandler;
            }
            catch (Exception)
            {
                newSubMenu.Delete();
                throw;
            }

            return newSubMenu;
        }

        protected void OnClickCreatePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
            connectBase.AddinManager.CreatePDF();
        }

        protected void OnClickCreateSecurePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.CreationSecure = true;
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
            connectBase.AddinManager.CreatePDF();
            // back to default
            connectBase.AddinManager.SettingsCreatePDF.CreationSecure = false;
        }

        protected void OnClickSettingsButton(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.ShowAdvancedSettingsDialog();
        }
    }
}
