// Stand-in for Microsoft.Office.Interop.PowerPoint (not PowerPoint): the members KStudyController.PPTConvertToPDF
// calls; saving as PDF writes the stand-in PDF of PdfStandIn.
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType { ppSaveAsPresentation = 1, ppSaveAsPDF = 32 }

    public class ApplicationClass
    {
        public Presentations Presentations { get; } = new Presentations();
        public void Quit() { }
    }

    public class Presentations
    {
        public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            return new Presentation { FullName = fileName };
        }
    }

    public class Presentation
    {
        public string FullName { get; set; }

        public void SaveAs(string fileName, PpSaveAsFileType fileFormat, MsoTriState embedTrueTypeFonts)
        {
            // Any other format writes nothing, where PowerPoint would save the presentation in
            // that format.
            if (fileFormat == PpSaveAsFileType.ppSaveAsPDF) PdfStandIn.Write(FullName, fileName);
        }

        public void Close() { }
    }
}
