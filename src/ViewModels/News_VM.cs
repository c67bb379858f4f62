/*
 * View model for a news list. The constructor takes the news API from the repository factory,
 * hooks GetData to Home_VM.onNewsTapped and starts a first load on a background task. GetData
 * fetches the news, sorts it newest first by StartDate, publishes it in ListOfNews and sets NoNews
 * and IsLoading. It raises NewNewsRecieved when the string built from the news targets differs
 * from the one stored in UserSettings. Click lets at most one item be detailed at a time and
 * records its NewsTarget in siteId, which OpenStation uses.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using TorroRel.Data;
using TorroRel.Data.APIs.Interfaces;
using CommunityToolkit.Mvvm.Input;
using TorroRel.Services.Interfaces;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

namespace TorroRel.ViewModels
{
    public partial class News_VM : ObservableObject
    {
        readonly ICustomLogger _logger;
        readonly ISites_API _sites_API;
        readonly INews_API _news_API;
        readonly IPopupController _messageService;

        [ObservableProperty]
        ObservableCollection<Models.News> listOfNews;

        [ObservableProperty]
        bool noNews;

        [ObservableProperty]
        bool isLoading;

        int siteId;

        /// <summary>
        /// Static, so handlers are shared across all instances; GetData invokes it only when the
        /// stored target string changes.
        /// </summary>
        public static Action? NewNewsRecieved;

        [RelayCommand]
        async Task OpenFacebook()
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://www.facebook.com/examplestationpage");
        }

        [RelayCommand]
        async Task OpenInstagram()
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync("https://www.instagram.com/examplestationpage/?hl=de");
        }

        [RelayCommand]
        async Task OpenStation()
        {
            // Zero means no tapped news has had a target yet, so no popup opens.
            if(siteId != 0)
            {
                await _messageService.CallSiteInformation(siteId);
            }
        }

        [RelayCommand]
        void Click(object obj)
        {
            // A target of zero leaves siteId unchanged, so the last non-zero target stays
            // selected.
            if((obj as Models.News).NewsTarget != 0)
            {
                siteId = (obj as Models.News).NewsTarget;
                
            }

            // Tapping the item that is already detailed collapses every item.
            if ((obj as Models.News).isDetailed)
            {
                foreach (var item in ListOfNews)
                {
                    item.isDetailed = false;
                }

                // Assigning a new collection raises the generated change notification for
                // ListOfNews, because changing isDetailed on the items does not replace the
                // collection.
                ObservableCollection<Models.News> collection = new ObservableCollection<Models.News>();
                foreach (var item in ListOfNews)
                {
      
                    collection.Add(item);
                }

                ListOfNews = collection;

                return;
            }

            // Otherwise every item is collapsed first, then only the tapped one is expanded. For
            // example, with A open, tapping B closes A and opens B.
            foreach (var item in ListOfNews)
            {
                item.isDetailed = false;
            }
            (obj as Models.News).isDetailed = !(obj as Models.News).isDetailed;
            ObservableCollection<Models.News> copy = new ObservableCollection<Models.News>();
            foreach (var item in ListOfNews)
            {
                
                copy.Add(item);
            }

            ListOfNews = copy;
        }

        public News_VM(ICustomLogger logger, Services.Interfaces.IRepositoryFactory _repositoryFactory, IPopupController messageService)
        {
            _logger = logger;
            _sites_API = _repositoryFactory.Sites_Api;
            _news_API = _repositoryFactory.News_Api;
            _messageService = messageService;
            // Each tap in Home_VM reloads the news through this handler.
            Home_VM.onNewsTapped += GetData;
            Task.Run(GetData);
        }

        async void GetData()
        {
            IsLoading = true;
            try
            {
                // A null result counts as no news and ends the load early.
                if (await _news_API.GetAllNews() == null)
                {
                    NoNews = true;
                    IsLoading = false;
                    return;
                }
                else
                {
                    ObservableCollection<Models.News> collection = new ObservableCollection<Models.News>();
                    foreach (var item in await _news_API.GetAllNews())
                    {
                        collection.Add(item);
                    }

                    ObservableCollection<Models.News> sortedNews = new ObservableCollection<Models.News>();
                    foreach (var item in collection.OrderByDescending(x => x.StartDate))
                    {
                        sortedNews.Add(item);
                    }

                    ListOfNews = sortedNews;

                    if(ListOfNews.Count == 0)
                    {
                        NoNews = true;
                        IsLoading = false;
                        return;
                    }
                    NoNews = false;

                    // Targets are joined with no separator in sorted order, so targets 3 and 12
                    // give "312". A change in order or in the set of targets changes the string.
                    string ids = "";
                    foreach (var item in ListOfNews)
                    {
                        ids += item.NewsTarget;
                    }

                    if (UserSettings.LastNewsIDs != ids)
                    {
                        UserSettings.LastNewsIDs = ids;
                        NewNewsRecieved?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                await _logger.LogError(ex);
            }
            // This also runs after a logged exception, so the loading flag is cleared even on
            // failure.
            IsLoading = false;
        }
    }
}
