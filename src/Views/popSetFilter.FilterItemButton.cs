/*
 * Builds, in code, the button for one filter item in the popup, with that item as its binding
 * context. The button shows the item's Name and runs the view model's SelectFilterItemCommand with
 * the item as parameter. It also raises ImageButton_Clicked. Data triggers set its background from
 * isSelected and its border from IsFavorit, using colours fetched by FindStaticResource.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using TorroRel.ViewModels;

namespace TorroRel.Views
{
    public partial class popSetFilter : Mopups.Pages.PopupPage
    {
        private Button CreateFilterItemButton()
        {
            var button = new Button
            {
                AutomationId = "button",
                FontSize = 15,
                TextColor = Colors.Black,
                HeightRequest = 30,
                Margin = new Thickness(2),
                BorderWidth = 1,
                Padding = new Thickness(5, -3),
                CornerRadius = 2
            };

            button.SetBinding(Button.TextProperty, new Binding("Name"));
            // The relative source finds the nearest ancestor whose BindingContext is a
            // popSetFilter_VM, so the command comes from the page view model while Text binds to
            // the item.
            button.SetBinding(Button.CommandProperty, new Binding(
                "SelectFilterItemCommand",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(popSetFilter_VM))));
            // The "." path passes the whole bound item as the command parameter.
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            button.Clicked += ImageButton_Clicked;

            // isSelected false applies the gray-keyed resource and true applies the yellow-keyed
            // one; while neither trigger matches, the button keeps its default background.
            var notSelectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("isSelected"),
                Value = "false"
            };
            notSelectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindStaticResource("LANTALOR_Gray")
            });
            button.Triggers.Add(notSelectedTrigger);

            var selectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("isSelected"),
                Value = "true"
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindStaticResource("LANTALOR_Yellow")
            });
            button.Triggers.Add(selectedTrigger);

            // While IsFavorit is true, the border colour is set and the width rises from 1 to 2;
            // both revert when the trigger stops matching.
            var favoriteTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsFavorit"),
                Value = "true"
            };
            favoriteTrigger.Setters.Add(new Setter
            {
                Property = Button.BorderColorProperty,
                Value = FindStaticResource("LANTALOR_Red")
            });
            favoriteTrigger.Setters.Add(new Setter
            {
                Property = Button.BorderWidthProperty,
                Value = 2.0
            });
            button.Triggers.Add(favoriteTrigger);

            return button;
        }

        /// <summary>
        /// Checks the page's own Resources first, then the application's. If the key is in neither,
        /// it returns null and the setter assigns null.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
