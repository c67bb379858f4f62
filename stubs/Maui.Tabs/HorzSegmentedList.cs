// Stand-in for the NuGet package Maui.Tabs (SobelSoft; not served here); not the package itself.
using Microsoft.Maui.Controls;

namespace SobelSoft
{
    /// <summary>A horizontal strip that hosts one child view (in the app, a CollectionView of segments).</summary>
    public class HorzSegmentedList : ContentView
    {
        public static readonly BindableProperty ClipChildrenProperty =
            BindableProperty.Create(nameof(ClipChildren), typeof(bool), typeof(HorzSegmentedList), false,
                propertyChanged: (b, _, newValue) => ((HorzSegmentedList)b).IsClippedToBounds = (bool)newValue);

        /// <summary>Whether the child is cut at the strip's edges.</summary>
        public bool ClipChildren
        {
            get => (bool)GetValue(ClipChildrenProperty);
            set => SetValue(ClipChildrenProperty, value);
        }
    }
}

namespace Maui.Tabs
{
    // The app imports this namespace without using a member of it; a using needs a type in it.
    internal static class NamespaceMarker { }
}
