// Stand-in for iTextSharp 5's iTextSharp.text namespace (not served by any registry): a document of
// A4 pages that lays out rows of text, with the page events of its PdfWriter, drawn through PDFsharp.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text.pdf;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace iTextSharp.text
{
    /// <summary>
    /// Document keeps page margins and, through its PdfWriter's PDFsharp graphics, draws rows as
    /// bordered cells, opening pages as needed; the other classes mostly hold values.
    /// </summary>
    public class Rectangle
    {
        public Rectangle(float width, float height) { Width = width; Height = height; }
        public float Width { get; private set; }
        public float Height { get; private set; }
    }

    public static class PageSize
    {
        public static readonly Rectangle A4 = new Rectangle(595, 842);
    }

    public class Font
    {
        public const int NORMAL = 0, BOLD = 1, ITALIC = 2;
        /// <summary>
        /// The base font is ignored, and ToXFont maps only italic, so bold never shows; iTextSharp
        /// draws with the given base font and style.
        /// </summary>
        public Font(BaseFont baseFont, float size, int style) { Size = size; Style = style; }
        internal Font(float size) { Size = size; }
        public float Size { get; private set; }
        public int Style { get; private set; }
        internal XFont ToXFont()
        {
            return new XFont("DejaVu Sans", Size, (Style & ITALIC) != 0 ? XFontStyleEx.Italic : XFontStyleEx.Regular);
        }
    }

    public static class FontFactory
    {
        /// <summary>
        /// The font name is ignored here; iTextSharp's FontFactory looks the name up among its
        /// registered fonts.
        /// </summary>
        public static Font GetFont(string fontname, float size) { return new Font(size); }
    }

    public class Phrase
    {
        public Phrase(string text, Font font) { Text = text; Font = font; }
        public string Text { get; private set; }
        public Font Font { get; private set; }
    }

    public class Image
    {
        XImage image;
        float scale = 1f;
        public static Image GetInstance(string filename)
        {
            string path = filename.Replace('\\', '/').Replace("//", "/");
            if (!File.Exists(path))
                throw new IOException(filename + " not found as file or resource.");
            return new Image { image = XImage.FromFile(path) };
        }
        public void ScalePercent(float percent) { scale = percent / 100f; }
        /// <summary>
        /// The body is empty in this stub; iTextSharp stores this position and draws the image
        /// there.
        /// </summary>
        public void SetAbsolutePosition(float absoluteX, float absoluteY) { }
        internal double Width { get { return image.PointWidth * scale; } }
        internal double Height { get { return image.PointHeight * scale; } }
        internal void Draw(XGraphics gfx, double x, double top) { gfx.DrawImage(image, x, top, Width, Height); }
    }

    public class Document
    {
        internal PdfWriter Writer;
        float nextLeft, nextRight, nextTop, nextBottom;
        public Document(Rectangle pageSize) { PageSize = pageSize; SetMargins(36, 36, 36, 36); }
        public Rectangle PageSize { get; private set; }
        public float LeftMargin { get; private set; }
        public float RightMargin { get; private set; }
        public float TopMargin { get; private set; }
        public float BottomMargin { get; private set; }
        public bool IsOpen { get; private set; }

        // As in iTextSharp, margins set while a page is open take effect on the next page.
        public bool SetMargins(float marginLeft, float marginRight, float marginTop, float marginBottom)
        {
            nextLeft = marginLeft; nextRight = marginRight; nextTop = marginTop; nextBottom = marginBottom;
            if (Writer == null || Writer.Graphics == null)
                ApplyMargins();
            return true;
        }

        void ApplyMargins()
        {
            LeftMargin = nextLeft; RightMargin = nextRight; TopMargin = nextTop; BottomMargin = nextBottom;
        }

        public void Open() { IsOpen = true; }

        public void Close()
        {
            if (!IsOpen)
                return;
            if (Writer.Graphics == null)
                NewPage();
            Writer.EndPage(this);
            Writer.Save();
            IsOpen = false;
        }

        internal void NewPage()
        {
            if (Writer.Graphics != null)
                Writer.EndPage(this);
            ApplyMargins();
            Writer.StartPage(this);
        }

        // Lays the rows out in equal columns, top to bottom, starting new pages as they fill.
        internal void AddRows(List<string[]> rows)
        {
            if (rows.Count == 0)
                return;
            int columns = 0;
            foreach (string[] row in rows)
                columns = Math.Max(columns, row.Length);
            XFont font = new Font(7).ToXFont();
            const double rowHeight = 11;
            if (Writer.Graphics == null)
                NewPage();
            double y = TopMargin;
            foreach (string[] row in rows)
            {
                if (y + rowHeight > PageSize.Height - BottomMargin && y > TopMargin)
                {
                    NewPage();
                    y = TopMargin;
                }
                double width = (PageSize.Width - LeftMargin - RightMargin) / columns;
                for (int i = 0; i < row.Length; i++)
                {
                    XRect cell = new XRect(LeftMargin + i * width, y, width, rowHeight);
                    Writer.Graphics.DrawRectangle(XPens.Gray, cell);
                    Writer.Graphics.DrawString(row[i], font, XBrushes.Black, cell, XStringFormats.Center);
                }
                y += rowHeight;
            }
        }
    }

    // PDFsharp finds no system fonts under Mono: every family is drawn with Debian's DejaVu Sans.
    class DejaVuFontResolver : IFontResolver
    {
        const string Folder = "/usr/share/fonts/truetype/dejavu/";
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            return new FontResolverInfo("DejaVuSans" + (bold ? "-Bold" : "") + (italic ? (bold ? "Oblique" : "-Oblique") : ""));
        }
        public byte[] GetFont(string faceName) { return File.ReadAllBytes(Folder + faceName + ".ttf"); }
    }
}
