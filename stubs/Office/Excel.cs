// Stand-in for Microsoft.Office.Interop.Excel (not Excel): the members KStudyController.ExcelConvertToPDF
// calls; the export writes the stand-in PDF of PdfStandIn.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }
    public enum XlFixedFormatQuality { xlQualityStandard = 0, xlQualityMinimum = 1 }

    public class ApplicationClass
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class Workbooks
    {
        public Workbook Open(string filename, object updateLinks, object readOnly, object format, object password,
            object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable,
            object notify, object converter, object addToMru, object local, object corruptLoad)
        {
            return new Workbook { FullName = filename };
        }
    }

    public class Workbook
    {
        public string FullName { get; set; }

        public void ExportAsFixedFormat(XlFixedFormatType type, object filename, object quality, object includeDocProperties,
            object ignorePrintAreas, object from, object to, object openAfterPublish, object fixedFormatExtClassPtr)
        {
            // The type is ignored: even xlTypeXPS gives the PDF of PdfStandIn, where Excel would
            // write an XPS file.
            PdfStandIn.Write(FullName, filename.ToString());
        }

        public void Close(object saveChanges, object filename, object routeWorkbook) { }
    }
}
