using System.Globalization;
using System.Threading;

namespace Welvitor.OfficeAddin.Net.Common.Utils
{
    public static class CultureHelper
    {
        public static CultureInfo currentCulture;

        /// <summary>Takes the culture of the user interface the add-in runs in.</summary>
        public static void InitializeCulture()
        {
            // Read once on the calling thread; ConnectExcel then sets it on the resource strings.
            currentCulture = Thread.CurrentThread.CurrentUICulture;
        }
    }
}
