using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

using Mopups.Pages;
using Mopups.Services;

using TorroRel.Extensions;
using TorroRel.Models;
using TorroRel.Services;
using TorroRel.Constants;
using TorroRel.ViewModels.CardData;


namespace TorroRel.Views.CardData;

public partial class Card : ContentView
{
    /// <summary>
    /// The trimmer cannot see types that are only created from XAML or by reflection, so these
    /// attributes keep their constructors in the build. Without them those types can fail at
    /// runtime even though the code compiles.
    /// </summary>
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicConstructors, typeof(ObservableCollection<MainCard_VM>))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicConstructors, typeof(ObservableCollection<FunctionSection>))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(PopupPage))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(ModalView))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(MainCardView_VM))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(NotificationModel_VM))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(TransactionModel_VM))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(CardTransactionsValueConverter))]
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor, typeof(CardTransactionsModelValueConverter))]
    public Card()
    {
        // This must run before the binding below, because CardsCarousel is only assigned once the
        // XAML has loaded.
        InitializeComponent();
        // The path resolves against the view's BindingContext. nameof keeps the path in step if
        // the property is renamed.
        CardsCarousel.SetBinding(IndicatorView.ItemsSourceProperty, path: $"{nameof(Card_VM.CardsOnCarouselList)}.Count");
    }
}
