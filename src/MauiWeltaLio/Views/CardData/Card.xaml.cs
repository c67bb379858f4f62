using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;

using Mopups.Pages;
using Mopups.Services;

using MauiWeltaLio.Extensions;
using MauiWeltaLio.Models;
using MauiWeltaLio.Services;
using MauiWeltaLio.Constants;
using MauiWeltaLio.ViewModels.CardData;

using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace MauiWeltaLio.Views.CardData;

public partial class Card : ContentView
{
    /// <summary>
    /// These attributes keep constructors for types reached only through XAML or reflection. If any
    /// are removed, trimming can strip those constructors and the types then fail to load at
    /// runtime.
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
        // CardsCarousel is null until the XAML loads, so this call has to come before the
        // SetBinding line.
        InitializeComponent();
        // The path is resolved against the BindingContext at runtime. nameof lets a rename of the
        // property also update this path.
        CardsCarousel.SetBinding(IndicatorView.ItemsSourceProperty, path: $"{nameof(Card_VM.CardsOnCarouselList)}.Count");
    }
}
