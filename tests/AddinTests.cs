/*
 * Starts the add-in in the Excel, Word and PowerPoint hosts, then checks what Office would see. It
 * checks the add-in object Office receives, the ribbon XML against the controls the host shows,
 * and the texts of those controls. Unloading must dispose the wrapped application and leave one
 * settings file. Further tests cover the Office 2007 schema, the fallback answers for a control no
 * branch knows, the default settings, and a setting that must survive a restart. Start gives a
 * host after loading; Run also plays action strings such as "check:id", "select:id=index" or
 * "click:id".
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NetOffice;
using NetOffice.OfficeApi;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Connect;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>Loading into Office, the ribbon and its settings.</summary>
    public class AddinTests : OfficeTest
    {
        [Theory]
        [InlineData("excel", "Budget.txt")]
        [InlineData("word", "Report.txt")]
        [InlineData("powerpoint", "Talk.txt")]
        public void LoadsShowsEveryControlWithItsTextsAndUnloads(string application, string document)
        {
            var host = Start(application, document);
            var connect = (ConnectBase)host.AddIn;
            // The object Office holds for the add-in must be the very connect instance, not a copy
            // or wrapper.
            Assert.Same(connect, host.COMAddIn.Object);
            Assert.Equal(OfficeVersion.Office2016, connect.ApplicationVersion);
            // Collects the id of every element at any depth of the ribbon XML; the string cast of
            // a missing attribute gives null, and the Where drops those elements.
            var ids = XDocument.Parse(((IRibbonExtensibility)connect).GetCustomUI("")).Descendants()
                .Select(e => (string)e.Attribute("id")).Where(id => null != id);
            // Both lists are sorted, so order does not matter, but every id in the XML must be
            // shown and nothing else.
            Assert.Equal(ids.OrderBy(id => id), host.Shown.Keys.OrderBy(id => id));
            // Appending ";" lets a label at the end of the text still match; the check fails when
            // a label is just the control's id, e.g. "label=Button_CreatePDF;".
            Assert.All(host.Shown, control => Assert.DoesNotContain("label=" + control.Key + ";", control.Value + ";"));
            // Same appended ";" trick: an empty supertip, whether in the middle or at the end,
            // fails.
            Assert.All(host.Shown, control => Assert.DoesNotContain("supertip=;", control.Value + ";"));

            host.Stop();
            // Reflection finds the one public property whose name ends in "Application"; Single
            // throws if there are none or several.
            var office = (COMObject)connect.GetType().GetProperties().Single(p => p.Name.EndsWith("Application")).GetValue(connect);
            Assert.True(office.IsDisposed);
            // After Stop there must be exactly one Settings*.xml under config/Welvitor in the test
            // folder.
            Assert.Single(Directory.GetFiles(Path.Combine(Folder, "config", "Welvitor"), "Settings*.xml"));
        }

        [Fact]
        public void Office2007GetsThe2006SchemaAndNoContextMenus()
        {
            // "12" is the version the host reports, that of Office 2007.
            var host = Start("word", "Report.txt", "12");
            var xml = ((IRibbonExtensibility)host.AddIn).GetCustomUI("");
            // Office 2007 reads only the 2006 customUI namespace, which has no contextMenus
            // element.
            Assert.Contains("http://schemas.microsoft.com/office/2006/01/customui", xml);
            Assert.DoesNotContain("contextMenu", xml);
            Assert.Contains("Button_CreatePDF", host.Shown.Keys);
        }

        [Fact]
        public void AnUnknownControlFallsToTheCommonCallbacks()
        {
            var connect = (ConnectPowerPoint)Start("powerpoint", "Talk.txt").AddIn;
            // The settings object is kept so that, after the calls below, the test can show they
            // neither replaced nor changed it.
            var before = connect.AddinManager.SettingsCreatePDF;
            // A Control made with no id matches no branch, so every callback falls through to its
            // common default.
            connect.OnAction(new Control());
            connect.CheckBoxAction(new Control(), false);
            connect.DropDownAction(new Control(), "Unknown0", 0);
            Assert.Equal("Unknown", connect.GetLabel(new Control()));
            Assert.Equal("", connect.GetSupertip(new Control()));
            Assert.False(connect.GetPressed(new Control()));
            Assert.Equal(0, connect.GetItemCount(new Control()));
            Assert.Equal("", connect.GetSelectedItemID(new Control()));
            Assert.Same(before, connect.AddinManager.SettingsCreatePDF);
            Assert.True(before.ConvertLinks);
        }

        [Fact]
        public void WithoutASettingsFileTheDefaultsApply()
        {
            // A fresh test folder has no settings file, so these states are the defaults: both
            // check boxes pressed and the first include entry chosen.
            var shown = Start("excel", "Budget.txt").Shown;
            Assert.Contains("pressed=True", shown["Office_Settings_Links_CheckBox"]);
            Assert.Contains("pressed=True", shown["Excel_Settings_SheetsToBookmarks_CheckBox"]);
            Assert.Contains("selecteditemid=Excel_Settings_Include_ComboBox0", shown["Excel_Settings_Include_ComboBox"]);
        }

        [Theory]
        [InlineData("excel", "Budget.txt", "check:Office_Settings_Links_CheckBox", "pressed=False")]
        [InlineData("excel", "Budget.txt", "check:Excel_Settings_SheetsToBookmarks_CheckBox", "pressed=False")]
        [InlineData("excel", "Budget.txt", "select:Excel_Settings_Include_ComboBox=2", "selecteditemid=Excel_Settings_Include_ComboBox2")]
        [InlineData("word", "Report.txt", "check:Office_Settings_Links_CheckBox", "pressed=False")]
        [InlineData("word", "Report.txt", "check:Word_Settings_HeadingToBookmarks_CheckBox", "pressed=False")]
        [InlineData("powerpoint", "Talk.txt", "check:Office_Settings_Links_CheckBox", "pressed=False")]
        [InlineData("powerpoint", "Talk.txt", "check:PowerPoint_Settings_AddBookmarks_CheckBox", "pressed=False")]
        [InlineData("powerpoint", "Talk.txt", "check:PowerPoint_Settings_FrameSlides_CheckBox", "pressed=True")]
        [InlineData("powerpoint", "Talk.txt", "select:PowerPoint_Settings_Layout_ComboBox=3", "selecteditemid=PowerPoint_Settings_Layout_ComboBox3")]
        public void ASettingShowsItsNewStateAndKeepsItForTheNextStart(string application, string document, string action, string state)
        {
            // Takes the id between the verb and any index:
            // "select:Excel_Settings_Include_ComboBox=2" splits into select,
            // Excel_Settings_Include_ComboBox and 2, so element 1 is the id.
            var id = action.Split(':', '=')[1];
            Assert.Contains(state, Run(application, document, action).Shown[id]);
            // A second Start in the same folder must read the saved state back.
            Assert.Contains(state, Start(application, document).Shown[id]);
        }
    }
}
