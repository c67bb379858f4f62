/*
 * Popup page bound to an injected view model, with Setup passing an id on to that view model's
 * asynchronous setup.
 */
using TorroRel.ViewModels.CardData;
using Mopups.Pages;

namespace TorroRel.Views.CardData;

// ReSharper disable once PartialTypeWithSinglePart
public partial class TransactionList : PopupPage
{
    private readonly TransactionList_VM _vm;

    public TransactionList(TransactionList_VM vm)
    {
        _vm = vm;
        InitializeComponent();
        BindingContext = _vm;
    }

    /// <summary>
    /// Returns at the first incomplete await, so callers cannot wait for the view model's setup to
    /// finish.
    /// </summary>
    public async void Setup(int Id)
    {
        await _vm.Setup(Id);
    }

}
