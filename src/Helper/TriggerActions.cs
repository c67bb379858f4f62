/*
 * Shrinks an image button to 70% and back, taking 100 ms each way.
 */
using System;

namespace TorroRel.Helper
{
    class TriggerActions : TriggerAction<ImageButton>
    {
        protected override async void Invoke(ImageButton btn)
        {
            await btn.ScaleTo(0.7, 100);
            await btn.ScaleTo(1, 100);
        }
    }
}
