// Stand-in for the NuGet package SkiaSharp.Views.Maui.Controls (not served here); not the package itself.
using Microsoft.Maui.Controls;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    /// <summary>
    /// A view drawn by its PaintSurface handlers. InvalidateSurface draws at once into a raster
    /// surface the size of the view (its laid-out size, else WidthRequest/HeightRequest, else
    /// DefaultSize pixels per side).
    /// </summary>
    public class SKCanvasView : View
    {
        public const int DefaultSize = 100;

        public event EventHandler<SKPaintSurfaceEventArgs>? PaintSurface;

        public void InvalidateSurface()
        {
            var info = new SKImageInfo(Side(Width, WidthRequest), Side(Height, HeightRequest));
            using var surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
        }

        static int Side(double laidOut, double requested) =>
            laidOut > 0 ? (int)Math.Ceiling(laidOut)
            : requested > 0 ? (int)Math.Ceiling(requested)
            : DefaultSize;
    }
}
