// Replacement for NetOffice, which no package registry serves:
// only the members the add-in calls. Each wrapper holds the object Office handed in and forwards
// each call to it by late binding (C# dynamic), as NetOffice forwards through IDispatch.
using System;

namespace NetOffice
{
    public class COMObject : IDisposable
    {
        protected readonly dynamic Com;

        public COMObject(COMObject parentObject, object comProxy)
        {
            Com = comProxy;
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>Wraps what Office answered in T; null stays null.</summary>
        protected T Wrap<T>(object comProxy) where T : COMObject
        {
            return null == comProxy ? null : (T)Activator.CreateInstance(typeof(T), this, comProxy);
        }
    }

    /// <summary>A collection that Office enumerates, each item wrapped in T.</summary>
    public class COMCollection<T> : COMObject, System.Collections.IEnumerable where T : COMObject
    {
        public COMCollection(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public int Count => Com.Count;

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (object item in Com)
                yield return Wrap<T>(item);
        }
    }
}
