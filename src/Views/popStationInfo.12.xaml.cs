using Mopups.Pages;
using Mopups.Services;
using TorroRel.Classes;
using TorroRel.Models;
using TorroRel.Services;
using static SQLite.SQLite3;
using System.Web;
using System.Collections.ObjectModel;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
    /// <summary>
    /// het gekozen zender
    /// </summary>
    News station;

    /// <summary>
    /// de zenders die bij de gekozen plaatsnaam horen
    /// </summary>
    public ObservableCollection<News> Stations { get; private set; } = new ObservableCollection<News>();

    /// <summary>
    /// hiermee wordt de zender gekozen en wordt het paneel gesloten
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void btnOk_Clicked(object sender, EventArgs e)
    {
        // Hands the chosen announcement to the caller through MyStation before the popup closes.
        // When the last tap was not addable, station is null here.
        MyStation = station;
        await MopupService.Instance.PopAsync();
    }

    /// <summary>
    /// met een klik wordt de plaatsnaam aangepast in de popEntry tbv het zoeken
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Button_Clicked(object sender, EventArgs e)
    {
        Button btn = ((Button)sender);
        Grid f = ((Grid)btn.Parent);
        Label l = (Label)f.Children[1];
        popEntry.Text = l.Text;
        Stations.Clear();
        // The search filter goes through the shared static News.Where, so it affects every
        // News.All() call until it is reset below.
        News.Where.VeldOpEntab = TypeVeld.tekst;
        News.Where.Veld = nameof(News.Text);
        News.Where.VeldValue = l.Text;
        List<News>? n = News.All();
        // On a null result the method returns before News.Where is reset, so the filter stays set
        // on News.
        if (n == null)
        {
            return;
        }
        n.ForEach(item => Stations.Add((News)item));
        News.Where = new WhereClausule();
    }

    /// <summary>
    /// de info van een station wordt op een popup getoond met een 
    /// button om de aankondiging in het dagprogramma te plaatsen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void StackLayout_Tapped(object sender, EventArgs e)
    {
        StackLayout btn = ((StackLayout)sender);
        Grid f = ((Grid)btn.Parent);
        Grid g = (Grid)f.Children[0];
        Label l = (Label)g.Children[1];
        string s = l.Text;
        // The newest entry by StartDate is taken among stations with this header and a GenreIE up
        // to PieterGavere. Without a match nothing on the popup changes.
        News n = Stations.Where(item => item.Header == s && item.GenreIE <= GenreIE.PieterGavere)
                         .OrderByDescending(item => item.StartDate)
                         .FirstOrDefault();
        if (n != null)
        {
            // Only an entry whose text holds this marker sentence can be added. Its stored Text is
            // replaced by the SetHtmlText result, while the other branch only shows the converted
            // text.
            if (n.Text.Trim().Contains("Klik op de button om in het dagprogramma te komen"))
            {
                n.Text = n.Text.Trim().SetHtmlText(out string tekst);
                lblHeader.Text = n.Header;
                lblStart.Text = $"schedule {n.EndDate.DayOfWeek} van {n.StartDate.ToString("HH:mm")} tot {n.EndDate.ToString("HH:mm")}";
                edtText.Text = n.Text;
                station = n;
                station.PSdatum = DateTime.Now;
                station.PStijd = "12:00";
                btnOk.IsVisible = true;
            }
            else
            {
                edtText.Text = $"{n.Text.Trim().SetHtmlText(out string tekst)}";
                lblHeader.Text = n.Header;
                lblStart.Text = $"schedule {n.EndDate.DayOfWeek} van {n.StartDate.ToString("HH:mm")} tot {n.EndDate.ToString("HH:mm")}";
                station = null;
                btnOk.IsVisible = false;
            }
             // These lines run after either branch and overwrite the lblStart text set there with
             // the "Afspelen" form.
             lblHeader.Text = n.Header;
                lblStart.Text = $"Afspelen {n.EndDate.DayOfWeek}-{n.StartDate.ToString("HH:mm")}";
        }
    }
}
