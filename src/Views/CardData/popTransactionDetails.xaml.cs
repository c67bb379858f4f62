/*
 * Code-behind for a transaction details view: it takes its view model through the constructor,
 * binds to it, and passes setup data to it.
 */
using TorroRel.ViewModels.CardData;

namespace TorroRel.Views.CardData;

public partial class popTransactionDetails
{
    private readonly popTransactionDetails_VM _vm;
    public popTransactionDetails(popTransactionDetails_VM vm)
    {
        _vm = vm;
        InitializeComponent();
        BindingContext = _vm;
    }
    /// <summary>
    /// Being async void, this returns to the caller before the view model's setup finishes.
    /// </summary>
    public async void Setup(Models.Transaction transaction, bool EMailisVerified)
    {
        await _vm.Setup(transaction, EMailisVerified);
    }
}
