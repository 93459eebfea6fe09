// Stand-in for Aspose.Pdf.Drawing (Graph, Shape, Circle): a small drawing, rasterised with ImageSharp
// to a PNG that PdfWriter places like an image.
using System.Collections.Generic;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace Aspose.Pdf.Drawing
{
    public sealed class Graph : BaseParagraph
    {
        /// <summary>Pixels per point of the rasterised drawing.</summary>
        private const int Scale = 8;

        public Graph(double width, double height)
        {
            Width = width;
            Height = height;
        }

        internal double Width { get; }
        internal double Height { get; }
        public List<Shape> Shapes { get; } = new();

        internal byte[] ToPng()
        {
            using var image = new Image<Rgba32>((int) (Width * Scale), (int) (Height * Scale));
            foreach (var shape in Shapes)
                shape.Fill(image, Scale);

            using var png = new MemoryStream();
            image.SaveAsPng(png);
            return png.ToArray();
        }
    }

    public abstract class Shape
    {
        public GraphInfo GraphInfo { get; } = new();

        internal abstract void Fill(Image<Rgba32> image, int scale);
    }

    /// <summary>A circle around (x, y), in points from the graph's corner, filled with FillColor.</summary>
    public sealed class Circle : Shape
    {
        private readonly double _x, _y, _radius;

        public Circle(double x, double y, double radius)
        {
            _x = x;
            _y = y;
            _radius = radius;
        }

        internal override void Fill(Image<Rgba32> image, int scale)
        {
            var color = (GraphInfo.FillColor ?? GraphInfo.Color).Value;
            for (var y = 0; y < image.Height; y++)
            for (var x = 0; x < image.Width; x++)
            {
                double dx = (x + 0.5) / scale - _x, dy = (y + 0.5) / scale - _y;
                if (dx * dx + dy * dy <= _radius * _radius)
                    image[x, y] = new Rgba32(color.R, color.G, color.B);
            }
        }
    }

    public sealed class GraphInfo
    {
        public Color Color { get; set; }
        public Color FillColor { get; set; }
    }
}
