/*
 * Builds in code the row template for a list of transactions: a three-column grid with the date,
 * station name and total, wrapped in a ViewCell. Each call to LoadDataTemplate returns a new cell.
 * Its bindings read the TimeOfTransaction, StationName and Total properties from whatever binding
 * context the cell is given.
 */
namespace TorroRel.Views.CardData {
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using TorroRel.Models;
    
    
    public partial class Card : ContentView {
        
        private sealed partial class TransactionCellTemplate {
            
            internal object LoadDataTemplate() {
                var textColorSetter = new Setter();
                var labelStyle = new Style(typeof(Label));
                var dateLabel = new Label();
                var stationLabel = new Label();
                var openSpan = new Span();
                var totalSpan = new Span();
                var closeSpan = new Span();
                var totalText = new FormattedString();
                var totalLabel = new Label();
                var grid = new Grid();
                var cell = new ViewCell();

                // The two Auto columns size to the date and the total. The Star column takes the
                // remaining width, so a long station name is truncated instead of pushing the
                // total off the row.
                grid.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                };

                textColorSetter.Property = Label.TextColorProperty;
                textColorSetter.Value = Colors.Black;
                labelStyle.Setters.Add(textColorSetter);
                // A keyless style added to the grid's resources applies implicitly to every Label
                // in the grid, so all three labels get black text.
                grid.Resources.Add(labelStyle);

                // The day.month.year format uses a 24-hour clock with zero-padded fields.
                dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(Transaction.TimeOfTransaction), stringFormat: "{0:dd.MM.yyyy HH:mm}"));
                dateLabel.Margin = new Thickness(5, 0, 0, 0);
                Grid.SetColumn(dateLabel, 0);
                grid.Children.Add(dateLabel);

                stationLabel.SetBinding(Label.TextProperty, new Binding(nameof(Transaction.StationName)));
                Grid.SetColumn(stationLabel, 1);
                stationLabel.LineBreakMode = LineBreakMode.TailTruncation;
                grid.Children.Add(stationLabel);

                Grid.SetColumn(totalLabel, 2);
                totalLabel.HorizontalTextAlignment = TextAlignment.End;
                totalLabel.Margin = new Thickness(0, 0, 5, 0);

                openSpan.Text = "(";
                totalText.Spans.Add(openSpan);

                // No format is given, so the total uses its default string for the current
                // culture. A total of 12.5 reads "(12.5 €)" once the fixed spans are added.
                totalSpan.SetBinding(Span.TextProperty, new Binding(nameof(Transaction.Total)));
                totalText.Spans.Add(totalSpan);

                closeSpan.Text = " €)";
                totalText.Spans.Add(closeSpan);

                totalLabel.FormattedText = totalText;
                grid.Children.Add(totalLabel);

                cell.View = grid;
                return cell;
            }
        }
    }
}
