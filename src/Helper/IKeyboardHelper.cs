/*
 * Hides the on-screen keyboard.
 */
namespace TorroRel.Helper
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
