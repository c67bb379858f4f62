using AsyncAwaitBestPractices;
using Mopups.Enums;
using Mopups.Services;
using TorroRel.DataStores;
using CommunityToolkit.Mvvm.Input;
using TorroRel.ViewModels;
using TorroRel.Models;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popSetFilter : Mopups.Pages.PopupPage
{
    public popSetFilter()
    {
        InitializeComponent();

        // Binds to the static Bindingcontext, which must be a popSetFilter_VM to match the XAML's
        // compiled x:DataType bindings.
        BindingContext = popSetFilter_VM.Bindingcontext;
    }
}
