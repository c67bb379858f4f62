using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using TorroRel.Helpers;
using TorroRel.Models;
using TorroRel.Services;
using TorroRel.ViewModels;
using Binding = Microsoft.Maui.Controls.Binding;
using Label = Microsoft.Maui.Controls.Label;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace TorroRel.Views.TNDpay;

public partial class PrepareTNDpayPower : ContentView
{
    public PrepareTNDpayPower()
    {
        InitializeComponent();

        BindingContextChanged += (_, _) =>
        {
            // The setup runs on every BindingContext change but does work only when the new
            // context is a Pay_VM; any other context leaves the view unchanged.
            if (BindingContext is Pay_VM pay_Vm)
            {
                // wichtigste Initialisierung der MAP
                var tndpayPage = Ioc.Default.GetRequiredService<TNDpayPage>();
                tndpayPage.ConfigureMap();

                PaymentPicker.SelectedIndex = 0;


                // Nothing further happens without an entered EVSE ID. The map is only built when
                // exactly one charge point matches it.
                if (!string.IsNullOrEmpty(pay_Vm.EvseId) && Application.Current != null && !string.IsNullOrEmpty(Application.Current.UserAppTheme.ToString()))
                {
                    // Dummynummer: TNDP-DEU-342823-2
                    if (pay_Vm is { LadestationVMs: not null, SelectChargePointCommand: not null })
                    {
                        // A missing or null ChargePoints list counts as no match, so the user sees
                        // the status message instead of an empty map.
                        if (!(pay_Vm.ChargePoints?.Any(x => x != null && x.EvseId == pay_Vm.EvseId) ?? false))
                        {
                            #pragma warning disable VSTHRD110 // Asynchrone Aufrufe von anwendbaren Methoden warten
                            // Eingabefeld setzen
                            pay_Vm.StatusMessage = $"Nach Prüfung der EVSE-ID {pay_Vm.EvseId} wird leider keine Ladestation gefunden (Tritt gelegentlich auf wegen Verbindungsproblemen)!";
                            // Clearing the list and address keeps results from an earlier lookup
                            // from staying on screen beside the error message.
                            pay_Vm.ChargePoints = [];
                            pay_Vm.Address = "";
                            #pragma warning restore VSTHRD110 // Asynchrone Aufrufe von anwendbaren Methoden warten
                            return;
                        }

                        Location? location = null;


                        // More than one charge point for a single EVSE ID gets the same "not
                        // found" message and cleared state as no match.
                        if (pay_Vm.ChargePoints != null && pay_Vm.ChargePoints.Length > 1)
                        {
                            #pragma warning disable VSTHRD110 // Asynchrone Aufrufe von anwendbaren Methoden warten
                            // Eingabefeld setzen
                            pay_Vm.StatusMessage = $"Nach Prüfung der EVSE-ID {pay_Vm.EvseId} wird leider keine Ladestation gefunden (Tritt gelegentlich auf wegen Verbindungsproblemen)!";
                            pay_Vm.ChargePoints = [];
                            pay_Vm.Address = "";
                            #pragma warning restore VSTHRD110 // Asynchrone Aufrufe von anwendbaren Methoden warten
                            return;
                        }
                        else if (pay_Vm.ChargePoints?.Length == 1)
                        {
                            var chargePoint = pay_Vm.ChargePoints.FirstOrDefault();
                            // Only the latitude is checked for null, so the longitude is taken to
                            // be present whenever the latitude is.
                            if (chargePoint?.EvseInfo != null && chargePoint.EvseInfo.StoreGeoLat != null)
                            {
                                location = new Location(chargePoint.EvseInfo.StoreGeoLat.Value, chargePoint.EvseInfo.StoreGeoLng!.Value);
                            }
                        }

                        #pragma warning disable VSTHRD110 // Asynchrone Aufrufe von anwendbaren Methoden warten
                        if (location != null)
                        {
                            var map = new Map
                            {
                                MapType = MapType.Street,
                                Pins =
                                {
                                    new Pin
                                    {
                                        Type = PinType.Place,
                                        Label = "Ladestation",
                                        Location = location
                                    }
                                },
                                IsVisible = true
                            };
                            // A radius of 0.05 miles is about 80 m, which frames the single pin at
                            // street level.
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(location, Distance.FromMiles(.05)));
                            // Adding the map to the grid is queued on the main thread because
                            // changing the visual tree is a UI operation.
                            Device.BeginInvokeOnMainThread(() => MapGrid.Add(map));
                        }

                        #pragma warning restore VSTHRD110 // Asynchrone Aufrufe von anwendbaren Methoden warten
                    }
                }
            }

        };
    }

    /// <summary>
    /// Each access builds a new template. Every item shows ID, maximum power and state, and the
    /// state is also exposed to screen readers.
    /// </summary>
    public static DataTemplate ChargePointTemplate => new(() =>
    {
        var evseIdLabel = new Label();
        evseIdLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChargePoint.EvseId)));

        var maxPowerLabel = new Label();
        maxPowerLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChargePoint.MaxPower)));

        var stateLabel = new Label();
        stateLabel.SetBinding(Label.TextProperty, new Binding(nameof(ChargePoint.State)));
        stateLabel.SetBinding(SemanticProperties.DescriptionProperty, new Binding(nameof(ChargePoint.State)));

        var tapGesture = new TapGestureRecognizer();
        // The command is found on the nearest ancestor whose BindingContext is a Pay_VM, because
        // each item's own context is a ChargePoint.
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
            new Binding(nameof(Pay_VM.SelectChargePointCommand),
                source: new RelativeSource(RelativeSourceMode.FindAncestorBindingContext) { AncestorType = typeof(Pay_VM) }));
        // The tapped item's EVSE ID is passed as the parameter, so the command selects by ID.
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(ChargePoint.EvseId)));

        var layout = new VerticalStackLayout
        {
            Children = { evseIdLabel, maxPowerLabel, stateLabel }
        };
        layout.GestureRecognizers.Add(tapGesture);
        return layout;
    });
}
