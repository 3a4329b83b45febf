/*
 * Connects a PDF-creation add-in to PowerPoint through the COM add-in interfaces and answers the
 * ribbon callbacks for its buttons, checkboxes and slide-layout combo box. OnConnection wraps the
 * host application, works out the Office major version, loads localized strings and creates the
 * PowerPoint add-in manager. OnStartupComplete then starts the shared add-in logic and builds a
 * classic menu on hosts older than Office 2007. The ribbon callbacks read and write the manager's
 * SettingsCreatePDF, which is cast to SettingsPowerPoint for slide-specific options, and they
 * invalidate controls so later image and supertip callbacks see the changes. Shutdown runs
 * CloseApp, which also disposes the application wrapper.
 */
namespace Welvitor.OfficeAddin.Net.Connect {
    using NetOffice.PowerPointApi.Enums;
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using NetOffice.OfficeApi;
    using NetOffice.PowerPointApi;
    using Application = NetOffice.PowerPointApi.Application;
    using Extensibility;

    using Welvitor.OfficeAddin.Net.AddinManager;
    using Welvitor.OfficeAddin.Net.ClassicUI;
    using Welvitor.OfficeAddin.Net.Common.Enums;
    using Welvitor.OfficeAddin.Net.Common.PDFSettings;
    using Welvitor.OfficeAddin.Net.Common.Utils;
    using Welvitor.OfficeAddin.Net.UI.Properties;
    using Welvitor.OfficeAddin.Net.Utils;


    /// <summary>
    /// Implementation for PowerPoint connect class
    /// </summary>
    [ComVisible(true)]
    [Guid("25C97994-33D9-4D3C-8503-C6EB9891BF94")]
    [ProgId("WelvitorPDFProfessional.MSPowerPointAddin13")]
    public class ConnectPowerPoint : ConnectBase, IDTExtensibility2, IRibbonExtensibility {
        #region - Fields -

        /// <summary>
        /// String, which represents registry path to the addin values.
        /// </summary>
        private const string AddinOfficeRegistryKey = @"Software\Microsoft\Office\PowerPoint\AddIns\";

        /// <summary>
        /// String, which represents the program ID.
        /// </summary>
        public const string ProdId = "WelvitorPDFProfessional.MSPowerPointAddin13";

        /// <summary>
        /// Classic (pre-ribbon) user interface.
        /// </summary>
        private ClassicUIPowerPoint classicUI;
        #endregion

        #region - Constants -

        /// <summary>
        /// The ribbon XML file name.
        /// </summary>
        private const string RibbonUIXml = "RibbonPowerPoint.xml";

        /// <summary>
        /// The 2007 and below ribbon XML schema.
        /// </summary>
        private const string Office2007AndBelowSchema = @"http://schemas.microsoft.com/office/2006/01/customui";

        /// <summary>
        /// The 2010 and above ribbon XML schema.
        /// </summary>
        private const string Office2010AndAboveSchema = @"http://schemas.microsoft.com/office/2009/07/customui";

        /// <summary>
        /// These ids are compared with IRibbonControl.Id in the action and state callbacks and are
        /// also the keys FillStringMap writes into mapStrings, so an id renamed here must be
        /// renamed in both places.
        /// </summary>
        private const string ButtonCreatePdfId = "Button_CreatePDF";
        private const string ButtonCreatePdfDescriptionId = "Button_CreatePDF_Description";
        private const string ButtonCreatePDFFromTextSelectedId = "Button_CreatePDFFromTextSelected";
        private const string ContextMenuTextCreatePDFFromSelectedTextId = "ContextMenuTextCreatePDFFromSelectedText";
        private const string ButtonCreatePDFAndEmailId = "Button_CreatePDFAndEmail";
        private const string ButtonCreatePDFAndEmailDescriptionId = "Button_CreatePDFAndEmail_Description";
        private const string PowerPointSettingsGroupId = "PowerPoint_Settings_Group";
        private const string PowerPointSettingsLinksCheckboxId = "Office_Settings_Links_CheckBox";
        private const string PowerPointSettingsLinksCheckboxDescriptionId = "Office_Settings_Links_CheckBox_Description";
        private const string PowerPointSettingsAddBookmarksCheckBoxId = "PowerPoint_Settings_AddBookmarks_CheckBox";
        private const string PowerPointSettingsAddBookmarksCheckBoxDescriptionId = "PowerPoint_Settings_AddBookmarks_CheckBox_Description";
        private const string PowerPointSettingsFrameSlidesCheckBoxId = "PowerPoint_Settings_FrameSlides_CheckBox";
        private const string PowerPointSettingsFrameSlidesCheckBoxDescriptionId = "PowerPoint_Settings_FrameSlides_CheckBox_Description";
        private const string PowerPointSettingsLayoutComboBoxId = "PowerPoint_Settings_Layout_ComboBox";
        private const string PowerPointSettingsLayoutComboBoxDescriptionId = "PowerPoint_Settings_Layout_ComboBox_Description";
        #endregion


        #region - Properties -

        /// <summary>
        /// PowerPoint Application
        /// </summary>
        public Application PowerPointApplication { get; private set; }
        #endregion


        #region - IDTExtensibility2 Implementation  -

        /// <summary>
        /// Fires when the add-in is connected
        /// </summary>
        void IDTExtensibility2.OnConnection(Object Application, ext_ConnectMode ConnectMode, Object AddInInst, ref Array custom) {
            // Logs the raw connection arguments at debug level before anything else runs, so they
            // are recorded even if the setup below fails.
            Logger.LogStack(Logger.Level.Debug, Application, ConnectMode, AddInInst, custom);
            try {
                // Wraps the COM application object that PowerPoint passes in with a NetOffice
                // Application; every later host call and the Dispose in CloseApp go through this
                // wrapper.
                this.PowerPointApplication = new Application(null, Application);
                Logger.Log(Logger.Level.Debug, "PowerPoint NetOffice object: {0}", this.PowerPointApplication);
                int versionNumber;
                // Takes the text before the first dot of the host version, so "16.0" yields 16; if
                // that text is not a number, TryParse leaves versionNumber at 0.
                Int32.TryParse(this.PowerPointApplication.Version.Split('.')[0], out versionNumber);
                // The major number is cast straight to OfficeVersion, and GetCustomUI and
                // OnStartupComplete compare against this value to choose the ribbon schema and
                // whether to build the classic menu.
                ApplicationVersion = (OfficeVersion)versionNumber;
                Logger.Log(Logger.Level.Debug, "PowerPoint NetOffice parsed version: {0}", ApplicationVersion);

                // The culture is set before FillStringMap runs, because the map copies resource
                // strings and so keeps whichever language strings.Culture names at that moment.
                CultureHelper.InitializeCulture();
                strings.Culture = CultureHelper.currentCulture;
                FillStringMap();

                // Set up needed members
                this.AddinManager = new AddinManagerPowerPoint(this);
                // Runs after the add-in manager is assigned on the line above, so it follows the
                // manager's creation.
                InitOfficeSettings();
                InitExternalAddinObject(AddInInst, this);
                Logger.Log(Logger.Level.Debug, "PowerPoint's OnConnection has completed successfully.");
            }
            catch (Exception ex) {
                // The error text is the generic message, a blank line, then the exception message;
                // the exception is shown and logged but not rethrown, so PowerPoint goes on
                // loading.
                string friendlyMessage = string.Format("{0}{1}{1}{2}", strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(friendlyMessage, strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Fires when the add-in is disconnected
        /// </summary>
        void IDTExtensibility2.OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom) {
            // Only logs; releasing resources happens in OnBeginShutdown and OnClose through
            // CloseApp.
            Logger.LogStack(Logger.Level.Debug, RemoveMode, custom);
        }


        /// <summary>
        /// Fires when the add-in have finish loading.
        /// </summary>
        void IDTExtensibility2.OnStartupComplete(ref Array custom) {
            Logger.LogStack();
            try {
                // Shared startup runs first, and the classic menu is built only when the parsed
                // version is below Office 2007, because those hosts never call GetCustomUI.
                StartUpApp();
                if (this.ApplicationVersion < OfficeVersion.Office2007) {
                    this.classicUI = new ClassicUIPowerPoint(this);
                    this.classicUI.SetupClassicGui();
                }
            }
            catch (Exception ex) {
                // Prefers the inner exception's message when it exists and is not empty, since the
                // outer exception may only wrap the real cause; otherwise the outer message is
                // used.
                string message = ex.InnerException == null || string.IsNullOrEmpty(ex.InnerException.Message) ? ex.Message : ex.InnerException.Message;
                string friendlyMessage = string.Format("{0}{1}{1}{2}", strings.Msg_Error_ErrorOccured, Environment.NewLine, message);
                MessageBox.Show(friendlyMessage, strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Fires when user adds or remove PowerPoint add-ins.
        /// </summary>
        void IDTExtensibility2.OnAddInsUpdate(ref Array custom) {
            // Only logs; a change to the list of loaded add-ins needs no action here.
            Logger.LogStack();
        }


        /// <summary>
        /// Fires when PowerPoint is beginning a shutdown.
        /// </summary>
        void IDTExtensibility2.OnBeginShutdown(ref Array custom) {
            Logger.LogStack();
            // Releases the add-in's objects while the host is still running, through the same
            // CloseApp path that OnClose uses.
            CloseApp();
        }
        #endregion


        #region - IRibbonExtensibility Implementation -

        /// <summary>
        /// Supply the PowerPoint with the Ribbon XML.
        /// </summary>
        /// <param name="RibbonID">Ribbon identifier</param>
        /// <returns>Ribbon xml.</returns>
        public string GetCustomUI(string RibbonID) {
            Logger.LogStack(Logger.Level.Debug, RibbonID);
            try {
                // Reads the ribbon markup from the embedded resource
                // ".UIResources.Ribbon.RibbonPowerPoint.xml"; the markup is written against the
                // 2009 customUI schema.
                var xmlResource = Utilities.ReadString(@".UIResources.Ribbon." + ConnectPowerPoint.RibbonUIXml);
                // Office 2010 and later take the markup as it is; older hosts get it rewritten by
                // DowngradeRibbonXmlTo2007 to the 2006 schema without context menus.
                return this.ApplicationVersion >= OfficeVersion.Office2010 ? xmlResource : DowngradeRibbonXmlTo2007(xmlResource);
            }
            catch (Exception ex) {
                string friendlyMessage = string.Format("{0}{1}{1}{2}", strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(friendlyMessage, strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
                // Returning an empty string after reporting the error means no custom ribbon
                // markup is supplied for this ribbon id.
                return string.Empty;
            }
        }
        #endregion

        #region - COM Registration -

        /// <summary>
        /// This method is fired when COM register process is in execution.
        /// </summary>
        /// <param name="type">Type of this class</param>
        [ComRegisterFunction]
        public static void RegisterFunction(Type type) {
            // The key is the AddIns path plus the ProgId, giving
            // "Software\Microsoft\Office\PowerPoint\AddIns\WelvitorPDFProfessional.MSPowerPointAddin13";
            // this runs during COM registration of the assembly.
            RegisterAddin(AddinOfficeRegistryKey + ProdId);
        }


        /// <summary>
        /// This method is fired when COM unregister process is in execution.
        /// </summary>
        /// <param name="type">Type of this class</param>
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type type) {
            // Removes the same key that RegisterFunction builds, so both must use the same path
            // and ProgId.
            UnregisterAddin(AddinOfficeRegistryKey + ProdId);
        }
        #endregion


        #region - Handler -

        /// <summary>
        /// Fires on close of PowerPoint
        /// </summary>
        private void OnClose() {
            // Goes through the same CloseApp path as OnBeginShutdown.
            Logger.LogStack();
            CloseApp();
        }
        #endregion


        #region - Fire Actions - 

        /// <summary>
        /// Fires when a control is activated or clicked. 
        /// </summary>
        /// <param name="control">The control.</param>
        public override void OnAction(IRibbonControl control) {
            // Dispatches on the clicked control's id; ids not handled here are passed to the base
            // class.
            Logger.LogStack(Logger.Level.Debug, control);
            try {
                switch (control.Id) {
                    case ButtonCreatePdfId:
                        // Sets the source to the open presentation before starting the conversion,
                        // because the add-in manager's settings keep the source chosen by the
                        // previous action.
                        this.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.OpenDocument;
                        this.AddinManager.CreatePDF();
                        break;
                    // The ribbon button and the context-menu entry share one case, so both convert
                    // the current text selection.
                    case ButtonCreatePDFFromTextSelectedId:
                    case ContextMenuTextCreatePDFFromSelectedTextId:
                        this.AddinManager.SettingsCreatePDF.PDFDataSource = PDFDataSource.SelectedText;
                        // Invalidating the Create PDF button makes PowerPoint call UpdateImage and
                        // GetSupertip for it again, and both of those choose their result from
                        // PDFDataSource, which was just set to SelectedText.
                        this.RibbonUi.InvalidateControl(ButtonCreatePdfId);
                        this.AddinManager.CreatePDF();
                        break;
                    case ButtonCreatePDFAndEmailId:
                        // Creates the PDF and attaches it to an e-mail in one call on the add-in
                        // manager; PDFDataSource is not changed on this path.
                        this.AddinManager.CreatePDFAndAttach();
                        break;
                    default:
                        base.OnAction(control);
                        break;
                }
            }
            catch (Exception ex) {
                // Errors are shown to the user and logged, not rethrown, so a failed conversion
                // does not break the ribbon callback.
                string friendlyMessage = string.Format("{0}{1}{1}{2}", strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(friendlyMessage, strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Check box action.
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <param name="pressed">Pressed status</param>
        public override void CheckBoxAction(IRibbonControl control, bool pressed) {
            // Each checkbox writes its pressed state straight into the shared settings object;
            // AddBookmarks and FrameSlides need the settings cast to SettingsPowerPoint, while
            // ConvertLinks is on the base settings type.
            try {
                switch (control.Id) {
                    case PowerPointSettingsLinksCheckboxId:
                        this.AddinManager.SettingsCreatePDF.ConvertLinks = pressed;
                        break;
                    case PowerPointSettingsAddBookmarksCheckBoxId:
                        ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).AddBookmarks = pressed;
                        break;
                    case PowerPointSettingsFrameSlidesCheckBoxId:
                        ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).FrameSlides = pressed;
                        break;
                    default:
                        // Checkbox ids not handled here go to the base class, and the invalidation
                        // below still runs for them.
                        base.CheckBoxAction(control, pressed);
                        break;
                }
                // Needed in case of classic menu toggle buttons
                // to make sure their state is synchronized with checkboxes'
                this.RibbonUi.InvalidateControl(control.Id);
            }
            catch (Exception ex) {
                // Failures are only logged; the checkbox keeps whatever state PowerPoint shows and
                // the settings may not have changed.
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }


        /// <summary>
        /// Returns the pressed state of a control.
        /// </summary>
        /// <param name="control">Ribbon control.</param>
        public override bool GetPressed(IRibbonControl control) {
            // Reads the same settings fields that CheckBoxAction writes, so after an invalidation
            // the checkbox shows the stored value.
            try {
                switch (control.Id) {
                    case PowerPointSettingsLinksCheckboxId:
                        return this.AddinManager.SettingsCreatePDF.ConvertLinks;
                    case PowerPointSettingsAddBookmarksCheckBoxId:
                        return ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).AddBookmarks;
                    case PowerPointSettingsFrameSlidesCheckBoxId:
                        return ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).FrameSlides;
                    default:
                        return base.GetPressed(control);
                }
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            // Reached only when an exception was caught, so a control whose state could not be
            // read shows as unpressed.
            return false;
        }




        /// <summary>
        /// Invokes an action on a control by ID.
        /// </summary>
        /// <param name="control">Ribbon control.</param>
        /// <param name="selectedId">Selected id.</param>
        /// <param name="selectedIndex">Selected index.</param>
        public override void DropDownAction(IRibbonControl control, string selectedId, int selectedIndex) {
            try {
                // EndsWith rather than equality, so any control id ending in the layout combo box
                // id is handled here; GetItemCount, GetItemLabel, GetItemID and GetSelectedItemID
                // use the same test.
                if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId)) {
                    ((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).SlidesLayout = (enSlidesLayout)selectedIndex;
                }
                else {
                    // Other drop-downs are handled by the base class.
                    base.DropDownAction(control, selectedId, selectedIndex);
                }
            }
            catch (Exception ex) {
                // Failures are only logged, so the stored layout stays unchanged.
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }
        #endregion


        #region - Update Ribbon UI -

        /// <summary>
        /// Set ribbon element image.
        /// </summary>
        /// <param name="control">Ribbon control.</param>
        /// <returns>The image.</returns>
        public override Bitmap UpdateImage(IRibbonControl control) {
            // This image is the default: it is used for every control except the Create PDF
            // button, and for that button when its source matches none of the cases below, such as
            // OpenDocument.
            string imageName = "create_pdf_from_email.png";
            try {
                switch (control.Id) {
                    case ButtonCreatePdfId:
                        // The Create PDF button's icon follows the current data source; with
                        // SelectedText, for example, the file read is
                        // "create_pdf_from_selected_text.png".
                        switch (this.AddinManager.SettingsCreatePDF.PDFDataSource) {
                            case PDFDataSource.FolderName:
                                imageName = "create_pdf_from_folder.png";
                                break;
                            case PDFDataSource.SelectedText:
                                imageName = "create_pdf_from_selected_text.png";
                                break;
                            case PDFDataSource.Attachments:
                                imageName = "create_pdf_from_attachments.png";
                                break;
                        }
                        break;
                }
                // Every image comes from the embedded resources under ".UIResources.Ribbon."
                // followed by the chosen file name.
                return ImageUtilities.ReadBitmap(@".UIResources.Ribbon." + imageName);
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            // Null is returned only when reading or choosing the image threw.
            return null;
        }


        /// <summary>
        /// Supertip callback
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <returns>Supertip string</returns>
        public override string GetSupertip(IRibbonControl control) {
            try {
                // Starts from the base class supertip, so this override only ever adds text to it.
                string strSupertip = base.GetSupertip(control);
                switch (control.Id) {
                    case ButtonCreatePdfId:
                        switch (this.AddinManager.SettingsCreatePDF.PDFDataSource) {
                            case PDFDataSource.SelectedText:
                                // While the source is the selected text, the localized "from
                                // selected text" string is appended directly to the base supertip
                                // with no separator.
                                return strSupertip + mapStrings[ConnectPowerPoint.ButtonCreatePDFFromTextSelectedId];
                        }
                        return strSupertip;
                    default:
                        return strSupertip;
                }
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
                // On failure the control gets an empty supertip instead of an error.
                return string.Empty;
            }
        }


        /// <summary>
        /// Returns the number of items in a dynamic menu.
        /// </summary>
        /// <param name="control">Ribbon control.</param>
        /// <returns>Count of items</returns>
        public override int GetItemCount(IRibbonControl control) {
            // Stays 0 if the base call throws, so the menu then shows no items.
            int itemsCount = 0;
            try {
                if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId)) {
                    // Four items, matching cases 0 to 3 in GetItemLabel; a new layout needs both
                    // counts changed, and the enSlidesLayout cast in DropDownAction must keep the
                    // same order.
                    itemsCount = 4;
                }
                else {
                    itemsCount = base.GetItemCount(control);
                }
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return itemsCount;
        }


        /// <summary>
        /// Returns the labels for each item in a dynamic menu.
        /// </summary>
        /// <param name="control">Ribbon control.</param>
        /// <param name="index">Item index</param>
        /// <returns>String label for index item</returns>
        public override string GetItemLabel(IRibbonControl control, int index) {
            // An index outside 0 to 3 matches no case and leaves the label empty.
            string label = string.Empty;
            try {
                if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId)) {
                    // The position in this list is the value that DropDownAction casts to
                    // enSlidesLayout, so index 3 (Notes) is stored as layout value 3.
                    switch (index) {
                        case 0:
                            label = strings.PowerPoint_Settings_Layout_SingleSlides;
                            break;
                        case 1:
                            label = strings.PowerPoint_Settings_Layout_TwoSlideHandouts;
                            break;
                        case 2:
                            label = strings.PowerPoint_Settings_Layout_SixSlideHandouts;
                            break;
                        case 3:
                            label = strings.PowerPoint_Settings_Layout_Notes;
                            break;
                    }
                }
                else {
                    // Labels for other dynamic menus come from the base class.
                    label = base.GetItemLabel(control, index);
                }
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return label;
        }


        /// <summary>
        /// Returns the unique IDs for each item in a dynamic menu.
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <param name="index">Item index</param>
        /// <returns>String ID for index item</returns>
        public override string GetItemID(IRibbonControl control, int index) {
            string itemId = string.Empty;
            try {
                if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId)) {
                    // Item ids are the combo box id followed by the index, so index 2 gives
                    // "PowerPoint_Settings_Layout_ComboBox2"; GetSelectedItemID builds the same
                    // form to mark the selection.
                    itemId = PowerPointSettingsLayoutComboBoxId + index.ToString();
                }
                else {
                    // Ids for other dynamic menus come from the base class.
                    itemId = base.GetItemID(control, index);
                }
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
            return itemId;
        }


        /// <summary>
        /// Returns the IDs of the selected items in a dynamic menu.
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <returns>String ID of selected item</returns>
        public override string GetSelectedItemID(IRibbonControl control) {
            try {
                // Turns the stored layout into its integer text with the invariant culture, so the
                // id does not depend on the user's number format; this is done before the id test,
                // so it runs for every control.
                string selectedItemID = ((int)((SettingsPowerPoint)this.AddinManager.SettingsCreatePDF).SlidesLayout).ToString(CultureInfo.InvariantCulture);
                if (control.Id.EndsWith(PowerPointSettingsLayoutComboBoxId)) {
                    // With a stored layout value of 1, this returns
                    // "PowerPoint_Settings_Layout_ComboBox1", the same id GetItemID gave item 1,
                    // so the combo box shows that item as selected.
                    return PowerPointSettingsLayoutComboBoxId + selectedItemID;
                }
                return base.GetSelectedItemID(control);
            }
            catch (Exception ex) {
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
                // If the settings could not be read or cast, no item is marked as selected.
                return string.Empty;
            }
        }


        /// <summary>
        /// Retrieves the indicator defining whether some control is enabled or not
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <returns>Is enabled</returns>
        public override bool GetEnabled(IRibbonControl control) {
            // Every control is reported enabled, whatever its id or the current settings.
            return true;
        }


        /// <summary>
        /// Returns the visibility status of a control
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <returns>Is visible</returns>
        public override bool GetVisible(IRibbonControl control) {
            // Visibility is left entirely to the base class.
            return base.GetVisible(control);
        }
        #endregion


        #region - Protected Methods -

        /// <summary>
        /// Fills map with strings in different languages.
        /// </summary>
        protected override void FillStringMap() {
            Logger.LogStack();
            // The base entries are filled first, so the assignments below can add PowerPoint keys
            // or overwrite base keys that share an id.
            base.FillStringMap();

            // Create PDF group
            mapStrings[ButtonCreatePdfId] = strings.Button_CreatePDF;
            // Description entries use their own ids, so a control's label and its description are
            // stored separately in the map.
            mapStrings[ButtonCreatePdfDescriptionId] = strings.Button_CreatePDF_Description;
            mapStrings[ButtonCreatePDFFromTextSelectedId] = strings.Button_CreatePDFFromTextSelected;
            // The context-menu entry reuses two resource strings joined by a space instead of
            // having its own resource text.
            mapStrings[ContextMenuTextCreatePDFFromSelectedTextId] = strings.Button_CreatePDF + " " + strings.Button_CreatePDFFromTextSelected;

            // Create PDF and email group
            mapStrings[ButtonCreatePDFAndEmailId] = strings.Button_CreatePDFAndEmail;
            // The e-mail button's label and description are both read from resources, so they
            // follow the culture set in OnConnection.
            mapStrings[ButtonCreatePDFAndEmailDescriptionId] = strings.Button_CreatePDFAndEmail_Description;

            // Settings
            mapStrings[PowerPointSettingsGroupId] = strings.PowerPoint_Settings_Group;
            // The links checkbox uses the shared Office resource strings, though its id is
            // declared in this class.
            mapStrings[PowerPointSettingsLinksCheckboxId] = strings.Office_Settings_Links_CheckBox;
            mapStrings[PowerPointSettingsLinksCheckboxDescriptionId] = strings.Office_Settings_Links_CheckBox_Description;
            mapStrings[PowerPointSettingsAddBookmarksCheckBoxId] = strings.PowerPoint_Settings_AddBookmarks_CheckBox;
            mapStrings[PowerPointSettingsAddBookmarksCheckBoxDescriptionId] = strings.PowerPoint_Settings_AddBookmarks_CheckBox_Description;
            mapStrings[PowerPointSettingsFrameSlidesCheckBoxId] = strings.PowerPoint_Settings_FrameSlides_CheckBox;
            mapStrings[PowerPointSettingsFrameSlidesCheckBoxDescriptionId] = strings.PowerPoint_Settings_FrameSlides_CheckBox_Description;
            // The layout combo box label is stored under its own id; its item labels come from
            // GetItemLabel instead.
            mapStrings[PowerPointSettingsLayoutComboBoxId] = strings.PowerPoint_Settings_Layout_ComboBox;
            mapStrings[PowerPointSettingsLayoutComboBoxDescriptionId] = strings.PowerPoint_Settings_Layout_ComboBox_Description;

            // Logged at debug level, so a log without this line shows that filling the map stopped
            // partway.
            Logger.Log(Logger.Level.Debug, "FillStringMap completed");
        }


        /// <summary>
        /// Fires when the add-in have to prepare objects loading.
        /// </summary>
        protected override void StartUpApp() {
            // Adds nothing to the base startup; OnStartupComplete calls it before building the
            // classic menu.
            base.StartUpApp();
        }


        /// <summary>
        /// Fires when the add-in is closed.
        /// </summary>
        protected override void CloseApp() {
            Logger.LogStack();
            try {
                // Base cleanup runs first and the wrapper is disposed after it, so the base
                // cleanup still runs while the application wrapper is alive.
                base.CloseApp();

                // The wrapper can be null when OnConnection threw before assigning it.
                if (null != PowerPointApplication) {
                    PowerPointApplication.Dispose();
                }
            }
            catch (Exception ex) {
                // Cleanup errors are shown and logged but not rethrown, so PowerPoint's shutdown
                // continues.
                string friendlyMessage = string.Format("{0}{1}{1}{2}", strings.Msg_Error_ErrorOccured, Environment.NewLine, ex.Message);
                MessageBox.Show(friendlyMessage, strings.AddinFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log(Logger.Level.Error, "Exception: {0}", ex.ToString());
            }
        }
        #endregion


        #region - Private Methods -
        /// <summary>
        /// Makes ribbon markup written for the 2009 schema loadable by Office 2007 by swapping in
        /// the 2006 namespace and dropping the context-menu section that follows.
        /// </summary>
        private string DowngradeRibbonXmlTo2007(string ribbonXml) {
            Logger.LogStack(Logger.Level.Debug, ribbonXml);
            // Every occurrence of the 2009 namespace is replaced, so the root customUI element and
            // any other use of it now point at the 2006 namespace.
            ribbonXml = ribbonXml.Replace(ConnectPowerPoint.Office2010AndAboveSchema, ConnectPowerPoint.Office2007AndBelowSchema);
            // When context menus exist, only the text before the first "<contextMenus>" is kept
            // and "</customUI>" is appended to close the root again; for example
            // "<customUI><ribbon/><contextMenus>...</contextMenus></customUI>" becomes
            // "<customUI><ribbon/></customUI>", so anything after that tag is lost.
            return ribbonXml.Contains("<contextMenus>") ? ribbonXml.Split(new string[] { "<contextMenus>" }, StringSplitOptions.RemoveEmptyEntries)[0] + "</customUI>" : ribbonXml;
        }
        #endregion
    }
}
