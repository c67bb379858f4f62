/*
 * Trigger action that fades the button to half opacity and back, taking 100 ms for each step.
 */
namespace TorroRel.Helper
{
    public class ContentChangedTrigger : TriggerAction<Button>
    {
        // Glättet die Pointeranimation
        protected override async void Invoke(Button button)
        {
            await button.FadeTo(0.5, 100);
            await button.FadeTo(1, 100);
        }
    }
}
