/*
 * Gives view models change notification: SetProperty stores a new value and raises PropertyChanged
 * only when the value differs, and Title is built on it, with IsBusy also raising its event
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TorroRel.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // The extra call after SetProperty means listeners hear of every IsBusy
                // assignment, including one that leaves the value unchanged.
                SetProperty(ref isBusy, value);
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            // An equal value returns false with no callback and no event; the default comparer
            // also handles null on either side.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local stops a subscriber removed between the check and the
            // call from causing a null reference.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
