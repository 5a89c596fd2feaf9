// Stand-in for Microsoft Office (a host program these machines lack): not Office. It only writes a
// one-page PDF naming the source document at the path the caller asks for, so a preview has its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateToggle = -3, msoTriStateMixed = -2 }

    /// <summary>Writes the stand-in PDF: one page with the source file's name on it.</summary>
    public static class PdfStandIn
    {
        public static void Write(string sourcePath, string targetPath)
        {
            if (!File.Exists(sourcePath)) throw new FileNotFoundException("document not found", sourcePath);
            string dir = Path.GetDirectoryName(targetPath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            string text = "Converted from " + Path.GetFileName(sourcePath);
            var safe = new StringBuilder();
            foreach (char c in text) safe.Append(c < 32 || c > 126 ? '?' : c == '(' || c == ')' || c == '\\' ? '_' : c);
            string stream = "BT /F1 14 Tf 72 720 Td (" + safe + ") Tj ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(targetPath, Encoding.ASCII.GetBytes(pdf.ToString()));
        }
    }
}
