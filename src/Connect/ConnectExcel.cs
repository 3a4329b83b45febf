/*
 * Acts as the COM-registered Excel add-in: Excel calls the IDTExtensibility2 lifecycle methods,
 * and the Ribbon calls the GetCustomUI and control callbacks. OnConnection wraps the host object
 * in a NetOffice Application and reads the major version into ApplicationVersion. It then sets the
 * UI culture, fills the translated string map, creates the AddinManagerExcel and initialises
 * settings. OnStartupComplete runs the base start-up and, on versions below Office 2007, builds
 * the classic menu UI instead of relying on the Ribbon. Excel-specific control IDs are handled
 * here against AddinManager.SettingsCreatePDF, cast to SettingsExcel where needed, and any other
 * ID goes to the ConnectBase override. Every callback dereferences AddinManager, so it depends on
 * OnConnection having completed; failures are caught and logged rather than passed back to Excel.
 */
namespace Welvitor.OfficeAddin.Net.Connect
{
    using System;
    using System.Drawing;
    using System.Diagnostics;
    using System.Security.Principal;
    using System.Windows.Forms;
    using Extensibility;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using NetOffice;
    using NetOffice.ExcelApi.Enums;
    using Welvitor.OfficeAddin.Net.Common.Utils;
    using NetOffice.ExcelApi;
    using Welvitor.OfficeAddin.Net.Utils;
    using Welvitor.OfficeAddin.Net.ClassicUI;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.AddinManager;
    using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;

    #region ProgID
    ///<summary>
    /// Connect Excel Addin 
    ///</summary>
    [ComVisible(true), ProgId("WelvitorPDFProfessional.MSExcelAddin13")]
    [Guid("D18A5A71-C366-4E36-8F0A-12888F4086F1")]
    public class ConnectExcel : Welvitor.OfficeAddin.Net.Connect.ConnectBase, Extensibility.IDTExtensibility2, NetOffice.OfficeApi.IRibbonExtensibility
    {
        #region Constants

        /// <summary>
        /// Prefix for the add-in's registry key; the register and unregister functions append
        /// ProdId to it.
        /// </summary>
        private const string AddinOfficeRegistryKey = "Software\\Microsoft\\Office\\Excel\\AddIns\\";
        /// <summary>
        /// Kept equal to the ProgId attribute on the class, because it also names the registry
        /// subkey that the register and unregister functions use.
        /// </summary>
        public const string ProdId = "WelvitorPDFProfessional.MSExcelAddin13";
        private const string RibbonUIXml = "RibbonExcel.xml";
        /// <summary>
        /// DowngradeRibbonXmlTo2007 swaps the newer customUI namespace for this one when the host
        /// is older than Office 2010.
        /// </summary>
        private const string Office2007AndBelowSchema = "http://schemas.microsoft.com/office/2006/01/customui";
        private const string Office2010AndAboveSchema = "http://schemas.microsoft.com/office/2009/07/customui";
        private const string ButtonCreatePdfId = "Button_CreatePDF";
        private const string ButtonCreatePdfDescriptionId = "Button_CreatePDF_Description";
        private const string ButtonCreatePDFFromTextSelectedId = "Button_CreatePDFFromTextSelected";
        private const string ContextMenuTextCreatePDFFromSelectedTextId = "ContextMenuTextCreatePDFFromSelectedText";
        private const string ButtonCreatePDFAndEmailId = "Button_CreatePDFAndEmail";
        private const string ButtonCreatePDFAndEmailDescriptionId = "Button_CreatePDFAndEmail_Description";
        private const string ExcelSettingsGroupId = "Excel_Settings_Group";
        private const string ExcelSettingsLinksCheckboxId = "Office_Settings_Links_CheckBox";
        private const string ExcelSettingsLinksCheckboxDescriptionId = "Office_Settings_Links_CheckBox_Description";
        private const string ExcelSettingsSheetsToBookmarksCheckBoxId = "Excel_Settings_SheetsToBookmarks_CheckBox";
        private const string ExcelSettingsSheetsToBookmarksCheckBoxDescriptionId = "Excel_Settings_SheetsToBookmarks_CheckBox_Description";
        /// <summary>
        /// Matched with EndsWith rather than equality, and also used as the prefix of the combo box
        /// item IDs built in GetItemID and GetSelectedItemID.
        /// </summary>
        private const string ExcelSettingsIncludeComboboxId = "Excel_Settings_Include_ComboBox";
        private const string ExcelSettingsIncludeComboboxDescriptionId = "Excel_Settings_Include_ComboBox_Description";

        #endregion

        /// <summary>
        /// Only assigned in OnStartupComplete when the host is older than Office 2007; otherwise it
        /// stays null.
        /// </summary>
        private ClassicUIExcel classicUI;

        #region Properties

        /// <summary>
        /// NetOffice object for Excel application.
        /// </summary>
        public NetOffice.ExcelApi.Application ExcelApplication { get; private set; }

        #endregion

        #endregion

        #region IDTExtensibility2 Members 

        /// <summary>
        /// Sets up all the state the other callbacks read. The order matters: the culture is set
        /// before FillStringMap so the map picks up translated texts, and the manager exists before
        /// the settings and the external add-in object are initialised.
        /// </summary>
        void Extensibility.IDTExtensibility2.OnConnection(object Application, Extensibility.ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug, Application, ConnectMode, AddInInst, custom);

            try
            {
                // create the NetOffice application object
                ExcelApplication = new NetOffice.ExcelApi.Application(null, Application);

                Logger.Log(Logger.Level.Debug, "Excel NetOffice object: {0}", ExcelApplication);

                int version;
                // Takes the part before the first dot, so "16.0" gives 16, which is then cast
                // directly to OfficeVersion; if TryParse fails, version is left at 0.
                Int32.TryParse(ExcelApplication.Version.Split('.')[0], out version);
                ApplicationVersion = (OfficeVersion)version;

                Logger.Log(Logger.Level.Debug, "Excel NetOffice parsed version: {0}", ApplicationVersion);

                // get culture
                Welvitor.OfficeAddin.Net.Common.Utils.CultureHelper.InitializeCulture();
                // The resource strings read later by FillStringMap and the error dialogs follow
                // this culture.
                UI.Properties.strings.Culture = Welvitor.OfficeAddin.Net.Common.Utils.CultureHelper.currentCulture;

                // fill the internal map of translated texts wrt the current culture
                FillStringMap();

                // create an instance of the manager 
                AddinManager = new AddinManagerExcel(this);

                // Initialize the settings object.
                InitOfficeSettings();

                // Passes both the COM add-in instance and this connector to the base class.
                InitExternalAddinObject(AddInInst, this);

                Logger.Log(Logger.Level.Debug, "Excel's OnConnection has completed successfully.");
            }
            catch (System.Exception ex)
            {
                // The error is shown and logged but not rethrown, so Excel keeps the add-in loaded
                // even if setup stopped partway.
                string errorMsg = String.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(errorMsg, Welvitor.OfficeAddin.Net.UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Only logs; the Excel object is released from OnBeginShutdown through CloseApp, not here.
        /// </summary>
        void Extensibility.IDTExtensibility2.OnDisconnection(Extensibility.ext_DisconnectMode RemoveMode, ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug, RemoveMode, custom);
        }

        /// <summary>
        /// Runs after Excel has finished loading; StartUpApp goes first so the base start-up work
        /// is done before any classic menus are built.
        /// </summary>
        void Extensibility.IDTExtensibility2.OnStartupComplete(ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug);

            try
            {
                StartUpApp();

                // Hosts older than Office 2007 have no Ribbon, so the same commands are offered
                // through ClassicUIExcel menus instead.
                if (ApplicationVersion < OfficeVersion.Office2007)
                {
                    classicUI = new ClassicUIExcel(this);
                    classicUI.SetupClassicGui();
                }
            }

            catch (System.Exception ex)
            {
                // Prefers the inner exception's message when it is non-empty, so a wrapping
                // exception does not hide the real cause; otherwise the outer message is used.
                string message = (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message)) ? ex.InnerException.Message : ex.Message;
                string errorMsg = String.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, message);
                MessageBox.Show(errorMsg, Welvitor.OfficeAddin.Net.UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }

        void Extensibility.IDTExtensibility2.OnAddInsUpdate(ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug);
        }

        void Extensibility.IDTExtensibility2.OnBeginShutdown(ref Array custom)
        {
            Logger.LogStack(Logger.Level.Debug);
            // CloseApp runs the base cleanup and then disposes the NetOffice application wrapper.
            CloseApp();
        }
        #endregion

        #region IRibbonExtensibility Members

        /// <summary>
        /// Loads the embedded ribbon XML resource and returns it unchanged for Office 2010 and
        /// later, or downgraded for older hosts. If reading fails, the error is shown and an empty
        /// string is returned, which gives no custom ribbon.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            Logger.LogStack(Logger.Level.Debug, RibbonID);

            try
            {
                //load customUI xml
                string ribbonXml = Utilities.ReadString(".UIResources.Ribbon." + RibbonUIXml);
                // ApplicationVersion was set in OnConnection; if that parse failed it holds the
                // cast of 0, and this comparison decides the schema from that value.
                return (ApplicationVersion < OfficeVersion.Office2010) ? DowngradeRibbonXmlTo2007(ribbonXml) : ribbonXml;
            }
            catch (System.Exception ex)
            {
                string errorMsg = String.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(errorMsg, Welvitor.OfficeAddin.Net.UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }

            return string.Empty;

        }

        #endregion

        #region COM Registration

        [ComRegisterFunction]
        public static void RegisterFunction(Type type)
        {
            // Builds the full subkey
            // "Software\Microsoft\Office\Excel\AddIns\WelvitorPDFProfessional.MSExcelAddin13" and
            // leaves the writing to RegisterAddin.
            RegisterAddin(AddinOfficeRegistryKey + ProdId);
        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type type)
        {
            // Uses the same key string as registration so that unregistering removes exactly what
            // was added.
            UnregisterAddin(AddinOfficeRegistryKey + ProdId);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Logs the call and then performs the same cleanup as OnBeginShutdown by calling CloseApp.
        /// </summary>
        private void OnClose()
        {
            Logger.LogStack(Logger.Level.Debug);

            CloseApp();
        }
        #endregion

        #region Internal callbacks exposed to the ribbon

        /// <summary>
        /// Handles the two Excel command buttons itself and sends every other control ID to the
        /// base handler; an exception from the manager is shown to the user as well as logged.
        /// </summary>
        public override void OnAction(NetOffice.OfficeApi.IRibbonControl control)
        {
            Logger.LogStack(Logger.Level.Debug, control);

            try
            {
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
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

            catch (System.Exception ex)
            {
                string errorMsg = String.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(errorMsg, Welvitor.OfficeAddin.Net.UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Writes the checkbox state into the shared settings object and then invalidates the
        /// control so the Ribbon calls GetPressed again and shows the stored value.
        /// </summary>
        public override void CheckBoxAction(NetOffice.OfficeApi.IRibbonControl control, bool pressed)
        {
            try
            {
                switch (control.Id)
                {
                    case ExcelSettingsLinksCheckboxId:
                        AddinManager.SettingsCreatePDF.ConvertLinks = pressed;
                        break;
                    // This cast assumes the manager's settings object is a SettingsExcel; if it is
                    // not, the InvalidCastException is caught below and only logged.
                    case ExcelSettingsSheetsToBookmarksCheckBoxId:
                        ((SettingsExcel)AddinManager.SettingsCreatePDF).ConvertSheetsToBookmarks = pressed;
                        break;
                    default:
                        base.CheckBoxAction(control, pressed);
                        break;
                }

                // Runs for base-handled checkboxes too, so every checkbox is refreshed after a
                // click.
                RibbonUi.InvalidateControl(control.Id);
            }

            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Reads the same two settings that CheckBoxAction writes; on any exception the checkbox is
        /// shown unpressed.
        /// </summary>
        public override bool GetPressed(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                switch (control.Id)
                {
                    case ExcelSettingsLinksCheckboxId:
                        return AddinManager.SettingsCreatePDF.ConvertLinks;
                    case ExcelSettingsSheetsToBookmarksCheckBoxId:
                        return ((SettingsExcel)AddinManager.SettingsCreatePDF).ConvertSheetsToBookmarks;
                    default:
                        return base.GetPressed(control);
                }
            }

            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return false;
        }

        public override void DropDownAction(NetOffice.OfficeApi.IRibbonControl control, string selectedId, int selectedIndex)
        {
            try
            {
                // The item index is cast straight to SheetsLayout, so position 0, 1 and 2 in the
                // list must match the enum's integer values; GetSelectedItemID relies on the same
                // mapping in reverse.
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    ((SettingsExcel)AddinManager.SettingsCreatePDF).PrintingView = (SheetsLayout)selectedIndex;
                }

                else
                {
                    base.DropDownAction(control, selectedId, selectedIndex);
                }
            }

            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Chooses an embedded image by control ID. Only the create-PDF button varies, by
        /// PDFDataSource: FolderName, SelectedText and Attachments have their own images, and any
        /// other source or control keeps the email image. Returns null if reading the bitmap fails.
        /// </summary>
        public override Bitmap UpdateImage(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                string resourceName = "create_pdf_from_email.png";
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        switch (AddinManager.SettingsCreatePDF.PDFDataSource)
                        {
                            case PDFDataSource.FolderName:
                                resourceName = "create_pdf_from_folder.png";
                                break;
                            case PDFDataSource.SelectedText:
                                resourceName = "create_pdf_from_selected_text.png";
                                break;
                            case PDFDataSource.Attachments:
                                resourceName = "create_pdf_from_attachments.png";
                                break;
                        }
                        break;
                }

                //return the image of the corresponding ID
                return ImageUtilities.ReadBitmap(".UIResources.Ribbon." + resourceName);
            }
            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Starts from the base supertip and, for the create-PDF button when the data source is
        /// SelectedText, appends the selected-text string from mapStrings.
        /// </summary>
        public override string GetSupertip(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                string tipText = base.GetSupertip(control);
                switch (control.Id)
                {
                    case ButtonCreatePdfId:
                        switch (AddinManager.SettingsCreatePDF.PDFDataSource)
                        {
                            case PDFDataSource.SelectedText:
                                // Uses the text stored under this key by FillStringMap, so the key
                                // must have been filled before the Ribbon asks for tips.
                                return tipText + mapStrings[ButtonCreatePDFFromTextSelectedId];
                        }
                        break;
                }
                return tipText;
            }

            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns 0 if an exception occurs, which leaves the dropdown with no items.
        /// </summary>
        public override int GetItemCount(NetOffice.OfficeApi.IRibbonControl control)
        {
            int itemCount = 0;
            try
            {
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // Fixed at three to match the three cases in GetItemLabel: active sheets,
                    // workbook and selection.
                    itemCount = 3;
                }
                else
                {
                    itemCount = base.GetItemCount(control);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return itemCount;
        }

        public override string GetItemLabel(NetOffice.OfficeApi.IRibbonControl control, int index)
        {
            string itemLabel = string.Empty;
            try
            {
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // Any index other than 0, 1 or 2 leaves the label as an empty string.
                    switch (index)
                    {
                        case 0:
                            itemLabel = UI.Properties.strings.Excel_Settings_Include_ActiveSheets;
                            break;
                        case 1:
                            itemLabel = UI.Properties.strings.Excel_Settings_Include_Workbook;
                            break;
                        case 2:
                            itemLabel = UI.Properties.strings.Excel_Settings_Include_Selection;
                            break;
                    }
                }
                else
                {
                    itemLabel = base.GetItemLabel(control, index);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return itemLabel;
        }
        public override string GetItemID(NetOffice.OfficeApi.IRibbonControl control, int index)
        {
            string itemID = string.Empty;
            try
            {
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    // Item IDs are the combo box ID followed by the index, for example index 2
                    // gives "Excel_Settings_Include_ComboBox2".
                    itemID = ExcelSettingsIncludeComboboxId + index.ToString();
                }
                else
                {
                    itemID = base.GetItemID(control, index);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return itemID;
        }

        public override string GetSelectedItemID(NetOffice.OfficeApi.IRibbonControl control)
        {
            try
            {
                // Computed before the control ID is checked, so the settings access and cast run
                // for every control; if they fail, even base controls get an empty ID. With
                // PrintingView at 1 this gives "1" and the selected ID
                // "Excel_Settings_Include_ComboBox1", which matches GetItemID for index 1; the
                // invariant culture keeps the digits plain.
                string id = ((int)((SettingsExcel)AddinManager.SettingsCreatePDF).PrintingView).ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (control.Id.EndsWith(ExcelSettingsIncludeComboboxId))
                {
                    return ExcelSettingsIncludeComboboxId + id;
                }
                return base.GetSelectedItemID(control);
            }

            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Every control is reported as enabled, and the base implementation is not consulted.
        /// </summary>
        public override bool GetEnabled(NetOffice.OfficeApi.IRibbonControl control)
        {
            return true;
        }

        public override bool GetVisible(NetOffice.OfficeApi.IRibbonControl control)
        {
            Logger.LogStack(Logger.Level.Debug, control);

            try
            {
                return base.GetVisible(control);
            }

            catch (System.Exception ex)
            {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }

            // A control stays visible if the base check throws.
            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Fills the shared label and tip map by control ID; the base entries are written first and
        /// the Excel-specific keys after them, so for these keys the values set here are the ones
        /// left in the map.
        /// </summary>
        protected override void FillStringMap()
        {
            Logger.LogStack(Logger.Level.Debug);

            base.FillStringMap();

            mapStrings[ButtonCreatePdfId] = UI.Properties.strings.Button_CreatePDF;
            mapStrings[ButtonCreatePdfDescriptionId] = Welvitor.OfficeAddin.Net.UI.Properties.strings.Button_CreatePDF_Description;

            mapStrings[ButtonCreatePDFFromTextSelectedId] = UI.Properties.strings.Button_CreatePDFFromTextSelected;
            // The context-menu label joins the two button texts with a space rather than using a
            // separate resource string.
            mapStrings[ContextMenuTextCreatePDFFromSelectedTextId] = UI.Properties.strings.Button_CreatePDF + " " + UI.Properties.strings.Button_CreatePDFFromTextSelected;

            mapStrings[ButtonCreatePDFAndEmailId] = UI.Properties.strings.Button_CreatePDFAndEmail;
            mapStrings[ButtonCreatePDFAndEmailDescriptionId] = UI.Properties.strings.Button_CreatePDFAndEmail_Description;

            mapStrings[ExcelSettingsGroupId] = UI.Properties.strings.Excel_Settings_Group;
            mapStrings[ExcelSettingsLinksCheckboxId] = UI.Properties.strings.Office_Settings_Links_CheckBox;
            mapStrings[ExcelSettingsLinksCheckboxDescriptionId] = UI.Properties.strings.Office_Settings_Links_CheckBox_Description;
            mapStrings[ExcelSettingsSheetsToBookmarksCheckBoxId] = UI.Properties.strings.Excel_Settings_SheetsToBookmarks_CheckBox;
            mapStrings[ExcelSettingsSheetsToBookmarksCheckBoxDescriptionId] = UI.Properties.strings.Excel_Settings_SheetsToBookmarks_CheckBox_Description;
            mapStrings[ExcelSettingsIncludeComboboxId] = UI.Properties.strings.Excel_Settings_Include_ComboBox;
            mapStrings[ExcelSettingsIncludeComboboxDescriptionId] = UI.Properties.strings.Excel_Settings_Include_ComboBox_Description;

            Logger.Log(Logger.Level.Debug, "FillStringMap completed");
        }


        /// <summary>
        /// Adds nothing to the base start-up; it is overridden only so that OnStartupComplete can
        /// call it through this class.
        /// </summary>
        protected override void StartUpApp()
        {
            base.StartUpApp();
        }

        /// <summary>
        /// Closes the add-in and releases the Excel application object
        /// </summary>
        protected override void CloseApp()
        {
            // The base cleanup runs before the NetOffice wrapper is disposed, so any base work
            // that still touches the Excel object happens while it is valid.
            Logger.LogStack(Logger.Level.Debug);

            try
            {
                base.CloseApp();

                // ExcelApplication stays null if OnConnection failed before creating it, so the
                // null check keeps shutdown from throwing.
                if (null != ExcelApplication)
                {
                    ExcelApplication.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                string errorMsg = String.Format("{0}{1}{1}{2}", Welvitor.OfficeAddin.Net.UI.Properties.strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(errorMsg, Welvitor.OfficeAddin.Net.UI.Properties.strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }

        /// <summary>
        /// Makes the Ribbon XML loadable on hosts older than Office 2010 by switching the namespace
        /// and cutting off everything from the first "&lt;contextMenus&gt;" tag, then closing the
        /// root element again.
        /// </summary>
        private string DowngradeRibbonXmlTo2007(string ribbonXml)
        {
            Logger.LogStack(Logger.Level.Debug, ribbonXml);

            ribbonXml = ribbonXml.Replace(Office2010AndAboveSchema, Office2007AndBelowSchema);

            // For example, "<customUI
            // ...><ribbon>...</ribbon><contextMenus>...</contextMenus></customUI>" becomes
            // "<customUI ...><ribbon>...</ribbon></customUI>"; XML without that tag is returned
            // with only the namespace changed.
            return ribbonXml.Contains("<contextMenus>") ? ribbonXml.Split(new string[]{ "<contextMenus>" }, StringSplitOptions.RemoveEmptyEntries)[0] + "</customUI>" : ribbonXml;
        }
        #endregion
    }
}
