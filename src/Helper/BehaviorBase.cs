/*
 * Base for behaviors that mirror the binding context of the object they are attached to, so
 * bindings declared on the behavior resolve against that same object. Attaching records the
 * object, copies its current context and subscribes to later changes. Detaching unsubscribes and
 * clears the reference.
 */
namespace TorroRel.Helper
{
    using System;
    using Microsoft.Maui.Controls;

    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T? AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            // Set before BindingContext below, because assigning BindingContext runs the override,
            // which reads AssociatedObject.
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        private void OnBindingContextChanged(object? sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject!.BindingContext;
        }
    }
}
