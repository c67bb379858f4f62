/*
 * Supplies a data template for product items, and every item gets the NoFavorit template.
 */
using TorroRel.ViewModels;

namespace TorroRel.Controls
{
    public class ProductTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NoFavorit { get; set; }
        public DataTemplate FuelNoPrice { get; set; }
        public DataTemplate FuelWithPrice { get; set; }
        public DataTemplate Plug { get; set; }

        public DataTemplate SelectTemplate(object item)
        {
            // Passes a null container, which OnSelectTemplate never reads.
            return OnSelectTemplate(item, null);
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return NoFavorit;
        }
    }
}
