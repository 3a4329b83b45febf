/*
 * Checks two things: the Office 2003 toolbar and menu, and the writing and deleting of the
 * add-in's registry key. For the classic UI, a Trace listener captures the log while the host
 * starts with version "11". The test then checks that both creation steps logged their
 * NotImplementedException and that the command bars are back to the single built-in bar with no
 * controls. The registration test calls the type's static register and unregister methods and
 * reads the result under HKEY_CURRENT_USER.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Office;
using Welvitor.OfficeAddin.Net.Connect;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>The toolbar and menu of Office 2003 and older, and COM registration.</summary>
    public class ClassicAndRegistrationTests : OfficeTest
    {
        /// <summary>Mono has no COM: the picture step fails, and ClassicUI's catches log it and remove bar and menu.</summary>
        [Theory]
        [InlineData("excel", "Budget.txt")]
        [InlineData("word", "Report.txt")]
        [InlineData("powerpoint", "Talk.txt")]
        public void OldOfficeGetsToolbarAndMenuUpToThePicture(string application, string document)
        {
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            // The listener is removed in finally, so a failing Start leaves it detached and other
            // tests' traces stay out of this log.
            Trace.Listeners.Add(listener);
            Host host;
            try
            {
                host = Start(application, document, "11");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // The classic path shows no ribbon controls.
            Assert.Empty(host.Shown);
            Assert.Contains("CreateWelvitorCommandBar", log.ToString());
            Assert.Contains("CreateWelvitorMenu", log.ToString());
            // Splitting on the exception's name gives one more piece than there are occurrences:
            // two logged failures give three pieces, hence exactly 2.
            Assert.Equal(2, log.ToString().Split(new[] { "NotImplementedException" }, StringSplitOptions.None).Length - 1);
            var bars = ((OfficeApplication)host.Application).CommandBars;
            // Only the bar the application is built with remains, so the added toolbar was
            // deleted, and its empty Controls show that the menu was removed as well.
            Assert.Empty(Assert.Single(bars).Controls);
        }

        [Theory]
        [InlineData(typeof(ConnectExcel), "Excel")]
        [InlineData(typeof(ConnectWord), "Word")]
        [InlineData(typeof(ConnectPowerPoint), "PowerPoint")]
        public void RegistrationWritesTheOfficeKeyOfTheProgIdAndUnregistrationDeletesIt(Type type, string application)
        {
            // The key is the application's AddIns key followed by the class's ProgId.
            var key = @"Software\Microsoft\Office\" + application + @"\AddIns\" + type.GetCustomAttribute<ProgIdAttribute>().Value;
            // Both methods are static, hence the null target; the type is their only argument.
            type.GetMethod("RegisterFunction").Invoke(null, new object[] { type });
            using (var written = Registry.CurrentUser.OpenSubKey(key))
            {
                // LoadBehavior 3 makes Office load the add-in at startup.
                Assert.Equal(3, written.GetValue("LoadBehavior"));
                Assert.Equal("Welvitor PDF", written.GetValue("FriendlyName"));
                Assert.NotEmpty((string)written.GetValue("Description"));
            }
            type.GetMethod("UnregisterFunction").Invoke(null, new object[] { type });
            // OpenSubKey gives null once the key is gone.
            Assert.Null(Registry.CurrentUser.OpenSubKey(key));
        }
    }
}
