namespace TorroRel.Helper
{
    using Microsoft.Maui.Controls.Maps;

    public class CustomPin : Pin
    {
        public string Name { get; set; }

        // Ich möchte möglichst wenig an Informationen an Google weitergeben.
        // Leider gibt es keine Möglichkeit von dem Google native pin Objekt
        // direkt auf die ID dieses Objektes zu schließen. 
        // Aus diesem Grund wird sie gesondert sichergestellt.
        public int StationID { get; set; }

        public bool isTNDpay { get; set; }

        public bool isFavorit { get; set; }

        public bool isErrorSite { get; set; }

        /// <summary>
        /// Name "Main" and StationID 42 give "Main (42)".
        /// </summary>
        public override string ToString()
        {
            return $"{Name} ({StationID})";
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        /// <summary>
        /// A bindable property, so changes to ImageSource raise notifications.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(CustomPin));

        /// <summary>
        /// Darf nur Wert "red", "yellow" oder "green" annehmen.
        /// </summary>
        public string EvseStatus { get; set; } = "green";
    }
}
