/*
 * Provides a base for objects that announce property changes. Derived setters call SetProperty,
 * which raises PropertyChanging before writing the backing field and PropertyChanged after it, and
 * raises neither when the new value equals the current one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DravelorReportViewer.Helpers
{
    public abstract class BasePropertyChangeNotification : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual bool SetProperty<T>(ref T storage, T value, out T oldValue, IEqualityComparer<T> comparer = null,
            [CallerMemberName] string propertyName = null)
        {
            // Captured before the comparison, so the caller gets the current value even when
            // nothing changes and false is returned.
            oldValue = storage;

            comparer = comparer ?? EqualityComparer<T>.Default;

            // Uses the given comparer, or the type's default equality when it is null; setting a
            // string field from "A" to "A" returns false and raises no events.
            if (comparer.Equals(storage, value))
                return false;

            NotifyPropertyChanging(propertyName);

            storage = value;

            RaisePropertyChanged(propertyName);

            return true;
        }

        protected bool SetProperty<T>(ref T storage, T value, IEqualityComparer<T> comparer = null,
            [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, out _, comparer, propertyName);
        }

        protected void RaisePropertyChanged(
            [CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void NotifyPropertyChanging(
            [CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

    }
}
