// Stands in for the phone's screen (MAUI's Android host draws and takes touches); not the real thing.
// Render() writes the window's page, or the top popup over it, as numbered lines: only what is
// visible. Do() carries out "tap N", "type N text" and "back" on what the last Render() numbered;
// "tap 0" is a tap outside the top popup.
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls.Maps;
using Mopups.Services;
using Sharpnado.Tabs;

namespace TorroRel.Host;

public sealed class Screen(Window window)
{
    static readonly MethodInfo SendTapped =
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    sealed record Target(VisualElement? Element, Action? Tap, Action<string>? Type);

    readonly List<Target> _targets = new();
    readonly StringBuilder _out = new();
    // CollectionView has no handler here: its item views are made from the template and kept.
    readonly ConditionalWeakTable<ItemsView, List<(object? Item, View View)>> _itemViews = new();

    /// <summary>The screen as text; it only looks, so it does not keep the UI from settling.</summary>
    public string Render() => HostPlatform.Ui.Invoke(() =>
    {
        _targets.Clear();
        _out.Clear();
        var popups = MopupService.Instance.PopupStack;
        Page? top = popups.Count > 0 ? popups[^1] : null;
        _out.Append("=== ").Append(Name(window.Page));
        if (top != null) _out.Append(" | popup ").Append(Name(top)).Append(popups.Count > 1 ? $" (+{popups.Count - 1} below)" : "");
        _out.AppendLine();
        Walk(top ?? window.Page, 1);
        return _out.ToString();
    }, quiet: true);

    /// <summary>Carries out one typed command; returns a line to show, or null.</summary>
    public string? Do(string command)
    {
        var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        int n = 0;
        if (parts.Length >= 2 && !int.TryParse(parts[1], out n)) return "N must be a number";
        return HostPlatform.Ui.Invoke(() => (parts.FirstOrDefault(), n) switch
        {
            ("tap", 0) when parts.Length > 1 => Outside(),
            ("tap", > 0) when n <= _targets.Count => Run(n, _targets[n - 1].Tap, t => t()),
            ("type", > 0) when n <= _targets.Count => Run(n, _targets[n - 1].Type, t => t(parts.Length > 2 ? parts[2] : "")),
            ("tap" or "type", _) => $"no [{n}] on the screen",
            ("back", _) => Back(),
            _ => "commands: tap N | tap 0 (outside the popup) | type N text | back | quit",
        });
    }

    string? Run<T>(int n, T? action, Action<T> run) where T : Delegate
    {
        if (action == null) return $"[{n}] does not take that";
        if (_targets[n - 1].Element is { IsEnabled: false }) return $"[{n}] is disabled";
        try { run(action); }
        catch (Exception e) { return "[error] " + (e is TargetInvocationException { InnerException: { } inner } ? inner : e); }
        return null;
    }

    // A tap on the dimmed background around the top popup.
    static string? Outside()
    {
        if (MopupService.Instance.PopupStack.LastOrDefault() is not { } top) return "(no popup)";
        _ = top.SendBackgroundClick();
        return null;
    }

    // Android's back key closes the top popup; without one it does nothing here.
    static string? Back()
    {
        if (MopupService.Instance.PopupStack.Count == 0) return "(no popup to close)";
        _ = MopupService.Instance.PopAsync();
        return null;
    }

    void Line(int depth, string text, VisualElement? element = null, Action? tap = null, Action<string>? type = null)
    {
        _targets.Add(new Target(element, tap, type));
        _out.Append(' ', depth * 2).Append('[').Append(_targets.Count).Append("] ").AppendLine(text);
    }

    void Note(int depth, string text) => _out.Append(' ', depth * 2).AppendLine(text);

    void Walk(Element? e, int d)
    {
        // What the app's templates throw would crash the phone; here it shows in its place.
        try { WalkUnsafe(e, d); }
        catch (Exception ex) { Note(d, $"[error] {ex.GetType().Name}: {ex.Message}"); }
    }

    void WalkUnsafe(Element? e, int d)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
        // A tap runs every tap recognizer on the element through the internal SendTapped, without
        // checking NumberOfTapsRequired or Buttons, which a real touch must match.
        Action? tap = taps is { Count: > 0 } ? () => taps.ForEach(t => SendTapped.Invoke(t, [e, null])) : null;
        var ve = e as VisualElement;
        switch (e)
        {
            case Label l:
                var text = l.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : l.Text;
                if (!string.IsNullOrWhiteSpace(text) || tap != null) Line(d, "text " + Q(text), ve, tap);
                return;
            case Button b:
                Line(d, "button " + (string.IsNullOrEmpty(b.Text) ? Src(b.ImageSource) : Q(b.Text)) + Off(b), b, b.SendClicked);
                return;
            case ImageButton ib:
                Line(d, "button " + Src(ib.Source) + Off(ib), ib, ib.SendClicked);
                return;
            case Entry or Editor:
                var input = (InputView)e;
                Line(d, $"{(e is Entry ? "entry" : "editor")} {Q(e is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text)} ({Q(input.Placeholder)})",
                    input, tap, s =>
                    {
                        // The whole text arrives in one assignment and Completed follows at once,
                        // so TextChanged fires once rather than per keystroke as with a phone
                        // keyboard.
                        input.Text = s;
                        if (e is Entry entry) entry.SendCompleted(); else ((Editor)e).SendCompleted();
                    });
                return;
            case Switch sw:
                Line(d, "switch " + (sw.IsToggled ? "on" : "off"), sw, () => sw.IsToggled = !sw.IsToggled);
                return;
            case CheckBox cb:
                Line(d, "checkbox " + (cb.IsChecked ? "[x]" : "[ ]"), cb, () => cb.IsChecked = !cb.IsChecked);
                return;
            case Picker p:
                Line(d, $"picker {Q(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : p.Title)} [{string.Join(" | ", p.Items)}]", p, null,
                    s => p.SelectedIndex = int.TryParse(s, out var i) ? i : p.Items.IndexOf(s));
                return;
            case Slider sl:
                Line(d, $"slider {sl.Value:0.##} ({sl.Minimum:0.##}..{sl.Maximum:0.##})", sl, null, s =>
                {
                    // Only DragCompleted is sent, with no DragStarted before it as a real drag
                    // would raise, and ValueChanged fires once for the jump.
                    sl.Value = double.Parse(s, CultureInfo.InvariantCulture);
                    ((ISliderController)sl).SendDragCompleted();
                });
                return;
            case ActivityIndicator ai:
                if (ai.IsRunning) Note(d, "(busy)");
                return;
            case ListView lv:
                var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
                Note(d, $"list ({cells.Count})");
                for (int i = 0; i < cells.Count; i++)
                {
                    var (cell, index) = (cells[i], i);
                    Line(d + 1, "item" + (cell is TextCell tc ? $" {Q(tc.Text)} {Q(tc.Detail)}" : ""), lv, () => lv.NotifyRowTapped(index, cell));
                    if (cell is ViewCell vc) Walk(vc.View, d + 2);
                }
                return;
            case ItemsView iv:
                Items(iv, d);
                return;
            case RefreshView rv when tap == null:
                // A pull on the list: MAUI runs the view's Command when IsRefreshing turns true.
                Line(d, "refresh" + (rv.IsRefreshing ? " (busy)" : ""), rv, () => rv.IsRefreshing = true);
                Walk(rv.Content, d + 1);
                return;
            case Microsoft.Maui.Controls.Maps.Map map:
                var region = map.VisibleRegion;
                Line(d, region == null ? "map" : string.Create(CultureInfo.InvariantCulture,
                        $"map {region.Center.Latitude:0.####},{region.Center.Longitude:0.####} r={region.Radius.Kilometers:0.#}km"),
                    map, region == null ? null : () => map.SendMapClick(region.Center));
                foreach (var pin in map.Pins.ToList())
                    Line(d + 1, $"pin {Q(pin.Label)} {Q(pin.Address)}", map, () => pin.SendMarkerClick());
                foreach (var line in map.MapElements.OfType<Polyline>().ToList())
                    Note(d + 1, string.Create(CultureInfo.InvariantCulture,
                        $"line {line.Geopath.Count} points {line.Geopath.FirstOrDefault()?.Latitude:0.####},{line.Geopath.FirstOrDefault()?.Longitude:0.####} -> {line.Geopath.LastOrDefault()?.Latitude:0.####},{line.Geopath.LastOrDefault()?.Longitude:0.####}"));
                return;
            case ViewSwitcher vs:
                Walk(vs.Children.ElementAtOrDefault(vs.SelectedIndex) as Element, d);
                return;
            case TabHostView th:
                Tabs(th, d);
                return;
            case Image img when tap != null:
                Line(d, "image " + Src(img.Source), img, tap);
                return;
        }
        if (tap != null) Line(d++, "tap:", ve, tap);
        foreach (var child in ((IVisualTreeElement)e).GetVisualChildren())
            Walk(child as Element, d);
    }

    void Items(ItemsView iv, int d)
    {
        var items = iv.ItemsSource?.Cast<object?>().ToList() ?? new();
        var old = _itemViews.GetValue(iv, _ => new());
        var made = new List<(object? Item, View View)>();
        // Unlike a real CollectionView, which realizes only items near the viewport, every item
        // here gets a view and is listed.
        foreach (var item in items)
        {
            int at = old.FindIndex(o => Equals(o.Item, item));
            if (at >= 0) { made.Add(old[at]); old.RemoveAt(at); }
            else made.Add((item, MakeItemView(iv, item)));
        }
        old.ForEach(o => o.View.Parent = null);
        _itemViews.AddOrUpdate(iv, made);

        if (items.Count == 0 && iv.EmptyView is string empty) Note(d, "list: " + Q(empty));
        else Note(d, $"list ({items.Count})");
        var selectable = iv is SelectableItemsView { SelectionMode: not SelectionMode.None };
        foreach (var (item, view) in made)
        {
            var selected = iv is SelectableItemsView sv && (Equals(sv.SelectedItem, item) || sv.SelectedItems?.Contains(item) == true);
            if (selectable) Line(d + 1, "item" + (selected ? " *" : ""), iv, () => Select((SelectableItemsView)iv, item));
            else Note(d + 1, "-");
            Walk(view, d + 2);
        }
    }

    static View MakeItemView(ItemsView iv, object? item)
    {
        var template = iv.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, iv) : iv.ItemTemplate;
        var content = template?.CreateContent();
        var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
        view.BindingContext = item;  // before Parent, so the page's context never reaches it
        view.Parent = iv;
        return view;
    }

    // A touch on an item selects it; MAUI then raises SelectionChanged and SelectionChangedCommand.
    static void Select(SelectableItemsView list, object? item)
    {
        // In multiple mode a tap toggles the item: Remove returns false when it was not selected,
        // and then it is added.
        if (list.SelectionMode == SelectionMode.Single) list.SelectedItem = item;
        else if (!list.SelectedItems.Remove(item!)) list.SelectedItems.Add(item!);
    }

    void Tabs(TabHostView th, int d)
    {
        Note(d, "tabs");
        foreach (var tab in th.Tabs.Where(t => t.IsVisible))
        {
            var label = tab is BottomTabItem { Label: { Length: > 0 } text } ? Q(text) : Src(tab.IconImageSource);
            var badge = tab is BottomTabItem { Badge: { IsVisible: true, Text: var b } } ? $" ({b})" : "";
            Line(d + 1, (tab.IsSelectable ? $"tab {th.IndexOf(tab)} " : "tabbutton ") + label + badge + (tab.IsSelected ? " *" : ""),
                tab, tab.Tap);
        }
    }

    static string Name(Page? page) => page == null ? "(no page)"
        : page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : $" \"{page.Title}\"");

    static string Off(VisualElement v) => v.IsEnabled ? "" : " (disabled)";

    static string Q(string? s)
    {
        s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
        return "\"" + (s.Length > 120 ? s[..117] + "..." : s) + "\"";
    }

    static string Src(ImageSource? source) => "<" + source switch
    {
        FileImageSource f => f.File,
        UriImageSource u => u.Uri?.Segments.LastOrDefault(),
        null => "",
        _ => source.GetType().Name,
    } + ">";
}
