// Stand-in for iTextSharp 5's iTextSharp.text.pdf namespace (not served by any registry): writer,
// page events, direct content and header tables, drawn on PDFsharp pages. iText measures y upwards
// from the page's bottom; PDFsharp downwards from its top, so y is turned over on drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace iTextSharp.text.pdf
{
    public class BaseFont
    {
        /// <summary>
        /// Every argument is ignored and a blank font is returned, where iText loads the named font
        /// with that encoding.
        /// </summary>
        public static BaseFont CreateFont(string name, string encoding, bool embedded) { return new BaseFont(); }
    }

    public class PdfTemplate { }

    public class PdfPageEventHelper
    {
        public virtual void OnStartPage(PdfWriter writer, Document document) { }
        public virtual void OnEndPage(PdfWriter writer, Document document) { }
    }

    public class PdfWriter
    {
        readonly PdfDocument pdf = new PdfDocument();
        readonly Stream output;
        internal XGraphics Graphics;
        internal double PageHeight;

        static PdfWriter()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        PdfWriter(Stream os) { output = os; DirectContent = new PdfContentByte(this); }

        public static PdfWriter GetInstance(Document document, Stream os)
        {
            PdfWriter writer = new PdfWriter(os);
            document.Writer = writer;
            return writer;
        }

        public PdfPageEventHelper PageEvent { get; set; }
        public PdfContentByte DirectContent { get; private set; }

        internal void StartPage(Document document)
        {
            PdfPage page = pdf.AddPage();
            page.Width = XUnit.FromPoint(document.PageSize.Width);
            page.Height = XUnit.FromPoint(document.PageSize.Height);
            PageHeight = document.PageSize.Height;
            Graphics = XGraphics.FromPdfPage(page);
            if (PageEvent != null)
                PageEvent.OnStartPage(this, document);
        }

        internal void EndPage(Document document)
        {
            if (PageEvent != null)
                PageEvent.OnEndPage(this, document);
            Graphics.Dispose();
            Graphics = null;
        }

        internal void Save()
        {
            MemoryStream buffer = new MemoryStream();
            pdf.Save(buffer, false);
            buffer.WriteTo(output);
        }
    }

    public class PdfContentByte
    {
        readonly PdfWriter writer;
        readonly List<XPoint[]> lines = new List<XPoint[]>();
        XPoint current;
        internal PdfContentByte(PdfWriter writer) { this.writer = writer; }
        internal XPoint Point(double x, double y) { return new XPoint(x, writer.PageHeight - y); }
        internal XGraphics Graphics { get { return writer.Graphics; } }

        public void MoveTo(float x, float y) { current = Point(x, y); }
        public void LineTo(float x, float y)
        {
            XPoint next = Point(x, y);
            lines.Add(new[] { current, next });
            current = next;
        }
        public void Stroke()
        {
            foreach (XPoint[] line in lines)
                writer.Graphics.DrawLine(XPens.Black, line[0], line[1]);
            lines.Clear();
        }
    }

    public class PdfPCell
    {
        const double Padding = 2;
        readonly Phrase phrase;
        readonly Image image;
        public PdfPCell(Phrase phrase) { this.phrase = phrase; }
        public PdfPCell(Image image) { this.image = image; }
        public int HorizontalAlignment { get; set; }
        /// <summary>
        /// Border and Indent are stored but never used in drawing, so no cell gets borders, while
        /// an iText cell has a full box border by default.
        /// </summary>
        public int Border { get; set; }
        public float Indent { get; set; }

        internal double Height
        {
            // A text cell is given one line's height and its text is drawn on that line without
            // wrapping, whereas iText wraps to the column width and grows the row.
            get { return 2 * Padding + (image != null ? image.Height : phrase.Font.Size * 1.2); }
        }

        internal void Draw(XGraphics gfx, double x, double top, double width)
        {
            if (image != null)
            {
                double offset = HorizontalAlignment == 1 ? (width - image.Width) / 2 : HorizontalAlignment == 2 ? width - image.Width - Padding : Padding;
                image.Draw(gfx, x + offset, top + Padding);
                return;
            }
            XStringFormat format = HorizontalAlignment == 1 ? XStringFormats.TopCenter : HorizontalAlignment == 2 ? XStringFormats.TopRight : XStringFormats.TopLeft;
            gfx.DrawString(phrase.Text, phrase.Font.ToXFont(), XBrushes.Black, new XRect(x + Padding, top + Padding, width - 2 * Padding, Height - 2 * Padding), format);
        }
    }

    public class PdfPTable
    {
        readonly List<PdfPCell> cells = new List<PdfPCell>();
        float[] widths;
        public PdfPTable(int numColumns) { widths = Enumerable.Repeat(1f, numColumns).ToArray(); }
        public float SpacingAfter { get; set; }
        public float TotalWidth { get; set; }
        public void SetWidths(float[] relativeWidths) { widths = relativeWidths; }
        public void AddCell(PdfPCell cell) { cells.Add(cell); }

        List<PdfPCell[]> Rows
        {
            get
            {
                List<PdfPCell[]> rows = new List<PdfPCell[]>();
                for (int i = 0; i < cells.Count; i += widths.Length)
                    rows.Add(cells.Skip(i).Take(widths.Length).ToArray());
                return rows;
            }
        }

        public float TotalHeight { get { return (float)Rows.Sum(r => r.Max(c => c.Height)); } }

        // Draws rows rowStart..rowEnd (-1: to the last) with the table's top left corner at (xPos, yPos).
        public float WriteSelectedRows(int rowStart, int rowEnd, float xPos, float yPos, PdfContentByte canvas)
        {
            List<PdfPCell[]> rows = Rows;
            if (rowEnd < 0 || rowEnd > rows.Count)
                rowEnd = rows.Count;
            XPoint origin = canvas.Point(xPos, yPos);
            double top = origin.Y, total = widths.Sum();
            for (int r = rowStart; r < rowEnd; r++)
            {
                double x = origin.X;
                for (int c = 0; c < rows[r].Length; c++)
                {
                    double width = TotalWidth * widths[c] / total;
                    rows[r][c].Draw(canvas.Graphics, x, top, width);
                    x += width;
                }
                top += rows[r].Max(cell => cell.Height);
            }
            return (float)(canvas.Graphics.PageSize.Height - top);
        }
    }
}
