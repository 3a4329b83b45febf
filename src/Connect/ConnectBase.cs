/*
 * Holds what the Word, Excel and PowerPoint connect classes share: the Office version, the
 * AddinManager, and a map from control id to translated text. The ribbon callbacks look up labels
 * and tips in that map, falling back to the id itself or to an empty string. The other callbacks
 * return neutral defaults for subclasses to override. Subclasses must set AddinManager before
 * InitOfficeSettings, OnAction or CloseApp runs, and must fill the map before the ribbon asks for
 * labels. RibbonUi is set by OnLoadRibbonUI.
 */
using System.Collections.Generic;
using System.Drawing;
using Microsoft.Win32;
using NetOffice.OfficeApi;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.Enums;

namespace Welvitor.OfficeAddin.Net.Connect
{
    /// <summary>
    /// What the Connect classes of Excel, Word and PowerPoint share: the application's version, the manager,
    /// the translated strings and the callbacks that the ribbon XML names.
    /// </summary>
    public abstract class ConnectBase
    {
        /// <summary>
        /// These are control ids as the ribbon callbacks receive them, and they are the keys of
        /// mapStrings.
        /// </summary>
        private const string TabId = "Welvitor_Tab";
        private const string CreatePdfGroupId = "Welvitor_CreatePDF_Group";
        private const string SettingsButtonId = "Settings_Button";
        /// <summary>
        /// The "_Description" suffix is what lets GetSupertip find this text for SettingsButtonId.
        /// </summary>
        private const string SettingsButtonDescriptionId = "Settings_Button_Description";
        private const string ButtonCreatePDFFromTextSelectedDescriptionId = "Button_CreatePDFFromTextSelected_Description";

        /// <summary>
        /// Maps a control id to its label; the tip for a control is stored under the id plus
        /// "_Description".
        /// </summary>
        protected readonly Dictionary<string, string> mapStrings = new Dictionary<string, string>();

        public OfficeVersion ApplicationVersion { get; protected set; }

        public AddinManagerBase AddinManager { get; protected set; }

        /// <summary>
        /// Stays null until OnLoadRibbonUI has run.
        /// </summary>
        public IRibbonUI RibbonUi { get; private set; }

        #region Ribbon callbacks

        public void OnLoadRibbonUI(IRibbonUI ribbonUi)
        {
            Logger.LogStack(Logger.Level.Debug, ribbonUi);
            RibbonUi = ribbonUi;
        }

        public string GetLabel(IRibbonControl control)
        {
            string label;
            // An id with no entry shows the id itself as its label.
            return mapStrings.TryGetValue(control.Id, out label) ? label : control.Id;
        }

        public virtual void OnAction(IRibbonControl control)
        {
            if (control.Id == SettingsButtonId)
            {
                // The settings dialog is modal, so the Invalidate call below runs only after it
                // closes. That call makes the ribbon query every callback again and show the
                // changed settings. It throws NullReferenceException if OnLoadRibbonUI never ran.
                AddinManager.ShowAdvancedSettingsDialog();
                RibbonUi.Invalidate();
            }
            else
            {
                // Every other id is only logged.
                Logger.Log(Logger.Level.Debug, "No action for control {0}", control.Id);
            }
        }

        public virtual void CheckBoxAction(IRibbonControl control, bool pressed)
        {
            Logger.Log(Logger.Level.Debug, "No check box {0}", control.Id);
        }

        public virtual bool GetPressed(IRibbonControl control)
        {
            return false;
        }

        public virtual void DropDownAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            Logger.Log(Logger.Level.Debug, "No drop-down {0}", control.Id);
        }

        public virtual Bitmap UpdateImage(IRibbonControl control)
        {
            return null;
        }

        public virtual string GetSupertip(IRibbonControl control)
        {
            string supertip;
            // A control with no description entry gets an empty tip.
            return mapStrings.TryGetValue(control.Id + "_Description", out supertip) ? supertip : string.Empty;
        }

        public virtual int GetItemCount(IRibbonControl control)
        {
            return 0;
        }

        public virtual string GetItemLabel(IRibbonControl control, int index)
        {
            return string.Empty;
        }

        public virtual string GetItemID(IRibbonControl control, int index)
        {
            return string.Empty;
        }

        public virtual string GetSelectedItemID(IRibbonControl control)
        {
            return string.Empty;
        }

        /// <summary>
        /// By default, every control is enabled.
        /// </summary>
        public virtual bool GetEnabled(IRibbonControl control)
        {
            return true;
        }

        /// <summary>
        /// By default, every control is visible.
        /// </summary>
        public virtual bool GetVisible(IRibbonControl control)
        {
            return true;
        }

        #endregion

        protected virtual void FillStringMap()
        {
            mapStrings[TabId] = UI.Properties.strings.Menu_Welvitor;
            mapStrings[CreatePdfGroupId] = UI.Properties.strings.Button_CreatePDF;
            mapStrings[SettingsButtonId] = UI.Properties.strings.Menu_Settings;
            mapStrings[SettingsButtonDescriptionId] = UI.Properties.strings.Menu_Settings_Description;
            // Stored under the "_Description" key, so GetSupertip returns it for the control
            // "Button_CreatePDFFromTextSelected".
            mapStrings[ButtonCreatePDFFromTextSelectedDescriptionId] = UI.Properties.strings.Button_CreatePDFFromTextSelected_Description;
        }

        protected virtual void StartUpApp()
        {
            Logger.LogStack(Logger.Level.Debug);
        }

        /// <summary>Saves the settings.</summary>
        protected virtual void CloseApp()
        {
            // Overwrites the settings file of this application's settings type.
            AddinManager.SettingsCreatePDF.Save();
        }

        /// <summary>Loads the application's saved settings.</summary>
        protected void InitOfficeSettings()
        {
            // Replaces the settings with those read from file, or keeps the current ones when
            // there is no file. This must run after a subclass has set AddinManager, or it throws
            // NullReferenceException.
            AddinManager.SettingsCreatePDF = AddinManager.SettingsCreatePDF.Load();
        }

        /// <summary>Makes the add-in reachable from Office's COMAddIn object.</summary>
        protected void InitExternalAddinObject(object addInInst, object addinObject)
        {
            // Sets the COMAddIn object's Object property, which makes the given object available
            // to other programs through Office's COM add-in list.
            new COMAddIn(null, addInInst).Object = addinObject;
        }

        /// <summary>Writes the current user's Office add-in key.</summary>
        protected static void RegisterAddin(string keyName)
        {
            // CreateSubKey opens the key if it already exists, so registering again simply
            // overwrites the values.
            using (var key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                // A LoadBehavior of 3 tells Office to load the add-in at startup.
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                key.SetValue("FriendlyName", UI.Properties.strings.AddinFriendlyName);
                key.SetValue("Description", UI.Properties.strings.AddinDescription);
            }
        }

        protected static void UnregisterAddin(string keyName)
        {
            // With false, a missing key throws no exception; a key that still has subkeys makes
            // DeleteSubKey throw InvalidOperationException.
            Registry.CurrentUser.DeleteSubKey(keyName, false);
        }
    }
}
