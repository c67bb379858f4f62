/*
 * Resource dictionary whose XAML is compiled at build time and loaded on construction.
 */
namespace TorroRel.Resources.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            InitializeComponent();
        }
    }
}
