namespace __XamlGeneratedCode__
{
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public partial class __Type59FAC679B727134B : global::Microsoft.Maui.Controls.ResourceDictionary
    {
        /// <summary>
        /// Parameterless constructor so the dictionary can be created from XAML or merged into
        /// application resources without arguments.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        public __Type59FAC679B727134B()
        {
            // Loads the styles declared in Styles.xaml; entries are absent until this runs.
            InitializeComponent();
        }
    }
}
