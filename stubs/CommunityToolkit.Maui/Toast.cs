// Stand-in for the NuGet package CommunityToolkit.Maui (not served here); not the package itself.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    /// <summary>
    /// A short message. With no screen, showing it raises <see cref="Shown"/>, which the host (to
    /// print it) and tests subscribe to.
    /// </summary>
    public class Toast : IToast
    {
        /// <summary>Raised with the toast and its text for every toast shown.</summary>
        public static event EventHandler<string>? Shown;

        Toast(string text, ToastDuration duration, double textSize)
        {
            Text = text;
            Duration = duration;
            TextSize = textSize;
        }

        public string Text { get; }
        public ToastDuration Duration { get; }
        public double TextSize { get; }

        public static IToast Make(string text, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast(text, duration, textSize);

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Shown?.Invoke(this, Text);
            return Task.CompletedTask;
        }
    }
}
