/*
 * Shows the WithNews header when the station info has news, otherwise NoNews.
 */
using TorroRel.ViewModels;

namespace TorroRel.Controls;

class SiteInformation_HeaderTemplateSelector : DataTemplateSelector
{
    public DataTemplate NoNews { get; set; }
    public DataTemplate WithNews { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // A non-popStationInfo_VM item becomes null and throws on HasNews.
        return (item as popStationInfo_VM).HasNews ? WithNews : NoNews;
    }
}
