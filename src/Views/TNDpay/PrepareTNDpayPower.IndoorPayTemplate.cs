namespace TorroRel.Views.TNDpay;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TorroRel.ViewModels;

public partial class PrepareTNDpayPower : ContentView
{
    private sealed partial class IndoorPayTemplate
    {
        /// <summary>
        /// Builds one row for a pump: a prompt, a product/amount grid and a button. All bindings
        /// resolve against the nearest ancestor whose BindingContext is a Pay_VM, not against the
        /// row's own item.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // FindAncestorBindingContext walks up the visual tree, so these bindings yield nothing
            // until the row is attached under a Pay_VM context.
            static Binding PayBinding(string path) =>
                new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(Pay_VM)));

            static Binding TransactionDetailsBinding()
            {
                var binding = PayBinding("SelectedPump.transactionDetails");
                // A null transactionDetails is mapped to "", so the three triggers comparing
                // against "" fire both when details are null and when they are empty text.
                binding.TargetNullValue = "";
                return binding;
            }

            var label1 = new Label
            {
                Text = "Möchtest Du diesen Vorgang bezahlen?",
                Margin = new Thickness(20, 10, 20, 0),
                TextColor = Colors.Black
            };
            // With no open amount, the prompt text is swapped for the explanation that paying only
            // works after fuelling, and it gets an even 20 margin.
            var dataTrigger1 = new DataTrigger(typeof(Label))
            {
                Binding = TransactionDetailsBinding(),
                Value = ""
            };
            dataTrigger1.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = "An dieser Säule ist TNDpay nur NACH dem Tankvorgang möglich. Aktuell ist hier kein Betrag offen."
            });
            dataTrigger1.Setters.Add(new Setter
            {
                Property = View.MarginProperty,
                Value = new Thickness(20)
            });
            label1.Triggers.Add(dataTrigger1);

            var grid1 = new Grid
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
            // Hides the product and amount rows when there is no transaction, so no empty
            // "Produkt:" or "€" is left showing.
            var dataTrigger2 = new DataTrigger(typeof(Grid))
            {
                Binding = TransactionDetailsBinding(),
                Value = ""
            };
            dataTrigger2.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            });
            grid1.Triggers.Add(dataTrigger2);

            var label2 = new Label
            {
                Text = "Produkt: ",
                HorizontalOptions = LayoutOptions.End
            };
            grid1.Children.Add(label2);

            var label3 = new Label
            {
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(label3, 1);
            label3.SetBinding(Label.TextProperty, PayBinding("SelectedPump.transactionDetails.goodsGroupClearText"));
            grid1.Children.Add(label3);

            var label4 = new Label
            {
                Margin = new Thickness(0, -10, 0, 0),
                Text = "Betrag: ",
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(label4, 1);
            grid1.Children.Add(label4);

            var label5 = new Label
            {
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label5, 1);
            Grid.SetColumn(label5, 1);
            var span1 = new Span();
            span1.SetBinding(Span.TextProperty, PayBinding("SelectedPump.transactionDetails.amount"));
            var span2 = new Span { Text = "€" };
            var formattedString1 = new FormattedString();
            formattedString1.Spans.Add(span1);
            formattedString1.Spans.Add(span2);
            label5.FormattedText = formattedString1;
            grid1.Children.Add(label5);

            var button1 = new Button
            {
                Margin = new Thickness(0, -10, 0, 0),
                Text = "JETZT BEZAHLEN",
                HeightRequest = 30,
                Padding = new Thickness(-5)
            };
            button1.SetBinding(Button.CommandProperty, PayBinding("SelectFuelCommand"));
            // The goods group code is passed so the pay command knows which product is being paid.
            button1.SetBinding(Button.CommandParameterProperty, PayBinding("SelectedPump.transactionDetails.goodsGroupCode"));
            // With no open amount, the trigger swaps the command, its parameter and the caption
            // together, so the button reloads the selected station instead of paying. When details
            // arrive, the trigger deactivates and the pay bindings set above take effect again.
            var dataTrigger3 = new DataTrigger(typeof(Button))
            {
                Binding = TransactionDetailsBinding(),
                Value = ""
            };
            // The setter values are Binding objects, so they are applied as live bindings rather
            // than fixed values.
            dataTrigger3.Setters.Add(new Setter
            {
                Property = Button.CommandProperty,
                Value = PayBinding("SelectStationCommand")
            });
            dataTrigger3.Setters.Add(new Setter
            {
                Property = Button.CommandParameterProperty,
                Value = PayBinding("SelectedStation.stationID")
            });
            dataTrigger3.Setters.Add(new Setter
            {
                Property = Button.TextProperty,
                Value = "AKTUALISIEREN"
            });
            button1.Triggers.Add(dataTrigger3);

            var stackLayout1 = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            stackLayout1.Children.Add(label1);
            stackLayout1.Children.Add(grid1);
            stackLayout1.Children.Add(button1);
            return stackLayout1;
        }
    }
}
