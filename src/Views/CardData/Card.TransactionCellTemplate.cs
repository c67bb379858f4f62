namespace TorroRel.Views.CardData {
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using TorroRel.Models;
    
    
    public partial class Card : ContentView {
        
        private sealed partial class TransactionCellTemplate {
            
            internal object LoadDataTemplate() {
                var ds1 = new Setter();
                var ds2 = new Style(typeof(Label));
                var l1 = new Label();
                var l2 = new Label();
                var r5 = new Span();
                var r6 = new Span();
                var r3 = new Span();
                var fs1 = new FormattedString();
                var l3 = new Label();
                var g1 = new Grid();
                var vc1 = new ViewCell();

                // The outer Auto columns fit the date and the total, and the star column takes
                // what width is left, so only the station name gets squeezed and cut at the tail.
                g1.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                };

                ds1.Property = Label.TextColorProperty;
                ds1.Value = Colors.Black;
                ds2.Setters.Add(ds1);
                // This Style has no key, so it applies to every Label inside the grid and turns
                // all three texts black.
                g1.Resources.Add(ds2);

                // Day.month.year with 24-hour time.
                l1.SetBinding(Label.TextProperty, new Binding(nameof(Transaction.TimeOfTransaction), stringFormat: "{0:dd.MM.yyyy HH:mm}"));
                l1.Margin = new Thickness(5, 0, 0, 0);
                Grid.SetColumn(l1, 0);
                g1.Children.Add(l1);

                l2.SetBinding(Label.TextProperty, new Binding(nameof(Transaction.StationName)));
                Grid.SetColumn(l2, 1);
                l2.LineBreakMode = LineBreakMode.TailTruncation;
                g1.Children.Add(l2);

                Grid.SetColumn(l3, 2);
                l3.HorizontalTextAlignment = TextAlignment.End;
                l3.Margin = new Thickness(0, 0, 5, 0);

                r5.Text = "(";
                fs1.Spans.Add(r5);

                // Total has no string format, so it shows in its default text form between "(" and
                // " €)".
                r6.SetBinding(Span.TextProperty, new Binding(nameof(Transaction.Total)));
                fs1.Spans.Add(r6);

                r3.Text = " €)";
                fs1.Spans.Add(r3);

                l3.FormattedText = fs1;
                g1.Children.Add(l3);

                vc1.View = g1;
                return vc1;
            }
        }
    }
}
