/*
 * Builds the content of a payment prompt for one pump in code, returning a StackLayout with a
 * question, a product and amount grid, and a pay button. Every binding resolves against the
 * nearest ancestor whose BindingContext is a Pay_VM, so the layout only shows data once it sits
 * inside such a view. Three data triggers watch SelectedPump.transactionDetails, and when it is
 * null they swap the layout into a no-amount state.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TorroRel.ViewModels;

namespace TorroRel.Views.TNDpay;

	public partial class PrepareTNDpayFuel : Microsoft.Maui.Controls.ContentView
	{
		private sealed partial class IndoorPayTemplate
		{
			internal object LoadDataTemplate()
			{
				// Builds a binding that walks up the visual tree to the first ancestor whose
				// BindingContext is a Pay_VM, instead of using the element's own context.
				static Binding ToPayViewModel(string path, object targetNullValue = null)
				{
					var binding = new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(Pay_VM)));
					// Only the trigger bindings pass a fallback, so that a null transactionDetails
					// comes through as "" and can match the trigger value.
					if (targetNullValue != null)
					{
						binding.TargetNullValue = targetNullValue;
					}
					return binding;
				}

				var stackLayout = new StackLayout
				{
					VerticalOptions = LayoutOptions.Start
				};

				var questionLabel = new Label
				{
					Text = "Möchtest Du diesen Vorgang bezahlen?",
					Margin = new Thickness(20.0, 10.0, 20.0, 0.0),
					TextColor = Colors.Black
				};
				// With a null transactionDetails the binding yields "", which equals Value, so the
				// trigger replaces the question with the no-amount notice and widens the margin to
				// 20 on all sides; any non-null details object never equals "", so the question
				// stays.
				var noAmountLabelTrigger = new DataTrigger(typeof(Label))
				{
					Binding = ToPayViewModel("SelectedPump.transactionDetails", ""),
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
					Value = new Thickness(20.0)
				});
				questionLabel.Triggers.Add(noAmountLabelTrigger);
				stackLayout.Children.Add(questionLabel);

				var grid = new Grid
				{
					RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto)),
					ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star)),
					Margin = new Thickness(0.0, 0.0, 0.0, 10.0)
				};
				// Hides the product and amount rows under the same null condition, so no empty
				// fields show.
				var noAmountGridTrigger = new DataTrigger(typeof(Grid))
				{
					Binding = ToPayViewModel("SelectedPump.transactionDetails", ""),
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
				// The caption stays in row 0, column 0 by default, and the bound value goes in
				// column 1 beside it.
				Grid.SetColumn(productLabel, 1);
				productLabel.SetBinding(Label.TextProperty, ToPayViewModel("SelectedPump.transactionDetails.goodsGroupClearText"));
				grid.Children.Add(productLabel);

				var amountCaptionLabel = new Label
				{
					Margin = new Thickness(0.0, -10.0, 0.0, 0.0),
					Text = "Betrag: ",
					HorizontalOptions = LayoutOptions.End
				};
				Grid.SetRow(amountCaptionLabel, 1);
				grid.Children.Add(amountCaptionLabel);

				var amountLabel = new Label
				{
					Margin = new Thickness(0.0, -10.0, 0.0, 0.0),
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetRow(amountLabel, 1);
				Grid.SetColumn(amountLabel, 1);
				// The amount is bound into its own span and a fixed euro span follows it, so the
				// currency sign trails the bound value.
				var amountSpan = new Span();
				amountSpan.SetBinding(Span.TextProperty, ToPayViewModel("SelectedPump.transactionDetails.amount"));
				var formattedString = new FormattedString();
				formattedString.Spans.Add(amountSpan);
				formattedString.Spans.Add(new Span { Text = "€" });
				amountLabel.FormattedText = formattedString;
				grid.Children.Add(amountLabel);
				stackLayout.Children.Add(grid);

				var button = new Button
				{
					Margin = new Thickness(0.0, -10.0, 0.0, 0.0),
					Text = "JETZT BEZAHLEN",
					HeightRequest = 30.0,
					Padding = new Thickness(-5.0)
				};
				button.SetBinding(Button.CommandProperty, ToPayViewModel("SelectFuelCommand"));
				// The goods group code of the pending transaction becomes the argument to
				// SelectFuelCommand.
				button.SetBinding(Button.CommandParameterProperty, ToPayViewModel("SelectedPump.transactionDetails.goodsGroupCode"));
				// In the no-amount state the button is rebound to SelectStationCommand with the
				// selected station's ID and relabelled, so pressing it refreshes the station
				// instead of starting a payment.
				var noAmountButtonTrigger = new DataTrigger(typeof(Button))
				{
					Binding = ToPayViewModel("SelectedPump.transactionDetails", ""),
					Value = ""
				};
				noAmountButtonTrigger.Setters.Add(new Setter
				{
					Property = Button.CommandProperty,
					Value = ToPayViewModel("SelectStationCommand")
				});
				noAmountButtonTrigger.Setters.Add(new Setter
				{
					Property = Button.CommandParameterProperty,
					Value = ToPayViewModel("SelectedStation.stationID")
				});
				noAmountButtonTrigger.Setters.Add(new Setter
				{
					Property = Button.TextProperty,
					Value = "AKTUALISIEREN"
				});
				button.Triggers.Add(noAmountButtonTrigger);
				stackLayout.Children.Add(button);
				return stackLayout;
			}
		}
	}
