/*
 * Builds the pre-ribbon Office interface: a top-docked toolbar and a popup on an existing menu
 * bar. Each holds the same four buttons: create a PDF, create a secure PDF, create a PDF attached
 * to an email, and open advanced settings. Subclasses pass in the host's command bars. Every click
 * handler adjusts the PDF settings on the shared AddinManager, reached through connectBase, and
 * then calls it. RemoveGui finds the popup again by the Tag the menu builder gave it. All controls
 * are created as temporary, so Office drops them when the session ends.
 */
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
        /// <summary>
        /// Each click reads AddinManager through this reference at the moment of the click rather
        /// than caching the manager.
        /// </summary>
        protected readonly ConnectBase connectBase;

        public ClassicUI(ConnectBase connectBase)
        {
            this.connectBase = connectBase;
        }

        /// <summary>
        /// Searches only the bar's top-level controls by Tag and deletes the popup if one is found;
        /// the menu builder sets that Tag to the menu caption string. A null bar is ignored.
        /// Otherwise the wrapper is disposed after the lookup, whether or not anything matched.
        /// </summary>
        protected void RemoveGui(CommandBar menuBar)
        {
            if (null == menuBar)
                return;

            var welvitorMenu = menuBar.FindControl(Type.Missing, Type.Missing, UI.Properties.strings.Menu_Welvitor, Type.Missing, false);
            if (null != welvitorMenu)
            {
                welvitorMenu.Delete();
            }
            menuBar.Dispose();
        }

        /// <summary>
        /// The final Add argument makes the button temporary. The text goes into the tooltip. The
        /// Tag is that text followed by a new GUID, so each button gets a distinct Tag even when
        /// captions are equal. If setting a property or loading an image throws, the half-built
        /// button is deleted and the exception is rethrown to the toolbar builder.
        /// </summary>
        protected virtual CommandBarButton CreateWelvitorToolbarButton(CommandBar parent, string button, string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            var newButton = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            try
            {
                newButton.Style = MsoButtonStyle.msoButtonIconAndCaption;

                newButton.Picture = (stdole.Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                // The mask is optional; a null or empty path leaves the picture unmasked.
                if (!string.IsNullOrEmpty(resourceMaskPath))
                    newButton.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as stdole.Picture;
                newButton.TooltipText = button;
                newButton.Tag = button + Guid.NewGuid();
                // A null handler leaves the button without a click action.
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

        /// <summary>
        /// Follows the same steps as the toolbar button, except that the text becomes the visible
        /// caption. A failure deletes this item and rethrows, and the menu builder then deletes the
        /// whole popup.
        /// </summary>
        protected virtual CommandBarButton CreateWelvitorMenuItem(CommandBarPopup parent, string menu, string resourcePath, string resourceMaskPath, CommandBarButton_ClickEventHandler clickEventHandler)
        {
            var newMenuItem = (CommandBarButton)parent.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            try
            {
// ReSharper disable once PossibleNullReferenceException
                newMenuItem.Picture = (stdole.Picture)ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourcePath));
                newMenuItem.Style = MsoButtonStyle.msoButtonIconAndCaption;
                newMenuItem.Caption = menu;
                newMenuItem.Tag = menu + Guid.NewGuid();
                if (!string.IsNullOrEmpty(resourceMaskPath))
                    newMenuItem.Mask = ImageUtilities.ImageToPictureDisp(ImageUtilities.ReadBitmap(resourceMaskPath)) as stdole.Picture;
                if (null != clickEventHandler)
                newMenuItem.ClickEvent += clickEventHandler;
            }
            catch (Exception)
            {
                newMenuItem.Delete();
                throw;
            }

            return newMenuItem;
        }

        /// <summary>
        /// Resets the source to the open document first. The shared settings may still hold another
        /// source, such as SelectedText left behind by the Word ribbon's selected-text action.
        /// </summary>
        protected void OnClickCreatePDFFromActiveDocument(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
            connectBase.AddinManager.CreatePDF();
        }

        /// <summary>
        /// Secure creation is switched on for this one call only, so later creations from the other
        /// buttons run with it off.
        /// </summary>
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

        /// <summary>
        /// Creates a temporary, visible bar docked at the top and adds four buttons in order. If
        /// any button fails, the error is logged and the whole bar is deleted, so either the full
        /// toolbar appears or none does. Nothing is thrown to the caller.
        /// </summary>
        protected void CreateWelvitorCommandBar(CommandBars commandBars)
        {
            Logger.LogStack(Logger.Level.Debug, commandBars);
            CommandBar newCmdBar = null;
            try
            {
                newCmdBar = commandBars.Add(UI.Properties.strings.WelvitorToolBar,
                                               MsoBarPosition.msoBarTop, Type.Missing, true);
                newCmdBar.Visible = true;

                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png", ".UIResources.ContextMenu.create_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromActiveDocument));
                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Button_CreateSecurePDF, ".UIResources.ContextMenu.create_secure_pdf.png", ".UIResources.ContextMenu.create_secure_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreateSecurePDFFromActiveDocument));
                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Button_CreatePDFAndEmail, ".UIResources.ContextMenu.context_create_pdf_from_email.png", ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFAndEmail));

                CreateWelvitorToolbarButton(newCmdBar, UI.Properties.strings.Menu_Settings, ".UIResources.ContextMenu.settings.png", ".UIResources.ContextMenu.settings_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickSettingsButton));
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
                if (null != newCmdBar)
                    newCmdBar.Delete();
            }
        }

        /// <summary>
        /// Adds a temporary popup whose Tag equals its caption string, which is the value RemoveGui
        /// searches for. On failure the popup is deleted together with any items already added, and
        /// the error is only logged.
        /// </summary>
        protected void CreateWelvitorMenu(CommandBar oldCmdBar)
        {
            Logger.LogStack(Logger.Level.Debug, oldCmdBar);

            CommandBarPopup newMenu = null;
            try
            {
                newMenu = (CommandBarPopup)oldCmdBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                newMenu.Caption = UI.Properties.strings.Menu_Welvitor;
                newMenu.Tag = UI.Properties.strings.Menu_Welvitor;

                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Button_CreatePDF, ".UIResources.ContextMenu.create_pdf.png", ".UIResources.ContextMenu.create_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFFromActiveDocument));
                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Button_CreateSecurePDF, ".UIResources.ContextMenu.create_secure_pdf.png", ".UIResources.ContextMenu.create_secure_pdf_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreateSecurePDFFromActiveDocument));
                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Button_CreatePDFAndEmail, ".UIResources.ContextMenu.context_create_pdf_from_email.png", ".UIResources.ContextMenu.context_create_pdf_from_email_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickCreatePDFAndEmail));

                CreateWelvitorMenuItem(newMenu, UI.Properties.strings.Menu_Settings, ".UIResources.ContextMenu.settings.png", ".UIResources.ContextMenu.settings_mask.bmp", new CommandBarButton_ClickEventHandler(OnClickSettingsButton));
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
                if (null != newMenu)
                    newMenu.Delete();
            }
        }

        /// <summary>
        /// Like the plain PDF handler, this forces the open document as the source before asking
        /// the manager to create the PDF and attach it.
        /// </summary>
        protected void OnClickCreatePDFAndEmail(CommandBarButton button, ref bool CancelDefault)
        {
            connectBase.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
            connectBase.AddinManager.CreatePDFAndAttach();
        }
    }
}
