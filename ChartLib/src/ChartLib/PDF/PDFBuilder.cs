/*
 * Collects ZedGraph panes and, on build, writes a PDF with one page per pane in the order added.
 * Every page has the same width and height in points and is filled by a PNG rendering of its pane
 * at that many pixels.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ZedGraph;

namespace ChartLib.PDF
{
    /// <summary>
    /// Writes charts into a PDF, one page per pane: each pane is drawn as an image of the page size.
    /// </summary>
    public class PDFBuilder
    {
        private readonly string title, author;
        private readonly List<GraphPane> panes = new List<GraphPane>();
        /// <summary>
        /// The size is read only in build, so setPageSize also applies to panes added before it was
        /// called.
        /// </summary>
        private int width = 1024, height = 640;

        public PDFBuilder(string title, string author)
        {
            this.title = title;
            this.author = author;
        }

        public void setPageSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void add(GraphPane pane)
        {
            panes.Add(pane);
        }

        public void build(string path)
        {
            using (PdfDocument document = new PdfDocument())
            {
                document.Info.Title = title;
                document.Info.Author = author;
                foreach (GraphPane pane in panes)
                {
                    PdfPage page = document.AddPage();
                    page.Width = XUnit.FromPoint(width);
                    page.Height = XUnit.FromPoint(height);
                    MemoryStream png = new MemoryStream();
                    // Rendered at 96 dpi with as many pixels as the page has points, so the image
                    // is drawn at the page's full size.
                    using (var image = pane.GetImage(width, height, 96))
                        image.Save(png, ImageFormat.Png);
                    // The stream must be rewound after saving, or XImage would start reading at
                    // its end.
                    png.Position = 0;
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                    using (XImage image = XImage.FromStream(png))
                        gfx.DrawImage(image, 0, 0, width, height);
                }
                // The title and author set above go into the document's properties.
                document.Save(path);
            }
        }
    }
}
