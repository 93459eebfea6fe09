// Stand-in for Aspose.Pdf (Document, Page, HeaderFooter, License): only what the PDF exporter calls.
// Save lays the pages out with MigraDocCore (PdfWriter); a loaded page is rasterised with Docnet.Core (PDFium).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Docnet.Core;
using Docnet.Core.Models;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Aspose.Pdf
{
    /// <summary>The licence stand-in: no licence is sold for it, so it always refuses.</summary>
    public sealed class License
    {
        public void SetLicense(Stream stream) =>
            throw new InvalidOperationException("The Aspose.Pdf stand-in takes no licence.");
    }

    public sealed class Document : IDisposable
    {
        private readonly byte[] _loaded;

        public Document() => Pages = new PageCollection(this);

        /// <summary>Opens a PDF; its pages can be rendered, not edited.</summary>
        public Document(Stream stream) : this()
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            _loaded = copy.ToArray();
            using var reader = DocLib.Instance.GetDocReader(_loaded, new PageDimensions(1));
            for (var page = 0; page < reader.GetPageCount(); page++)
                Pages.Add();
        }

        public PageCollection Pages { get; }

        public void Save(Stream stream) => PdfWriter.Write(this, stream);

        internal byte[] ToArray()
        {
            if (_loaded != null)
                return _loaded;

            using var stream = new MemoryStream();
            Save(stream);
            return stream.ToArray();
        }

        /// <summary>The document holds no unmanaged resources; the readers are closed after each use.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Pages are numbered from 1.</summary>
    public sealed class PageCollection : IEnumerable<Page>
    {
        private readonly Document _document;
        private readonly List<Page> _pages = new();

        internal PageCollection(Document document) => _document = document;

        public Page this[int number] => _pages[number - 1];

        public Page Add()
        {
            var page = new Page(_document, _pages.Count + 1);
            _pages.Add(page);
            return page;
        }

        public IEnumerator<Page> GetEnumerator() => _pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Page
    {
        /// <summary>The resolution pages are rendered at, in dots per inch.</summary>
        private const int Resolution = 150;
        private readonly Document _document;
        private readonly int _number;

        internal Page(Document document, int number)
        {
            _document = document;
            _number = number;
        }

        public PageInfo PageInfo { get; } = new();
        public HeaderFooter Header { get; set; }
        public HeaderFooter Footer { get; set; }
        public Paragraphs Paragraphs { get; } = new();

        public MemoryStream ConvertToPNGMemoryStream()
        {
            using var reader = DocLib.Instance.GetDocReader(_document.ToArray(), new PageDimensions(Resolution / 72.0));
            using var page = reader.GetPageReader(_number - 1);
            using var image = SixLabors.ImageSharp.Image.LoadPixelData<Bgra32>(page.GetImage(), page.GetPageWidth(), page.GetPageHeight());
            var png = new MemoryStream();
            image.SaveAsPng(png);
            png.Position = 0;
            return png;
        }
    }

    /// <summary>An A4 page (595 by 842 points) and its margins.</summary>
    public sealed class PageInfo
    {
        internal const double Width = 595, Height = 842;

        public MarginInfo Margin { get; set; } = new();
    }

    /// <summary>A page header or footer; its margin is measured from the page's edges.</summary>
    public sealed class HeaderFooter
    {
        public MarginInfo Margin { get; set; } = new();
        public Paragraphs Paragraphs { get; } = new();
    }
}
