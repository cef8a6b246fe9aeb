/*
 * Tracks a current item and the one it replaced, running a hook before and after each change so
 * the after hook can act on the item just replaced.
 */
using System;

namespace Dk.Zentevia.Tax.SAPro.Presentation
{
    internal class SelectedItem<T>
    {
        private readonly Action<SelectedItem<T>> _beforeItemChange;
        private readonly Action<SelectedItem<T>> _afterItemChange;

        private T _previousItem;
        private T _currentItem;
        public SelectedItem(Action<SelectedItem<T>> beforeItemChange, Action<SelectedItem<T>> afterItemChange)
        {
            _beforeItemChange = beforeItemChange ?? throw new ArgumentNullException(nameof(beforeItemChange));
            _afterItemChange = afterItemChange ?? throw new ArgumentNullException(nameof(afterItemChange));
        }

        public T PreviousItem => _previousItem;
        public T CurrentItem => _currentItem;

        public void SetCurrent(T item)
        {
            // The before hook still sees the old pair. Setting the same item again shifts it into
            // PreviousItem as well.
            _beforeItemChange?.Invoke(this);
            _previousItem = _currentItem;
            _currentItem = item;
            _afterItemChange?.Invoke(this);
        }
    }
}
