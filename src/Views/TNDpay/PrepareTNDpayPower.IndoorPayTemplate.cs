/*
 * Builds the indoor payment view in code: a question label, a two-by-two grid showing product and
 * amount, and a pay button, stacked and returned as the template's content. Each binding resolves
 * against the nearest ancestor binding context of type Pay_VM. Three data triggers share one
 * condition: SelectedPump.transactionDetails is null or empty text. When it holds, they swap the
 * question for a no-amount notice, hide the grid and turn the button into a refresh of the
 * selected station.
 */
namespace TorroRel.Views.TNDpay;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TorroRel.ViewModels;

public partial class PrepareTNDpayPower : ContentView
{
    private sealed partial class IndoorPayTemplate
    {
        internal object LoadDataTemplate()
        {
            // Resolves against the first ancestor whose BindingContext is a Pay_VM, so the built
            // view needs such an ancestor once it is placed in the tree. Each call creates a new
            // Binding instance.
            static Binding PayBinding(string path) =>
                new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(Pay_VM)));

            // TargetNullValue turns a null transactionDetails into "". The triggers below, whose
            // Value is "", therefore also fire when there are no details; otherwise a null would
            // never match "".
            static Binding TransactionDetailsBinding()
            {
                var binding = PayBinding("SelectedPump.transactionDetails");
                binding.TargetNullValue = "";
                return binding;
            }

            var questionLabel = new Label
            {
                Text = "Möchtest Du diesen Vorgang bezahlen?",
                Margin = new Thickness(20, 10, 20, 0),
                TextColor = Colors.Black
            };
            // While no details exist, this replaces the question text with the notice and widens
            // the margin to 20 on all sides. The original text and margin come back once details
            // arrive.
            var noAmountLabelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = TransactionDetailsBinding(),
                Value = ""
            };
            noAmountLabelTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = "An dieser Säule ist TNDpay nur NACH dem Tankvorgang möglich. Aktuell ist hier kein Betrag offen."
            });
            noAmountLabelTrigger.Setters.Add(new Setter
            {
                Property = View.MarginProperty,
                Value = new Thickness(20)
            });
            questionLabel.Triggers.Add(noAmountLabelTrigger);

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                },
                Margin = new Thickness(0, 0, 0, 10)
            };
            // Hides both detail rows when nothing is owed, since their bindings would show only
            // empty values.
            var noAmountGridTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = TransactionDetailsBinding(),
                Value = ""
            };
            noAmountGridTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            });
            grid.Triggers.Add(noAmountGridTrigger);

            var productCaptionLabel = new Label
            {
                Text = "Produkt: ",
                HorizontalOptions = LayoutOptions.End
            };
            grid.Children.Add(productCaptionLabel);

            var productLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(productLabel, 1);
            productLabel.SetBinding(Label.TextProperty, PayBinding("SelectedPump.transactionDetails.goodsGroupClearText"));
            grid.Children.Add(productLabel);

            // The negative top margin pulls the second row 10 units up toward the first.
            var amountCaptionLabel = new Label
            {
                Margin = new Thickness(0, -10, 0, 0),
                Text = "Betrag: ",
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(amountCaptionLabel, 1);
            grid.Children.Add(amountCaptionLabel);

            var amountLabel = new Label
            {
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(amountLabel, 1);
            Grid.SetColumn(amountLabel, 1);
            // The bound amount is followed by a fixed euro-sign span, so an amount of 12.34 reads
            // "12.34€".
            var amountSpan = new Span();
            amountSpan.SetBinding(Span.TextProperty, PayBinding("SelectedPump.transactionDetails.amount"));
            var euroSpan = new Span { Text = "€" };
            var formattedString = new FormattedString();
            formattedString.Spans.Add(amountSpan);
            formattedString.Spans.Add(euroSpan);
            amountLabel.FormattedText = formattedString;
            grid.Children.Add(amountLabel);

            var button = new Button
            {
                Margin = new Thickness(0, -10, 0, 0),
                Text = "JETZT BEZAHLEN",
                HeightRequest = 30,
                Padding = new Thickness(-5)
            };
            // The pay command gets the current transaction's goods group code as its parameter.
            button.SetBinding(Button.CommandProperty, PayBinding("SelectFuelCommand"));
            button.SetBinding(Button.CommandParameterProperty, PayBinding("SelectedPump.transactionDetails.goodsGroupCode"));
            // The setter values here are Bindings, so while there are no details the button is
            // rebound to SelectStationCommand with the selected station's ID and reads
            // AKTUALISIEREN. When details appear, the pay bindings set above apply again.
            var noAmountButtonTrigger = new DataTrigger(typeof(Button))
            {
                Binding = TransactionDetailsBinding(),
                Value = ""
            };
            noAmountButtonTrigger.Setters.Add(new Setter
            {
                Property = Button.CommandProperty,
                Value = PayBinding("SelectStationCommand")
            });
            noAmountButtonTrigger.Setters.Add(new Setter
            {
                Property = Button.CommandParameterProperty,
                Value = PayBinding("SelectedStation.stationID")
            });
            noAmountButtonTrigger.Setters.Add(new Setter
            {
                Property = Button.TextProperty,
                Value = "AKTUALISIEREN"
            });
            button.Triggers.Add(noAmountButtonTrigger);

            // The order in which children are added sets their vertical order: question, details
            // grid, then button.
            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            stackLayout.Children.Add(questionLabel);
            stackLayout.Children.Add(grid);
            stackLayout.Children.Add(button);
            return stackLayout;
        }
    }
}
