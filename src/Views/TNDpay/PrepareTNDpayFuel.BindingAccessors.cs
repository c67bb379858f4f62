using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using TorroRel.Models.Transactions;
using TorroRel.ViewModels;
namespace TorroRel.Views.TNDpay;

public partial class PrepareTNDpayFuel : ContentView
{
    // {Binding Path=EditFieldCommand, Mode=OneWay, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IRelayCommand<string> EditFieldCommand, bool Resolved) GetEditFieldCommand(Pay_VM b)
    {
        // Every getter here returns a pair: the value at the end of the binding path and a flag
        // that is true only when each link of the path was non-null. The pair lets the binding
        // tell a real value from a broken path.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.EditFieldCommand, true);
        }
        // A null view model gives (null, false). The binding then treats the path as unresolved
        // and does not run a null command.
        return default;
    }

    // {Binding Path=EditFieldCommand, Mode=OneWay, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object EditFieldCommandSource(Pay_VM b)
    {
        // This returns the object whose change notifications the binding watches for this path.
        // Here that is the view model itself, because EditFieldCommand sits directly on it.
        return b;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool IsCommunicating, bool Resolved) GetIsCommunicating(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.IsCommunicating, true);
        }
        return default;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetIsCommunicating(Pay_VM b, bool d)
    {
        // Setters follow the same null rule as getters. If any link of the path is null, the value
        // from the control is dropped silently and nothing is thrown.
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.IsCommunicating = d;
            return;
        }
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object IsCommunicatingSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool IsCommunicating, bool Resolved) GetIsCommunicating2(Pay_VM b)
    {
        // Same path and body as GetIsCommunicating. This is a separate accessor for a second binding to
        // IsCommunicating, so keep both in step if the property changes.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.IsCommunicating, true);
        }
        return default;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetIsCommunicating2(Pay_VM b, bool d)
    {
        // Same as SetIsCommunicating. It serves the second IsCommunicating binding.
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.IsCommunicating = d;
            return;
        }
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object IsCommunicating2Source(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=PendingTransaction, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool PendingTransaction, bool Resolved) GetPendingTransaction(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.PendingTransaction, true);
        }
        return default;
    }

    // {Binding Path=PendingTransaction, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetPendingTransaction(Pay_VM b, bool d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.PendingTransaction = d;
            return;
        }
    }

    // {Binding Path=PendingTransaction, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object PendingTransactionSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=PendingTransaction, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool PendingTransaction, bool Resolved) GetPendingTransaction2(Pay_VM b)
    {
        // Same as GetPendingTransaction. It serves a second PendingTransaction binding.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.PendingTransaction, true);
        }
        return default;
    }

    // {Binding Path=PendingTransaction, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetPendingTransaction2(Pay_VM b, bool d)
    {
        // Same as SetPendingTransaction. It writes PendingTransaction back for the second binding.
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.PendingTransaction = d;
            return;
        }
    }

    // {Binding Path=PendingTransaction, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object PendingTransaction2Source(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedStation.LogoPath, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string LogoPath, bool Resolved) GetSelectedStationLogoPath(Pay_VM b)
    {
        // The path walks Pay_VM, then SelectedStation, then LogoPath. _0 is reused as object for
        // every link and cast back at each step, so the casts must match the declared types of
        // SelectedStation and LogoPath.
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                return (((LANTALORStation)_0).LogoPath, true);
            }
        }
        // With no station selected this returns (null, false), and the logo binding treats the
        // path as unresolved.
        return default;
    }

    // {Binding Path=SelectedStation.LogoPath, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedStationLogoPath(Pay_VM b, string d)
    {
        // Writing the logo path changes the selected station object itself, not the view model.
        // With no station selected the write is skipped.
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                ((LANTALORStation)_0).LogoPath = d;
                return;
            }
        }
    }

    // {Binding Path=SelectedStation.LogoPath, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationLogoPathSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedStation.LogoPath, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationLogoPathStationSource(Pay_VM b)
    {
        // The second link of the path. Changes to the station's own properties are watched through
        // the object returned here. Unlike the getter, this dereferences b with no null check.
        return b.SelectedStation;
    }

    // {Binding Path=SelectedStation.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string Name, bool Resolved) GetSelectedStationName(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                // The member is lower-case name on the station. The tuple element is called Name
                // only for the binding.
                return (((LANTALORStation)_0).name, true);
            }
        }
        return default;
    }
    
    // {Binding Path=SelectedStation.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedStationName(Pay_VM b, string d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                ((LANTALORStation)_0).name = d;
                return;
            }
        }
    }
    
    // {Binding Path=SelectedStation.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationNameSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedStation.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationNameStationSource(Pay_VM b)
    {
        // This returns the station for change tracking of its name, in the same way as SelectedStationLogoPathStationSource.
        return b.SelectedStation;
    }
    
    // {Binding Path=SelectedStation.adress.street, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string Street, bool Resolved) GetSelectedStationAdressStreet(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                // A station can exist without an address. That case is its own null check and
                // returns default, not an empty street.
                _0 = ((LANTALORStation)_0).adress;
                if (_0 != null)
                {
                    return (((Adress)_0).street, true);
                }
            }
        }
        // The result is (null, false) whenever the view model, the station or its address is
        // missing.
        return default;
    }

    // {Binding Path=SelectedStation.adress.street, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedStationAdressStreet(Pay_VM b, string d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                _0 = ((LANTALORStation)_0).adress;
                if (_0 != null)
                {
                    ((Adress)_0).street = d;
                    return;
                }
            }
        }
    }

    // {Binding Path=SelectedStation.adress.street, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressStreetSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedStation.adress.street, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressStreetStationSource(Pay_VM b)
    {
        return b.SelectedStation;
    }

    // {Binding Path=SelectedStation.adress.street, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressStreetAdressSource(Pay_VM b)
    {
        // The third link. Address fields are watched through the object returned here. It reads
        // SelectedStation.adress with no check on the station.
        return b.SelectedStation.adress;
    }

    // {Binding Path=SelectedStation.adress.zip, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (int Zip, bool Resolved) GetSelectedStationAdressZip(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                // The same three-step walk as GetSelectedStationAdressStreet, ending in the int zip.
                _0 = ((LANTALORStation)_0).adress;
                if (_0 != null)
                {
                    return (((Adress)_0).zip, true);
                }
            }
        }
        // For zip the default is (0, false). The false flag keeps a missing address apart from a
        // stored zip of 0.
        return default;
    }
    
    // {Binding Path=SelectedStation.adress.zip, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedStationAdressZip(Pay_VM b, int d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                // A zip is only stored when both the station and its address exist.
                _0 = ((LANTALORStation)_0).adress;
                if (_0 != null)
                {
                    ((Adress)_0).zip = d;
                    return;
                }
            }
        }
    }
    
    // {Binding Path=SelectedStation.adress.zip, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressZipSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedStation.adress.zip, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressZipStationSource(Pay_VM b)
    {
        return b.SelectedStation;
    }

    // {Binding Path=SelectedStation.adress.zip, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressZipAdressSource(Pay_VM b)
    {
        // This returns the address so that zip changes are tracked.
        return b.SelectedStation.adress;
    }

    // {Binding Path=SelectedStation.adress.city, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string City, bool Resolved) GetSelectedStationAdressCity(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                _0 = ((LANTALORStation)_0).adress;
                if (_0 != null)
                {
                    // The same three-step walk, ending in city.
                    return (((Adress)_0).city, true);
                }
            }
        }
        return default;
    }
    
    // {Binding Path=SelectedStation.adress.city, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedStationAdressCity(Pay_VM b, string d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                _0 = ((LANTALORStation)_0).adress;
                if (_0 != null)
                {
                    ((Adress)_0).city = d;
                    return;
                }
            }
        }
    }
    
    // {Binding Path=SelectedStation.adress.city, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressCitySource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedStation.adress.city, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressCityStationSource(Pay_VM b)
    {
        return b.SelectedStation;
    }

    // {Binding Path=SelectedStation.adress.city, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationAdressCityAdressSource(Pay_VM b)
    {
        // This returns the address so that city changes are tracked.
        return b.SelectedStation.adress;
    }

    // {Binding Path=SelectedStation.distance, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (double Distance, bool Resolved) GetSelectedStationDistance(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                // distance is a double taken as stored. No units or rounding are applied here.
                return (((LANTALORStation)_0).distance, true);
            }
        }
        // For distance the default is (0.0, false), which keeps a missing station apart from a
        // distance of zero.
        return default;
    }

    // {Binding Path=SelectedStation.distance, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedStationDistance(Pay_VM b, double d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedStation;
            if (_0 != null)
            {
                ((LANTALORStation)_0).distance = d;
                return;
            }
        }
    }
    
    // {Binding Path=SelectedStation.distance, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationDistanceSource(Pay_VM b)
    {
        return b;
    }
    
    // {Binding Path=SelectedStation.distance, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedStationDistanceStationSource(Pay_VM b)
    {
        return b.SelectedStation;
    }
    
    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool IsCommunicating, bool Resolved) GetIsCommunicating3(Pay_VM b)
    {
        // This is a fourth IsCommunicating accessor, identical to GetIsCommunicating, for yet another binding on
        // this view.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.IsCommunicating, true);
        }
        return default;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetIsCommunicating3(Pay_VM b, bool d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.IsCommunicating = d;
            return;
        }
    }
    
    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object IsCommunicating3Source(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=AbortPaymentCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand AbortPaymentCommand, bool Resolved) GetAbortPaymentCommand(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // Commands have a getter and a change source only. No setter exists, so the binding
            // can never replace the command.
            return (_0.AbortPaymentCommand, true);
        }
        return default;
    }

    // {Binding Path=AbortPaymentCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object AbortPaymentCommandSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedPump.pumpID, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (int PumpID, bool Resolved) GetSelectedPumpPumpID(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            // The path runs through SelectedPump, which is a separate link from SelectedStation.
            // With no pump selected the getter yields (0, false).
            _0 = ((Pay_VM)_0).SelectedPump;
            if (_0 != null)
            {
                return (((LANTALORPump)_0).pumpID, true);
            }
        }
        return default;
    }

    // {Binding Path=SelectedPump.pumpID, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedPumpPumpID(Pay_VM b, int d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedPump;
            if (_0 != null)
            {
                ((LANTALORPump)_0).pumpID = d;
                return;
            }
        }
    }

    // {Binding Path=SelectedPump.pumpID, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedPumpPumpIDSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedPump.pumpID, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedPumpPumpIDPumpSource(Pay_VM b)
    {
        // This returns the pump so that pumpID changes are tracked. It dereferences b without a
        // null check.
        return b.SelectedPump;
    }

    // {Binding Path=ListOfPumps, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (ObservableCollection<LANTALORPump> ListOfPumps, bool Resolved) GetListOfPumps(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.ListOfPumps, true);
        }
        return default;
    }

    // {Binding Path=ListOfPumps, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetListOfPumps(Pay_VM b, ObservableCollection<LANTALORPump> d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // This replaces the whole collection reference on the view model. Observers of the old
            // ObservableCollection stop seeing its changes.
            _0.ListOfPumps = d;
            return;
        }
    }

    // {Binding Path=ListOfPumps, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object ListOfPumpsSource(Pay_VM b)
    {
        return b;
    }
    // {Binding Path=SelectedFuel.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string Name, bool Resolved) GetSelectedFuelName(Pay_VM b)
    {
        object _0 = b;
        if (b != null)
        {
            // The fuel name is read from SelectedFuel. With no fuel chosen the getter returns
            // (null, false).
            _0 = ((Pay_VM)_0).SelectedFuel;
            if (_0 != null)
            {
                return (((Fuel)_0).name, true);
            }
        }
        return default;
    }
    
    // {Binding Path=SelectedFuel.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetSelectedFuelName(Pay_VM b, string d)
    {
        object _0 = b;
        if (b != null)
        {
            _0 = ((Pay_VM)_0).SelectedFuel;
            if (_0 != null)
            {
                ((Fuel)_0).name = d;
                return;
            }
        }
    }
    
    // {Binding Path=SelectedFuel.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedFuelNameSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=SelectedFuel.name, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectedFuelNameFuelSource(Pay_VM b)
    {
        // This returns the fuel for change tracking of its name. It dereferences b without a null
        // check.
        return b.SelectedFuel;
    }
    
    // {Binding Path=Mileage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string Mileage, bool Resolved) GetMileage(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // Mileage is a string, so entered text reaches the view model unparsed. Any numeric
            // check must happen elsewhere.
            return (_0.Mileage, true);
        }
        return default;
    }
    
    // {Binding Path=Mileage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetMileage(Pay_VM b, string d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // The text is stored exactly as entered, including empty or non-numeric text.
            _0.Mileage = d;
            return;
        }
    }
    
    // {Binding Path=Mileage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object MileageSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=Mileage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string Mileage, bool Resolved) GetMileage2(Pay_VM b)
    {
        // Same as GetMileage. It serves a second Mileage binding.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.Mileage, true);
        }
        return default;
    }
    
    // {Binding Path=Mileage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetMileage2(Pay_VM b, string d)
    {
        // Same as SetMileage. It writes Mileage back for the second binding.
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.Mileage = d;
            return;
        }
    }
    
    // {Binding Path=Mileage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object Mileage2Source(Pay_VM b)
    {
        return b;
    }
    
    // {Binding Path=SelectMileageCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand SelectMileageCommand, bool Resolved) GetSelectMileageCommand(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.SelectMileageCommand, true);
        }
        return default;
    }
    
    // {Binding Path=SelectMileageCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectMileageCommandSource(Pay_VM b)
    {
        return b;
    }
    
    // {Binding Path=SelectMileageCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand SelectMileageCommand, bool Resolved) GetSelectMileageCommand2(Pay_VM b)
    {
        // Same as GetSelectMileageCommand. It serves a second binding to SelectMileageCommand.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.SelectMileageCommand, true);
        }
        return default;
    }
    
    // {Binding Path=SelectMileageCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectMileageCommand2Source(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=AdditionalInformation, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string AdditionalInformation, bool Resolved) GetAdditionalInformation(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.AdditionalInformation, true);
        }
        return default;
    }

    // {Binding Path=AdditionalInformation, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetAdditionalInformation(Pay_VM b, string d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // Additional information is stored as raw text, with no trimming or length limit here.
            _0.AdditionalInformation = d;
            return;
        }
    }
    
    // {Binding Path=AdditionalInformation, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object AdditionalInformationSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=AdditionalInformation, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string AdditionalInformation, bool Resolved) GetAdditionalInformation2(Pay_VM b)
    {
        // Same as GetAdditionalInformation. It serves a second AdditionalInformation binding.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.AdditionalInformation, true);
        }
        return default;
    }

    // {Binding Path=AdditionalInformation, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetAdditionalInformation2(Pay_VM b, string d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.AdditionalInformation = d;
            return;
        }
    }
    
    // {Binding Path=AdditionalInformation, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object AdditionalInformation2Source(Pay_VM b)
    {
        return b;
    }
    
    // {Binding Path=GivenPin, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string GivenPin, bool Resolved) GetGivenPin(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // The PIN is handled as a string, so leading zeros survive the round trip between
            // control and view model.
            return (_0.GivenPin, true);
        }
        return default;
    }
    
    // {Binding Path=GivenPin, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetGivenPin(Pay_VM b, string d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // The PIN reaches the view model as typed, with no check here on length or digits.
            _0.GivenPin = d;
            return;
        }
    }
    
    // {Binding Path=GivenPin, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object GivenPinSource(Pay_VM b)
    {
        return b;
    }
    
    // {Binding Path=SelectPinCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand SelectPinCommand, bool Resolved) GetSelectPinCommand(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.SelectPinCommand, true);
        }
        return default;
    }
    
    // {Binding Path=SelectPinCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectPinCommandSource(Pay_VM b)
    {
        return b;
    }
    
    // {Binding Path=SelectPinCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand SelectPinCommand, bool Resolved) GetSelectPinCommand2(Pay_VM b)
    {
        // Same as GetSelectPinCommand. It serves a second binding to SelectPinCommand.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.SelectPinCommand, true);
        }
        return default;
    }
    
    // {Binding Path=SelectPinCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object SelectPinCommand2Source(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool IsCommunicating, bool Resolved) GetIsCommunicating4(Pay_VM b)
    {
        // This is a fifth IsCommunicating accessor, identical to GetIsCommunicating.
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.IsCommunicating, true);
        }
        return default;
    }

    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetIsCommunicating4(Pay_VM b, bool d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.IsCommunicating = d;
            return;
        }
    }
    
    // {Binding Path=IsCommunicating, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object IsCommunicating4Source(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=StartTransactionCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand StartTransactionCommand, bool Resolved) GetStartTransactionCommand(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.StartTransactionCommand, true);
        }
        return default;
    }

    // {Binding Path=StartTransactionCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object StartTransactionCommandSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=IsPostPay, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (bool IsPostPay, bool Resolved) GetIsPostPay(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // IsPostPay has a setter, so a two-way control can switch post-pay mode directly on
            // the view model.
            return (_0.IsPostPay, true);
        }
        return default;
    }

    // {Binding Path=IsPostPay, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetIsPostPay(Pay_VM b, bool d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.IsPostPay = d;
            return;
        }
    }
    
    // {Binding Path=IsPostPay, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object IsPostPaySource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=StatusImage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string StatusImage, bool Resolved) GetStatusImage(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // StatusImage is a string passed straight to the image binding. No path check happens
            // here.
            return (_0.StatusImage, true);
        }
        return default;
    }

    // {Binding Path=StatusImage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetStatusImage(Pay_VM b, string d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            _0.StatusImage = d;
            return;
        }
    }
    
    // {Binding Path=StatusImage, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object StatusImageSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=Status, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (string Status, bool Resolved) GetStatus(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            return (_0.Status, true);
        }
        return default;
    }
    
    // {Binding Path=Status, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static void SetStatus(Pay_VM b, string d)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // This setter lets the status text be written back from the view. It is skipped only
            // when the view model is null.
            _0.Status = d;
            return;
        }
    }
    
    // {Binding Path=Status, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object StatusSource(Pay_VM b)
    {
        return b;
    }

    // {Binding Path=CancelTransactionCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static (IAsyncRelayCommand CancelTransactionCommand, bool Resolved) GetCancelTransactionCommand(Pay_VM b)
    {
        Pay_VM _0 = b;
        if (b != null)
        {
            // The cancel command is read-only through the binding, like the other commands.
            return (_0.CancelTransactionCommand, true);
        }
        return default;
    }

    // {Binding Path=CancelTransactionCommand, Source={RelativeSource AncestorType={x:Type viewmodels:Pay_VM}}}
    static object CancelTransactionCommandSource(Pay_VM b)
    {
        return b;
    }
}
