using Mopups.Pages;
using System.Linq;
using TorroRel.Models;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
	Pin pin;
	public popStationInfo(long agencyId)
	{
		// Runs before InitializeComponent, so Stat is already loaded when the page builds.
		Stat = db.GetStationByAgencyId(agencyId);
		InitializeComponent();
		serviceList.ItemTemplate = new DataTemplate(() =>
		{
			var icon = new Image();
			icon.SetBinding(Image.SourceProperty, nameof(BaseService.IconActive));
			var name = new Label();
			name.SetBinding(Label.TextProperty, nameof(BaseService.Name));
			return new HorizontalStackLayout { Children = { icon, name } };
		});
		// Only services whose Next is set are listed; null entries are skipped, and a null
		// Services collection leaves the list with no items source.
		serviceList.ItemsSource = Stat.Services?
			.Where(b => b?.Next != null)
			.ToList();

	}
}
