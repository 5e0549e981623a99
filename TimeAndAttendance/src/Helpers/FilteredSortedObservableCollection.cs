/*
 * Keeps a live filtered and sorted copy of a source ObservableCollection for binding. The
 * constructor subscribes to each source item's PropertyChanged and to the source's
 * CollectionChanged. Either kind of change calls ReapplyFilter, which works out the wanted list
 * again and edits this collection in place with Insert, Move and RemoveAt instead of resetting it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TimeAndAttendance.Helpers
{
    /// <summary>
    /// A view of a source collection holding only the items the filter keeps, in the comparison's
    /// order; it follows the source's changes and its items' property changes.
    /// </summary>
    public class FilteredSortedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly ObservableCollection<T> m_ocSource;
        private readonly Comparison<T> m_cmpComparison;
        private readonly Func<T, bool> m_fnFilter;

        public FilteredSortedObservableCollection(ObservableCollection<T> ocSource, Comparison<T> cmpComparison, Func<T, bool> fnFilter)
        {
            m_ocSource = ocSource;
            m_cmpComparison = cmpComparison;
            m_fnFilter = fnFilter;

            foreach (T tItem in m_ocSource)
            {
                Watch(tItem, true);
            }

            m_ocSource.CollectionChanged += Source_CollectionChanged;
            ReapplyFilter();
        }

        // brings the view in line with the source, moving items rather than rebuilding the list
        public void ReapplyFilter()
        {
            // OrderBy is stable, so equal items keep their source order
            List<T> lstWanted = m_ocSource.Where(m_fnFilter).OrderBy(t => t, Comparer<T>.Create(m_cmpComparison)).ToList();

            for (int i = 0; i < lstWanted.Count; i++)
            {
                // Positions before i already hold the earlier wanted items, so an item is found at
                // i or later. For example, with this holding [B, A] and the wanted list [A, B], A
                // is found at 1 and moved to 0.
                int intIndex = IndexOf(lstWanted[i]);
                if (intIndex < 0)
                {
                    Insert(i, lstWanted[i]);
                }
                else if (intIndex != i)
                {
                    Move(intIndex, i);
                }
            }

            // After the loop the wanted items fill the front in order, so whatever lies past them
            // was dropped by the filter or the source and is removed from the end.
            while (Count > lstWanted.Count)
            {
                RemoveAt(Count - 1);
            }
        }

        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no OldItems, so the items shown here are the ones unwatched.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (T tItem in this)
                {
                    Watch(tItem, false);
                }
            }

            foreach (T tItem in e.OldItems ?? new List<T>())
            {
                Watch(tItem, false);
            }

            foreach (T tItem in e.NewItems ?? new List<T>())
            {
                Watch(tItem, true);
            }

            ReapplyFilter();
        }

        private void Watch(T tItem, bool blnWatch)
        {
            if (tItem is INotifyPropertyChanged inpcItem)
            {
                // Unsubscribing first means that watching an item twice, such as one added again,
                // still leaves a single handler.
                inpcItem.PropertyChanged -= Item_PropertyChanged;
                if (blnWatch)
                {
                    inpcItem.PropertyChanged += Item_PropertyChanged;
                }
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ReapplyFilter();
        }
    }
}
