using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ralnoVel.Core.Model
{
    /// <summary>
    /// An ObservableCollection that can add many items, or report items changed in place, with a
    /// single Reset notification.
    /// </summary>
    public class ObservableCollectionFast<T> : ObservableCollection<T>
    {
        public ObservableCollectionFast()
        {
        }

        public ObservableCollectionFast(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// A null list adds nothing.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
                return;
            CheckReentrancy();
            foreach (var item in items)
                Items.Add(item);
            ForceUpdate();
        }

        public void ForceUpdate()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
