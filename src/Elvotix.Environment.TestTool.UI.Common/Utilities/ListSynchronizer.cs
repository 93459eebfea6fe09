/*
 * Mirrors changes between two lists in both directions. StartSynchronizing listens weakly to each
 * list that raises collection-changed events and fills the target from the master, converting
 * items when a converter is given. Without a converter it copies the target back if the two still
 * differ. After that, each Add, Remove, Move or Replace on one list is replayed by index on the
 * other, and a Reset copies the whole reset list into the other. The written list's handler is
 * removed during each write so the change does not echo back.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Elvotix.Environment.TestTool.UI.Common.Utilities
{
    public sealed class ListSynchronizer
    {
        private delegate void ChangeListAction(IList list, NotifyCollectionChangedEventArgs e);

        /// <summary>
        /// With a converter, items added to the target are copied into the master unchanged, with
        /// no reverse conversion.
        /// </summary>
        private readonly Func<object, object>? _itemConverter;
        private readonly IList _masterList;
        private readonly IList _targetList;

        public ListSynchronizer(IList masterList, IList targetList,
                                Func<object, object>? itemConverter = null)
        {
            _masterList = masterList ?? throw new ArgumentNullException(nameof(masterList));
            _targetList = targetList ?? throw new ArgumentNullException(nameof(targetList));
            _itemConverter = itemConverter;
        }

        public void StartSynchronizing()
        {
            // Listening starts before the initial copy; SetListValuesFromSource removes and
            // re-adds the target's handler around its own writes.
            StartListeningToChangeEvents(_masterList);
            StartListeningToChangeEvents(_targetList);

            SetListValuesFromSource(_masterList, _targetList);

            // Compared only without a converter, since converted items are different objects from
            // the master's; if the copy came out different, the target's contents overwrite the
            // master.
            if (_itemConverter is null
                && !SequenceEqual(_masterList, _targetList))
            {
                // Ensures values are consistent between lists
                SetListValuesFromSource(_targetList, _masterList);
            }
        }

        /// <summary>
        /// Both lists keep their current contents; later changes simply stop being mirrored.
        /// </summary>
        public void StopSynchronizing()
        {
            StopListeningToChangeEvents(_masterList);
            StopListeningToChangeEvents(_targetList);
        }

        private void StartListeningToChangeEvents(IList list)
        {
            if (list is INotifyCollectionChanged notifyCollectionChanged)
            {
                // The weak event manager does not keep this synchronizer alive, so its owner must
                // hold a reference for mirroring to continue.
                CollectionChangedEventManager.AddHandler(notifyCollectionChanged, OnCollectionChanged);
            }
        }

        private void StopListeningToChangeEvents(IList list)
        {
            if (list is INotifyCollectionChanged notifyCollectionChanged)
            {
                CollectionChangedEventManager.RemoveHandler(notifyCollectionChanged, OnCollectionChanged);
            }
        }

        private void AddItems(IList list, NotifyCollectionChangedEventArgs e)
        {
            // New items go to consecutive positions from NewStartingIndex, and an index past the
            // end appends: a start of 5 on a 3-item list adds at the end.
            var count = e.NewItems.Count;

            for (int i = 0; i < count; ++i)
            {
                var index = e.NewStartingIndex + i;
                var item = ConvertItem(list, e.NewItems[i]);

                if (index > list.Count)
                {
                    list.Add(item);
                }
                else
                {
                    list.Insert(index, item!);
                }
            }
        }

        private void MoveItems(IList list, NotifyCollectionChangedEventArgs e)
        {
            // Replayed as removal at OldStartingIndex and insertion at NewStartingIndex, e.g.
            // moving one item from 0 to 2 removes index 0 and then inserts at 2; items moved into
            // the target are converted again into new objects.
            RemoveItems(list, e);
            AddItems(list, e);
        }

        private void RemoveItems(IList list, NotifyCollectionChangedEventArgs e)
        {
            var count = e.OldItems.Count;

            // Each removal uses the same index because later items shift down: removing 2 items at
            // index 1 calls RemoveAt(1) twice.
            for (int i = 0; i < count; ++i)
            {
                list.RemoveAt(e.OldStartingIndex);
            }
        }

        private void ReplaceItems(IList list, NotifyCollectionChangedEventArgs e)
        {
            // The old items are removed at OldStartingIndex and the new ones, converted if going
            // into the target, are inserted at NewStartingIndex.
            RemoveItems(list, e);
            AddItems(list, e);
        }

        /// <summary>
        /// Compares element by element with object.Equals, so two null entries match and differing
        /// lengths give false: [1,2] against [1,2,3] fails on the final MoveNext of the second.
        /// </summary>
        private static bool SequenceEqual(IEnumerable? first, IEnumerable? second)
        {
            if (first is null)
                return second is null;
            if (second is null)
                return false;

            var firstEnumerator = first.GetEnumerator();
            var secondEnumerator = second.GetEnumerator();

            while (firstEnumerator.MoveNext())
            {
                if (!secondEnumerator.MoveNext()
                    || !Equals(firstEnumerator.Current, secondEnumerator.Current))
                {
                    return false;
                }
            }

            return !secondEnumerator.MoveNext();
        }

        /// <summary>
        /// Only items going into the target list are converted; the target's own items already are.
        /// </summary>
        private object? ConvertItem(IList list, object? item) => _itemConverter is not null && ReferenceEquals(list, _targetList)
            ? _itemConverter(item!)
            : item;

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the changed list's handler fired; the same edit is applied to the other list.
            var sourceList = sender as IList;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    PerformActionOnAllLists(AddItems, sourceList!, e);
                    break;
                case NotifyCollectionChangedAction.Move:
                    PerformActionOnAllLists(MoveItems, sourceList!, e);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    PerformActionOnAllLists(RemoveItems, sourceList!, e);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    PerformActionOnAllLists(ReplaceItems, sourceList!, e);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset carries no item details, so the whole list that was reset is copied
                    // over the other one.
                    UpdateListsFromSource(sender as IEnumerable);
                    break;
            }
        }

        private void PerformActionOnAllLists(ChangeListAction action, IList sourceList,
                                             NotifyCollectionChangedEventArgs collectionChangedArgs)
        {
            // Any sender that is not the master reference is treated as the target.
            var sourceIsMaster = ReferenceEquals(sourceList, _masterList);
            var otherList = sourceIsMaster ? _targetList : _masterList;

            PerformActionOnList(otherList, action, collectionChangedArgs);
        }

        private void PerformActionOnList(IList list, ChangeListAction action,
                                         NotifyCollectionChangedEventArgs collectionChangedArgs)
        {
            // Without this, the edit's own change event would be mirrored straight back into the
            // list that first changed.
            StopListeningToChangeEvents(list);

            action(list, collectionChangedArgs);

            StartListeningToChangeEvents(list);
        }

        /// <summary>
        /// Clearing raises Reset on an observable target; with its handler removed, this does not
        /// copy the emptied list back.
        /// </summary>
        private void SetListValuesFromSource(IList sourceList, IList targetList)
        {
            StopListeningToChangeEvents(targetList);

            targetList.Clear();

            foreach (var item in sourceList)
            {
                var converted = ConvertItem(targetList, item);
                targetList.Add(converted);
            }

            StartListeningToChangeEvents(targetList);
        }

        /// <summary>
        /// Any sender other than the master, including null, is treated as the target, so the
        /// target is copied into the master.
        /// </summary>
        private void UpdateListsFromSource(IEnumerable? sourceList)
        {
            if (ReferenceEquals(sourceList, _masterList))
            {
                SetListValuesFromSource(_masterList, _targetList);
            }
            else
            {
                SetListValuesFromSource(_targetList, _masterList);
            }
        }
    }
}
