using CommunityToolkit.Maui;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

using Mopups.Hosting;

using Sentry.Maui;


using Maui.Tabs;

using Aptabase.Maui;
using Microsoft.Maui.Controls.Hosting;
using Sharpnado.Tabs;

using TorroRel.Data;
using TorroRel.Data.APIs;
using TorroRel.Data.APIs.Interfaces;
using TorroRel.Helper;
using TorroRel.Services;
using TorroRel.Services.Interfaces;
using TorroRel.ViewModels;
using TorroRel.ViewModels.CardData;
using TorroRel.ViewModels.TNDpay;
using TorroRel.Views;
using TorroRel.Views.CardData;
using TorroRel.Views.TNDpay;

#if ANDROID
using TorroRel.Platforms.Android;
#endif

namespace TorroRel
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .ConfigureMopups()
                .UseSentry()
                .UseSharpnadoTabs(loggerEnable: false)
                .UseMauiMaps()
                .UseAptabase("<APTABASE_APP_KEY>")
                .ConfigureMauiHandlers(handlers =>
                {
#if ANDROID
                    handlers.AddHandler<Controls.CustomMap, CustomMapHandler>();
#endif
                })
                .RegisterServices()
                .RegisterViews();

            return builder.Build();
        }

        public static MauiAppBuilder RegisterViews(this MauiAppBuilder mauiAppBuilder)
        {
            mauiAppBuilder.Services.AddSingleton<popSelectType>();
                mauiAppBuilder.Services.AddSingleton<popSelectType_VM>();
                mauiAppBuilder.Services.AddSingleton<Loading>();
                mauiAppBuilder.Services.AddSingleton<Loading_VM>();
                mauiAppBuilder.Services.AddSingleton<Home>();
                mauiAppBuilder.Services.AddSingleton<Home_VM>();
                mauiAppBuilder.Services.AddSingleton<Views.Map>();
                mauiAppBuilder.Services.AddSingleton<Maps_VM>();

                mauiAppBuilder.Services.AddSingleton<UserProfile>();
                mauiAppBuilder.Services.AddSingleton<UserProfile_VM>();
                mauiAppBuilder.Services.AddSingleton<News>();
                mauiAppBuilder.Services.AddSingleton<News_VM>();
                mauiAppBuilder.Services.AddSingleton<Settings>();
                mauiAppBuilder.Services.AddSingleton<Settings_VM>();
                mauiAppBuilder.Services.AddSingleton<Pay>();
                mauiAppBuilder.Services.AddSingleton<Pay_VM>();

                mauiAppBuilder.Services.AddSingleton<popRateApp>();
                mauiAppBuilder.Services.AddSingleton<popRateApp_VM>();
                mauiAppBuilder.Services.AddSingleton<popStationInfo>();
                mauiAppBuilder.Services.AddSingleton<popStationInfo_VM>();
                mauiAppBuilder.Services.AddSingleton<popRateStation>();
                mauiAppBuilder.Services.AddSingleton<popRateStation_VM>();
                mauiAppBuilder.Services.AddSingleton<popContact>();
                mauiAppBuilder.Services.AddSingleton<Contact_VM>();
                mauiAppBuilder.Services.AddSingleton<popGettingCustomer>();
                mauiAppBuilder.Services.AddSingleton<popGettingCustomer_VM>();

                mauiAppBuilder.Services.AddSingleton<Card>();
                mauiAppBuilder.Services.AddSingleton<Card_VM>();
                mauiAppBuilder.Services.AddTransient<popListCard>();
                mauiAppBuilder.Services.AddTransient<popListCard_VM>();
                mauiAppBuilder.Services.AddSingleton<SOS>();
                mauiAppBuilder.Services.AddSingleton<SOS_VM>();
                mauiAppBuilder.Services.AddSingleton<popDisableCard>();
                mauiAppBuilder.Services.AddSingleton<popDisableCard_VM>();
                mauiAppBuilder.Services.AddTransient<AddCard>();
                mauiAppBuilder.Services.AddTransient<AddCard_VM>();
                mauiAppBuilder.Services.AddSingleton<popRemoveCard>();
                mauiAppBuilder.Services.AddSingleton<popRemoveCard_VM>();
                mauiAppBuilder.Services.AddSingleton<TransactionList>();
                mauiAppBuilder.Services.AddSingleton<TransactionList_VM>();
                mauiAppBuilder.Services.AddSingleton<popTransactionDetails>();
                mauiAppBuilder.Services.AddSingleton<popTransactionDetails_VM>();
                mauiAppBuilder.Services.AddSingleton<DeliveryNoteDispatchSettings>();
                mauiAppBuilder.Services.AddSingleton<DeliveryNoteDispatch_VM>();
                mauiAppBuilder.Services.AddSingleton<NoCard>();
                mauiAppBuilder.Services.AddSingleton<NoCard_VM>();

                mauiAppBuilder.Services.AddTransient<StationList>();
                mauiAppBuilder.Services.AddTransient<StationList_VM>();

                mauiAppBuilder.Services.AddSingleton<popStationInfoSmall>();
                mauiAppBuilder.Services.AddSingleton<popStationInfoSmall_VM>();
                mauiAppBuilder.Services.AddTransient<popSetFilter>();
                mauiAppBuilder.Services.AddTransient<popSetFilter_VM>();
                mauiAppBuilder.Services.AddTransient<popSelectFavoriteProduct>();
                mauiAppBuilder.Services.AddTransient<popSelectFavoriteProduct_VM>();

                mauiAppBuilder.Services.AddSingleton<popRenameCard>();
                mauiAppBuilder.Services.AddSingleton<popRenameCard_VM>();

                mauiAppBuilder.Services.AddSingleton<popFirstRun>();
                mauiAppBuilder.Services.AddSingleton<popFirstRun_VM>();
                
                mauiAppBuilder.Services.AddSingleton<popUpdateAvailable>();
                mauiAppBuilder.Services.AddSingleton<Update_VM>();

                mauiAppBuilder.Services.AddSingleton<TorroRel.Views.TNDpay.popTNDpayError>();
                mauiAppBuilder.Services.AddSingleton<popTNDpayError_VM>();
                mauiAppBuilder.Services.AddSingleton<ActiveChargingProcess>();
                mauiAppBuilder.Services.AddSingleton<ActiveChargingProcess_VM>();

                mauiAppBuilder.Services.AddSingleton<popImpressum>();
            return mauiAppBuilder;
        }

        public static MauiAppBuilder RegisterServices(this MauiAppBuilder mauiAppBuilder)
        {
            mauiAppBuilder.Services.AddSingleton<IRepositoryFactory, RepositoryFactory>();
            mauiAppBuilder.Services.AddSingleton<ICustomer_API, Customer_API>();
            mauiAppBuilder.Services.AddSingleton<ITNDPay_API, LANTALORPay_API>();
            mauiAppBuilder.Services.AddSingleton<ISites_API, Sites_API>();
            mauiAppBuilder.Services.AddSingleton<INews_API, News_API>();
            mauiAppBuilder.Services.AddSingleton<ICard_API, Card_API>();
                mauiAppBuilder.Services.AddSingleton<IGoogle_API, Google_API>();
            mauiAppBuilder.Services.AddSingleton<IDatabase,Database>();
            
                mauiAppBuilder.Services.AddSingleton<ISiteService, SiteService>();
                
                mauiAppBuilder.Services.AddSingleton<ISystemService, SystemService>();

                mauiAppBuilder.Services.AddSingleton<IPopupController, PopupController>();

                mauiAppBuilder.Services.AddSingleton<IUpdateChecker, UpdateChecker>();
                
                mauiAppBuilder.Services.AddSingleton<IHelperClass, HelperClass>();
                mauiAppBuilder.Services.AddSingleton<ICustomLogger, CustomLogger>();
                
                mauiAppBuilder.Services.AddHttpClient();
                return mauiAppBuilder;
        }
    }
}
