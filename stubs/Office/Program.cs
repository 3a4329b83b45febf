// Stand-in for Office's host program: does Office's part in loading the add-in and no more. It opens a
// document, creates the Connect class by its ProgId, connects it, loads the ribbon XML it gives, prints the
// ribbon as shown, clicks, checks or selects the controls named on the command line by calling the callbacks
// that the XML names, as Office does, and shuts the add-in down.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Extensibility;
using NetOffice.OfficeApi;

namespace Office
{
    public static class Program
    {
        private const string Usage = "usage: Office excel|word|powerpoint DOCUMENT.txt|- [--version N] [click:ID | check:ID | select:ID=INDEX]...";

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Error));
            // Office reports its own version, but here it comes from --version and is 16 when the
            // option is absent, so --version 11 gives "11.0" and Start returns before loading any
            // ribbon.
            var version = args.SkipWhile(a => a != "--version").Skip(1).FirstOrDefault() ?? "16";
            var host = new Host(args[0], args[1] == "-" ? null : args[1], version + ".0");
            host.Start();
            foreach (var action in args.Skip(2).Where(a => a.Contains(':')))
                host.Do(action);
            host.Stop();
            return 0;
        }
    }

    /// <summary>One Office application with the add-in loaded into it.</summary>
    public class Host : IRibbonUI
    {
        private static readonly Dictionary<string, string> ProgIds = new Dictionary<string, string>
        {
            { "excel", "WelvitorPDFProfessional.MSExcelAddin13" },
            { "word", "WelvitorPDFProfessional.MSWordAddin13" },
            { "powerpoint", "WelvitorPDFProfessional.MSPowerPointAddin13" }
        };

        private readonly HashSet<string> invalidated = new HashSet<string>();
        private Array custom = new object[0];
        private XElement ribbon;

        public Host(string application, string document, string version)
        {
            dynamic app = application == "excel" ? new Excel.Application()
                : application == "word" ? new Word.Application()
                : (object)new PowerPoint.Application();
            app.Version = version;
            if (null != document)
                app.Open(document);
            Application = app;
            var connectType = typeof(Welvitor.OfficeAddin.Net.Connect.ConnectBase).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(typeof(ProgIdAttribute), false).Cast<ProgIdAttribute>().Any(p => p.Value == ProgIds[application]));
            AddIn = Activator.CreateInstance(connectType);
        }

        public object Application { get; }

        public object AddIn { get; }

        public COMAddIn COMAddIn { get; } = new COMAddIn();

        /// <summary>The ribbon's controls as last shown: id, then each callback's answer.</summary>
        public Dictionary<string, string> Shown { get; } = new Dictionary<string, string>();

        public void Start()
        {
            var extensibility = (IDTExtensibility2)AddIn;
            extensibility.OnConnection(Application, ext_ConnectMode.ext_cm_Startup, COMAddIn, ref custom);
            extensibility.OnStartupComplete(ref custom);
            if (int.Parse(((OfficeApplication)Application).Version.Split('.')[0]) < 12)
                return;
            // This stub always passes the fixed string "Welvitor", unlike Office, which passes the
            // ID of the ribbon it is loading, such as Microsoft.Word.Document.
            ribbon = XElement.Parse(((IRibbonExtensibility)AddIn).GetCustomUI("Welvitor"));
            var onLoad = (string)ribbon.Attribute("onLoad");
            if (null != onLoad)
                Call(onLoad, this);
            Invalidate();
            Show();
        }

        /// <summary>click:ID, check:ID (toggles) or select:ID=INDEX.</summary>
        public void Do(string action)
        {
            Console.WriteLine("> " + action);
            var verb = action.Substring(0, action.IndexOf(':'));
            var id = action.Substring(verb.Length + 1).Split('=')[0];
            var element = ribbon.Descendants().First(e => (string)e.Attribute("id") == id);
            var control = new RibbonControl(id);
            var onAction = (string)element.Attribute("onAction");
            if (verb == "check")
                Call(onAction, control, !(bool)Call((string)element.Attribute("getPressed"), control));
            else if (verb == "select")
            {
                var index = int.Parse(action.Split('=')[1]);
                Call(onAction, control, (string)Call((string)element.Attribute("getItemID"), control, index), index);
                InvalidateControl(id); // the drop-down shows the item picked
            }
            else
                Call(onAction, control);
            Show();
        }

        public void Stop()
        {
            var extensibility = (IDTExtensibility2)AddIn;
            extensibility.OnBeginShutdown(ref custom);
            extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        public void Invalidate()
        {
            foreach (var element in ribbon.Descendants().Where(e => null != e.Attribute("id")))
                invalidated.Add((string)element.Attribute("id"));
        }

        public void InvalidateControl(string ControlID)
        {
            invalidated.Add(ControlID);
        }

        /// <summary>Asks the add-in again for what the invalidated controls show, and prints it.</summary>
        private void Show()
        {
            foreach (var element in ribbon.Descendants().Where(e => invalidated.Contains((string)e.Attribute("id"))))
            {
                var control = new RibbonControl((string)element.Attribute("id"));
                var shown = new List<string>();
                foreach (var callback in element.Attributes().Where(a => a.Name.LocalName.StartsWith("get") && !a.Name.LocalName.StartsWith("getItem")))
                {
                    var answer = Call(callback.Value, control);
                    shown.Add(callback.Name.LocalName.Substring(3).ToLowerInvariant() + "=" + (callback.Name.LocalName == "getImage" ? (null != answer ? "yes" : "none") : answer));
                }
                var itemCount = (string)element.Attribute("getItemCount");
                if (null != itemCount)
                    shown.Add("items=" + string.Join("|", Enumerable.Range(0, (int)Call(itemCount, control))
                        .Select(i => Call((string)element.Attribute("getItemID"), control, i) + ":" + Call((string)element.Attribute("getItemLabel"), control, i))));
                Shown[control.Id] = string.Join("; ", shown);
                Console.WriteLine("{0} {1}: {2}", element.Name.LocalName, control.Id, Shown[control.Id]);
            }
            invalidated.Clear();
        }

        private object Call(string callback, params object[] args)
        {
            // Office resolves a callback name through IDispatch, but this stub looks the name up
            // by reflection as a public method on the add-in's class. A name that matches no
            // method, or that matches several overloads, throws here.
            return AddIn.GetType().GetMethod(callback).Invoke(AddIn, args);
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id)
            {
                Id = id;
            }

            public string Id { get; }
        }
    }
}
