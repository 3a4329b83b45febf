using System.Linq;
using Office;
using Welvitor.OfficeAddin.Net.Connect;
using Xunit;

namespace Welvitor.Tests
{
    public class CreatePdfTests : OfficeTest
    {
        [Fact]
        public void ExcelMakesThePdfOfTheActiveSheetBesideTheWorkbook()
        {
            var host = Start("excel", "Budget.txt");
            ((ConnectExcel)host.AddIn).AddinManager.CreatePDF();
            using (var pdf = Pdf("Budget.pdf"))
            {
                Assert.Equal(1, pdf.PageCount);
                Assert.Contains("(Interest 20)", Text(pdf.Pages[0]));
                Assert.DoesNotContain("Rent", Text(pdf.Pages[0]));
            }
        }
    }
}
