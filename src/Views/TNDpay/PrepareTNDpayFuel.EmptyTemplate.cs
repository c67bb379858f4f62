/*
 * Declares a sealed partial class nested in PrepareTNDpayFuel, with an empty parameterless
 * constructor.
 */
using Microsoft.Maui.Controls;
using Mopups.Services;
using TorroRel.ViewModels.TNDpay;

namespace TorroRel.Views.TNDpay;

public partial class PrepareTNDpayFuel : ContentView
{
    private sealed partial class EmptyTemplate
    {
        public EmptyTemplate()
        {
        }
    }
}
