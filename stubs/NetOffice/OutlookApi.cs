// Replacement for NetOffice's OutlookApi (see Core.cs).
using System;
using System.Linq;

namespace NetOffice.OutlookApi.Enums
{
    public enum OlItemType { olMailItem = 0 }
}

namespace NetOffice.OutlookApi
{
    public class Application : COMObject
    {
        private const string ProgId = "Outlook.Application";

        /// <summary>
        /// Creates Outlook by its ProgId. Mono has no COM activation: the ProgId is looked up as a type's
        /// full name among the loaded assemblies.
        /// </summary>
        public Application() : base(null, Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(ProgId)).First(t => null != t)))
        {
        }

        public object CreateItem(Enums.OlItemType itemType)
        {
            return Wrap<MailItem>(Com.CreateItem(itemType));
        }
    }

    public class MailItem : COMObject
    {
        public MailItem(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Subject
        {
            set { Com.Subject = value; }
        }

        public Attachments Attachments => Wrap<Attachments>(Com.Attachments);

        public void Display()
        {
            Com.Display();
        }
    }

    public class Attachments : COMObject
    {
        public Attachments(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public void Add(object source)
        {
            Com.Add(source);
        }
    }
}
