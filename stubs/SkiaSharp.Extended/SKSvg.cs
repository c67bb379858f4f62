// Stand-in for the NuGet package SkiaSharp.Extended (its Svg part; not served here); not the package itself.
// The SVG parsing and drawing are handed on to the served package Svg.Skia.

namespace SkiaSharp.Extended.Svg
{
    /// <summary>Reads an SVG document into an SKPicture.</summary>
    public class SKSvg
    {
        // Kept alive with this object: the picture belongs to it.
        readonly global::Svg.Skia.SKSvg _svg = new();

        /// <summary>The picture of the last loaded document, or null.</summary>
        public SKPicture? Picture { get; private set; }

        public SKPicture? Load(Stream stream)
        {
            Picture = _svg.Load(stream);
            return Picture;
        }

        public SKPicture? Load(string path)
        {
            using var stream = File.OpenRead(path);
            return Load(stream);
        }
    }
}

namespace SkiaSharp.Extended
{
    // The app imports this namespace without using a member of it; a using needs a type in it.
    internal static class NamespaceMarker { }
}
