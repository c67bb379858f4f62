/*
 * Draws an SVG held as an embedded resource onto a Skia canvas view. The SVG is scaled to fit the
 * view and turns red while IsSelected is true, and a tap runs the bound Command with a null
 * parameter. Setting SvgSource or IsSelected only invalidates the canvas. The paint handler then
 * reloads the resource, scales it and draws it from the current property values.
 */
using System.Reflection;
using System.Windows.Input;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Maui;

namespace TorroRel.Controls;

public partial class CustomSVGButton : ContentView
{
    public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
        nameof(IsSelected),
        typeof(bool),
        typeof(CustomSVGButton),
        default(bool),
        propertyChanged: OnIsSelectedChanged);
    
    public static readonly BindableProperty SvgSourceProperty = BindableProperty.Create(
        nameof(SvgSource),
        typeof(string),
        typeof(CustomSVGButton),
        default(string),
        propertyChanged: OnSvgSourceChanged);
    
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(CustomSVGButton));
    
    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }
    
    public string SvgSource
    {
        get => (string)GetValue(SvgSourceProperty);
        set => SetValue(SvgSourceProperty, value);
    }
    
    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    
    public CustomSVGButton()
    {
        InitializeComponent();

        // The recognizer is attached to the whole view, so a tap anywhere on it runs Command, and
        // with no Command set a tap does nothing.
        TapGestureRecognizer tapGestureRecognizer = new();
        tapGestureRecognizer.Tapped += OnTapped;
        GestureRecognizers.Add(tapGestureRecognizer);
    }
    
    private void OnTapped(object sender, EventArgs e)
    {
        // Check if the container has a command assigned to it
        Command?.Execute(null);
    }
    
    /// <summary>
    /// Both change callbacks only request a repaint, and the drawing itself happens later in the
    /// paint handler.
    /// </summary>
    private static void OnIsSelectedChanged(BindableObject bindable, object oldValue, object newValue) {
        if (bindable is CustomSVGButton control) {
            control.CanvasView.InvalidateSurface();
        }
    }

    private static void OnSvgSourceChanged(BindableObject bindable, object oldValue, object newValue) {
        if (bindable is CustomSVGButton control) {
            control.CanvasView.InvalidateSurface();
        }
    }

    private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs e) {
        SKCanvas canvas = e.Surface.Canvas;
        // Clearing first means an empty or unknown source leaves a blank surface rather than the
        // previous icon.
        canvas.Clear();

        if (string.IsNullOrEmpty(SvgSource)) {
            return;
        }
        SKSvg svg = new SKSvg();
        Assembly assembly = Assembly.GetExecutingAssembly();
        float scaleFactor;
        SKMatrix matrix;
        SKPaint paint;
        // SvgSource must be a full manifest resource name in the executing assembly, and it is
        // reloaded and parsed on every paint; an unknown name makes the handler return with the
        // canvas cleared.
        using (Stream stream = assembly.GetManifestResourceStream(SvgSource)) {
            if (stream is null) {
                return;
            }
            svg.Load(stream);
        }
        // This is a uniform fit: a 200x100 surface and a 50x50 picture give min(4, 2) = 2, so the
        // icon draws at 100x100, undistorted and anchored top-left.
        scaleFactor = Math.Min(e.Info.Width / svg.Picture.CullRect.Width, e.Info.Height / svg.Picture.CullRect.Height);
        matrix = SKMatrix.CreateScale(scaleFactor, scaleFactor);
        canvas.SetMatrix(matrix);
        
        paint = new SKPaint();
        // red tint if selected
        if (IsSelected) {
            // SrcIn with a solid color keeps the picture's alpha but replaces its colors, so the
            // whole shape is drawn red.
            paint.ColorFilter = SKColorFilter.CreateBlendMode(SKColors.Red, SKBlendMode.SrcIn);
        }
        canvas.DrawPicture(svg.Picture, paint);
        paint.Dispose();
        svg.Picture.Dispose();
    }
}
