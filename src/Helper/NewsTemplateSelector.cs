/*
 * Picks the list template for a News item: NewsSmall when isDetailed is false and NewsDetailed
 * otherwise. The cast throws for items of any other type, and a template that was never set comes
 * back as null.
 */
using TorroRel.Models;

namespace TorroRel.Helper
{
    public class NewsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NewsSmall { get; set; }
        public DataTemplate NewsDetailed { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var news = (News)item;
            if (!news.isDetailed)
            {
                return NewsSmall;
            }
            else
            {
                return NewsDetailed;
            }
        }
    }
}
