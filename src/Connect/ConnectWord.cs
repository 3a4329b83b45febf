/*
 * Connects the add-in to Word through COM. Office creates this class and calls OnConnection, which
 * wraps the host application, reads its major version, sets the UI culture, fills the label map
 * and creates the Word add-in manager. OnStartupComplete then starts the app and, for versions
 * before Office 2007, builds the classic toolbar and menu. For ribbon versions, GetCustomUI
 * supplies the embedded ribbon XML, and the ribbon calls back into OnAction, CheckBoxAction,
 * GetPressed, UpdateImage and GetSupertip. These switch on control ids and fall back to the base
 * class. OnBeginShutdown releases everything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Extensibility;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.ClassicUI;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.Utils;
using Welvitor.OfficeAddin.Net.Utils;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace Welvitor.OfficeAddin.Net.Connect
{
    /// <summary>
    /// Exposes the class to COM as a dual interface with a fixed class id. The ProgId attribute
    /// holds the same string as ProdId, and registration builds the registry key from ProdId.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.Guid("D1AE6513-0E5E-4358-BD5B-6730945909E2")]
    [System.Runtime.InteropServices.ProgId("WelvitorPDFProfessional.MSWordAddin13")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class ConnectWord : ConnectBase, IDTExtensibility2, IRibbonExtensibility
    {
        #region Constants

        /// <summary>
        /// Registration appends ProdId to this path, giving the key under which Word looks for its
        /// COM add-ins.
        /// </summary>
        private const string AddinOfficeRegistryKey = @"Software\Microsoft\Office\Word\AddIns\";
        public  const string ProdId = @"WelvitorPDFProfessional.MSWordAddin13";
        /// <summary>
        /// Name of the embedded ribbon resource; GetCustomUI prefixes it with the resource folder
        /// path.
        /// </summary>
        private const string RibbonUIXml = @"RibbonWord.xml";
        /// <summary>
        /// Ribbon XML namespaces. The resource is expected to use the newer one, and
        /// DowngradeRibbonXMLTo2007 swaps in the older one for hosts before Office 2010.
        /// </summary>
        private const string Office2007AndBelowSchema = @"http://schemas.microsoft.com/office/2006/01/customui";
        private const string Office2010AndAboveSchema = @"http://schemas.microsoft.com/office/2009/07/customui";

        #region Button Control Ids
        /// <summary>
        /// These ids must equal the id attributes in the ribbon XML, because the callbacks switch
        /// on control.Id. They also key mapStrings for labels.
        /// </summary>
        private const string ButtonCreatePdfId                  = "Button_CreatePDF";
        private const string ButtonCreatePdfDescriptionId       = "Button_CreatePDF_Description";
        private const string ButtonCreatePDFFromTextSelectedId  = "Button_CreatePDFFromTextSelected";
        private const string ContextMenuTextCreatePDFFromSelectedTextId = "ContextMenuTextCreatePDFFromSelectedText";
        private const string ButtonCreatePDFAndEmailId          = "Button_CreatePDFAndEmail";
        private const string ButtonCreatePDFAndEmailDescriptionId = "Button_CreatePDFAndEmail_Description";
        #endregion

        #region Control Ids

        /// <summary>
        /// For each settings checkbox id here, CheckBoxAction writes the matching PDF setting and
        /// GetPressed reads it back.
        /// </summary>
        private const string WordSettingsGroupId                                = "Word_Settings_Group";
        private const string WordSettingsLinksCheckboxId                        = "Office_Settings_Links_CheckBox";
        private const string WordSettingsLinksCheckboxDescriptionId             = "Office_Settings_Links_CheckBox_Description";
        private const string WordSettingsHeadingToBookmarksCheckBoxId           = "Word_Settings_HeadingToBookmarks_CheckBox";
        private const string WordSettingsHeadingToBookmarksCheckBoxDescriptionId = "Word_Settings_HeadingToBookmarks_CheckBox_Description";

        #endregion

        #endregion

        /// <summary>
        /// Created only for hosts older than Office 2007; it stays null whenever the ribbon is
        /// used.
        /// </summary>
        private ClassicUIWord classicUI;

        /// <summary>
        /// Set in OnConnection and disposed in CloseApp. It stays null if the wrapper constructor
        /// throws.
        /// </summary>
        public NetOffice.WordApi.Application WordApplication { get; private set; }

        #region IDTExtensibility2 Implementation

        /// <summary>
        /// A failure at any step is shown and swallowed. Word then finishes loading with the later
        /// steps skipped.
        /// </summary>
        void IDTExtensibility2.OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug, Application, ConnectMode, AddInInst, custom);
            try
            {
                WordApplication = new NetOffice.WordApi.Application(null, Application);
                Logger.Log(Logger.Level.Debug, "Word NetOffice object: {0}", WordApplication);

                int ver;
                // Only the major part is used: a version string of "16.0" gives 16, which is cast
                // to OfficeVersion. If that part does not parse, TryParse leaves ver at 0.
                int.TryParse(WordApplication.Version.Split(new[] { '.' })[0], out ver);
                ApplicationVersion = (OfficeVersion)ver;
                Logger.Log(Logger.Level.Debug, "Word NetOffice parsed version: {0}", ApplicationVersion);

                // The culture is set before FillStringMap because the resource class returns
                // strings for the culture assigned here.
                CultureHelper.InitializeCulture();
                UI.Properties.strings.Culture = CultureHelper.currentCulture;


                FillStringMap();

                // The manager exposes the shared PDF settings that the ribbon and classic handlers
                // change before each creation.
                AddinManager = new AddinManagerWord(this);

                InitOfficeSettings();

                InitExternalAddinObject(AddInInst, this);

                Logger.Log(Logger.Level.Debug, "Word's OnConnection has completed successfully.");
            }
            catch (Exception e)
            {
                // Builds the localized error text, a blank line, and then the exception message.
                var msg = string.Format("{0}{1}{1}{2}", UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                MessageBox.Show(
                    msg,
                    UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
        }

        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug, RemoveMode, custom);
            // app shutdown handled in OnBeginShutdown
        }

        /// <summary>
        /// Runs after Word finishes loading. The classic toolbar and menu are built only when the
        /// parsed version is below Office 2007; newer versions rely on GetCustomUI.
        /// </summary>
        void IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug);
            try
            {
                StartUpApp();

                if (ApplicationVersion < OfficeVersion.Office2007)
                {
                    classicUI = new ClassicUIWord(this);
                    classicUI.SetupClassicGui();
                }
            }
            catch (Exception e)
            {
                // Shows the inner exception's message when one exists and is non-empty, otherwise
                // the outer message. The full exception is logged either way.
                var message = (e.InnerException != null && !string.IsNullOrEmpty(e.InnerException.Message))
                                  ? e.InnerException.Message
                                  : e.Message;
                var msg = string.Format("{0}{1}{1}{2}", UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, message);
                MessageBox.Show(
                    msg,
                    UI.Properties.strings.AddinFriendlyName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
        }

        void IDTExtensibility2.OnAddInsUpdate(ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug);
        }

        void IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug);
            CloseApp();
        }
        #endregion

        #region IRibbonExtensibility

        /// <summary>
        /// The ribbon id is not consulted, so every ribbon receives the same XML. Versions below
        /// Office 2010 get the downgraded XML. On failure the error is shown and an empty string is
        /// returned, so no custom ribbon is loaded.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            Logger.LogStack(Logger.Level.Debug, RibbonID);
            try
            {
                var xml = Utilities.ReadString(".UIResources.Ribbon." + RibbonUIXml);
                return ApplicationVersion < OfficeVersion.Office2010 ? DowngradeRibbonXMLTo2007(xml) : xml;
            }
            catch (Exception e)
            {
                var msg = string.Format("{0}{1}{1}{2}", UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                MessageBox.Show(
                    msg,
                    UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs during COM registration of the assembly and writes the add-in key built from the
        /// Word add-ins path plus ProdId.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void RegisterFunction(Type type)
        {
            RegisterAddin(AddinOfficeRegistryKey + ProdId);
        }

        /// <summary>
        /// Removes the same key on COM unregistration.
        /// </summary>
        [System.Runtime.InteropServices.ComUnregisterFunction]
        public static void UnregisterFunction(Type type)
        {
            UnregisterAddin(AddinOfficeRegistryKey + ProdId);
        }

        #region Actions

        public override void OnAction(IRibbonControl control)
        {
            Logger.LogStack(Logger.Level.Debug, control);
            try
            {
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        // when calling the button from the Ribbon Gui
                        AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
                        AddinManager.CreatePDF();
                        break;
                    // The ribbon button and the text context menu entry share this path. The data
                    // source stays SelectedText afterwards, so the main create button and the
                    // classic handlers set OpenDocument again before creating.
                    case ButtonCreatePDFFromTextSelectedId:
                    case ContextMenuTextCreatePDFFromSelectedTextId:
                        AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.SelectedText;
                        // Invalidating the main create button makes the ribbon ask again for its
                        // image and supertip, which now show the selected-text variant.
                        RibbonUi.InvalidateControl(ButtonCreatePdfId);
                        // Ok create the pdf
                        AddinManager.CreatePDF();
                        break;
                    case ButtonCreatePDFAndEmailId:
                        AddinManager.CreatePDFAndAttach();
                        break;
                    default:
                        base.OnAction(control);
                        break;
                }
            }
            catch (Exception e)
            {
                var msg = string.Format("{0}{1}{1}{2}", UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                MessageBox.Show(
                    msg,
                    UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
        }

        /// <summary>
        /// Writes the checkbox state into the shared PDF settings, then invalidates the control so
        /// the ribbon re-reads it through GetPressed. Errors are only logged.
        /// </summary>
        public override void CheckBoxAction(IRibbonControl control, bool pressed)
        {
            try
            {
                switch (control.Id)
                {
                    case WordSettingsLinksCheckboxId:
                        AddinManager.SettingsCreatePDF.ConvertLinks = pressed;
                        break;
                    // The heading option exists only on the Word settings type, so the settings
                    // object is cast. If it is of another type the cast throws, and the catch logs
                    // the error.
                    case WordSettingsHeadingToBookmarksCheckBoxId:
// ReSharper disable once PossibleNullReferenceException
                        ((Common.PDFSettings.SettingsWord)AddinManager.SettingsCreatePDF).ConvertHeadingStylesToBookmarks = pressed;
                        break;
                    default:
                        base.CheckBoxAction(control, pressed);
                        break;
                }
                RibbonUi.InvalidateControl(control.Id);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
        }

        /// <summary>
        /// Reads the same settings that CheckBoxAction writes. Any exception returns false, which
        /// shows the box unchecked.
        /// </summary>
        public override bool GetPressed(IRibbonControl control)
        {
            try
            {
                switch (control.Id)
                {
                    case WordSettingsLinksCheckboxId:
                        return AddinManager.SettingsCreatePDF.ConvertLinks;

                    case WordSettingsHeadingToBookmarksCheckBoxId:
// ReSharper disable once PossibleNullReferenceException
                        return ((Common.PDFSettings.SettingsWord)AddinManager.SettingsCreatePDF).ConvertHeadingStylesToBookmarks;

                    default:
                        return base.GetPressed(control);
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
            return false;
        }

        public override void DropDownAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            base.DropDownAction(control, selectedId, selectedIndex);
        }

        #endregion // Actions

        #region Images

        /// <summary>
        /// Picks an image file and reads it from the embedded ribbon folder. Every control other
        /// than the main create button gets the email image. The main button shows a
        /// source-specific image for folder, selected text or attachments, and the email image for
        /// any other source, such as OpenDocument. For example, with SelectedText the path read is
        /// .UIResources.Ribbon.create_pdf_from_selected_text.png. Returns null if reading fails.
        /// </summary>
        public override Bitmap UpdateImage(IRibbonControl control)
        {
            var image = "create_pdf_from_email.png";
            try
            {
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        switch (AddinManager.SettingsCreatePDF.PDFDataSource)
                        {
                            case PDFDataSource.FolderName:
                                image = "create_pdf_from_folder.png";
                                break;
                            case PDFDataSource.SelectedText:
                                image = "create_pdf_from_selected_text.png";
                                break;
                            case PDFDataSource.Attachments:
                                image = "create_pdf_from_attachments.png";
                                break;
                        }
                        break;
                }

                // Specify the full qualified resource path
                return ImageUtilities.ReadBitmap(@".UIResources.Ribbon." + image);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Starts from the base supertip. Only the main create button, with SelectedText as the
        /// source, gets the selected-text label appended. Any error yields an empty supertip.
        /// </summary>
        public override string GetSupertip(IRibbonControl control)
        {
            try
            {
                var superTip = base.GetSupertip(control);
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        switch (AddinManager.SettingsCreatePDF.PDFDataSource)
                        {
                            case PDFDataSource.SelectedText:
                                return superTip + mapStrings[ButtonCreatePDFFromTextSelectedId];
                            default:
                                return superTip;
                        }
                    default:
                        return superTip;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
            return string.Empty;
        }

        #endregion // Images

        #region Dropdown

        public override int GetItemCount(IRibbonControl control)
        {
            return base.GetItemCount(control);
        }

        public override string GetItemLabel(IRibbonControl control, int index)
        {
            return base.GetItemLabel(control, index);
        }

        public override string GetItemID(IRibbonControl control, int index)
        {
            return base.GetItemID(control, index);
        }

        public override string GetSelectedItemID(IRibbonControl control)
        {
            return base.GetSelectedItemID(control);
        }

        #endregion //Dropdown

        #region Enabled
        /// <summary>
        /// Every control is reported as enabled; the base class is not consulted here.
        /// </summary>
        public override bool GetEnabled(IRibbonControl control)
        {
            return true;
        }
        #endregion

        #region Visibility

        public override bool GetVisible(IRibbonControl control)
        {
            return base.GetVisible(control);
        }

        #endregion //Visibility
        #endregion

        #region Message Map

        /// <summary>
        /// Base entries are filled first, so the Word ids added here extend them or overwrite any
        /// equal keys. Each value is read from the localized resources at call time.
        /// </summary>
        protected override void FillStringMap()
        {
            Logger.LogStack(Logger.Level.Debug);
            base.FillStringMap();

            mapStrings[ButtonCreatePdfId] = UI.Properties.strings.Button_CreatePDF;
            mapStrings[ButtonCreatePdfDescriptionId] = UI.Properties.strings.Button_CreatePDF_Description;

            mapStrings[ButtonCreatePDFFromTextSelectedId] = UI.Properties.strings.Button_CreatePDFFromTextSelected;
            // The context menu label joins the create label and the selected-text label with a
            // space.
            mapStrings[ContextMenuTextCreatePDFFromSelectedTextId] = UI.Properties.strings.Button_CreatePDF + " " + UI.Properties.strings.Button_CreatePDFFromTextSelected;

            mapStrings[ButtonCreatePDFAndEmailId] = UI.Properties.strings.Button_CreatePDFAndEmail;
            mapStrings[ButtonCreatePDFAndEmailDescriptionId] = UI.Properties.strings.Button_CreatePDFAndEmail_Description;

            mapStrings[WordSettingsGroupId] = UI.Properties.strings.Word_Settings_Group;

            mapStrings[WordSettingsLinksCheckboxId] = UI.Properties.strings.Office_Settings_Links_CheckBox;
            mapStrings[WordSettingsLinksCheckboxDescriptionId] = UI.Properties.strings.Office_Settings_Links_CheckBox_Description;

            mapStrings[WordSettingsHeadingToBookmarksCheckBoxId] = UI.Properties.strings.Word_Settings_HeadingToBookmarks_CheckBox;
            mapStrings[WordSettingsHeadingToBookmarksCheckBoxDescriptionId] = UI.Properties.strings.Word_Settings_HeadingToBookmarks_CheckBox_Description;

            Logger.Log(Logger.Level.Debug, "FillStringMap completed");
        }

        #endregion // Message Map

        protected override void StartUpApp()
        {
            base.StartUpApp();
        }

        /// <summary>
        /// Base cleanup runs before the Word wrapper is disposed. A failure in either step is shown
        /// and logged rather than thrown into Word's shutdown.
        /// </summary>
        protected override void CloseApp()
        {
            Logger.LogStack(Logger.Level.Debug);
            try
            {
                base.CloseApp();
                // Shutdown Word namespace
                if (null != WordApplication)
                {
                    WordApplication.Dispose();
                }
            }
            catch (Exception e)
            {
                var msg = string.Format("{0}{1}{1}{2}", UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, e.Message);
                MessageBox.Show(
                    msg,
                    UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", e.ToString());
            }
        }

        /// <summary>
        /// Swaps the schema namespace. When a contextMenus section exists, it also drops everything
        /// from the first opening contextMenus tag onward and appends the closing customUI tag,
        /// because that section is not part of the older schema. For example, a ribbon element
        /// followed by a contextMenus section becomes the ribbon element followed directly by the
        /// closing customUI tag.
        /// </summary>
        private string DowngradeRibbonXMLTo2007(string ribbonXml)
        {
            Logger.LogStack(Logger.Level.Debug, ribbonXml);
            ribbonXml = ribbonXml.Replace(Office2010AndAboveSchema, Office2007AndBelowSchema);
            return ribbonXml.Contains("<contextMenus>") ? ribbonXml.Split(new[] { "<contextMenus>" }, StringSplitOptions.RemoveEmptyEntries)[0] + "</customUI>" : ribbonXml;
        }
    }
}
