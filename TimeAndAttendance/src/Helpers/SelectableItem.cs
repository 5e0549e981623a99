/*
 * Pairs a fixed item, set once in the constructor, with a selection flag, and raises
 * PropertyChanged named "Selected" only when that flag actually changes.
 */
using System;

namespace TimeAndAttendance.Helpers
{
    public class SelectableItem<T> : System.ComponentModel.INotifyPropertyChanged
    {
        private T m_tItem;
        private bool m_blnSelected;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public T Item
        {
            get { return m_tItem; }
        }

        public bool Selected
        {
            get { return m_blnSelected; }
            set
            {
                // Setting the current value again raises no event.
                if (!Object.Equals(m_blnSelected, value))
                {
                    m_blnSelected = value;
                    // With no subscribers, the null-conditional call does nothing.
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Selected"));
                }
            }
        }

        public SelectableItem(T tItem)
        {
            m_tItem = tItem;
        }
    }
}
