using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TimeManagerWebClient;
using TimeManagerWebClient.Models;
using TimeAndAttendance.Helpers;

namespace TimeAndAttendance.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CostCodeSelector : ContentView
    {
        #region Constructors

        public CostCodeSelector()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        private void lvCostCodes_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectableCostCode selectableCostCode = e.SelectedItem as SelectableCostCode;
            // Setting SelectedCostCode pushes the value out through the OneWayToSource binding. A
            // non-null value also re-runs SelectedCostCodeChanged.
            if (selectableCostCode == null) SelectedCostCode = null;
            else SelectedCostCode = selectableCostCode.Item;

            // This keeps a single highlighted card. When the tapped item is null, every card is
            // cleared.
            foreach (SelectableCostCode sccProxy in m_ocProxyItems)
            {
                if (sccProxy == selectableCostCode) sccProxy.Selected = true;
                else sccProxy.Selected = false;
            }
        }

        #region Source Contents Changed

        /// <summary>
        /// Adds, removes or moves cost code objects in the selectable view
        /// in response to cost codes being added, removed or reordered in
        /// the parent collection.
        /// Assumes that when a collection is reset that all existing objects
        /// have been removed.
        /// </summary>
        /// <param name="sender">The collection containing the change.</param>
        /// <param name="e">The collection changed arguments.</param>
        private void m_ocItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move are handled as a remove followed by an add at the reported indexes.
            // Actions not listed here leave the proxies unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    AddCostCodes(e.NewItems, e.NewStartingIndex);

                    break;

                case NotifyCollectionChangedAction.Remove:

                    RemoveCostCodes(e.OldItems, e.OldStartingIndex, true);

                    break;

                case NotifyCollectionChangedAction.Replace:

                    RemoveCostCodes(e.OldItems, e.OldStartingIndex, true);

                    AddCostCodes(e.NewItems, e.NewStartingIndex);

                    break;

                case NotifyCollectionChangedAction.Move:

                    // A move passes false, so the selected cost code survives being taken out and
                    // put back.
                    RemoveCostCodes(e.OldItems, e.OldStartingIndex, false);

                    AddCostCodes(e.NewItems, e.NewStartingIndex);

                    break;

                case NotifyCollectionChangedAction.Reset:

                    // A reset carries no old items, so the selection is cleared outright rather
                    // than matched against removed cost codes.
                    SelectedCostCode = null;
                    m_ocProxyItems.Clear();

                    break;
            }
        }

        /// <summary>
        /// Synchronised removing of cost code objects in response to cost codes having been removed from the parent
        /// collection.
        /// </summary>
        /// <param name="lstCostCodes">The costcodes that have been removed.</param>
        /// <param name="intStartIndex">The index of costcodes being removed</param>
        /// <param name="blnRemoveSelections">Set to false in the instance that the costcodes are being replaced / moved.</param>
        private void RemoveCostCodes(IList lstCostCodes, int intStartIndex, bool blnRemoveSelections)
        {
            List<SelectableCostCode> lstRemove = new List<SelectableCostCode>();

            // A negative index means the position was not reported. In that case proxies are found
            // by matching their Item against each removed cost code.
            if (intStartIndex >= 0)
            {
                //if the starting index is known we can quickly remove the required number of cost codes
                //based on the index passed in and the number that need to be removed

                for (int intRemove = 0; intRemove < lstCostCodes.Count; intRemove++)
                {
                    // Each RemoveAt shifts the later proxies down, so the same index is removed
                    // once per item. For example, a start of 3 with 2 items removes the proxies
                    // that were at 3 and 4.
                    m_ocProxyItems.RemoveAt(intStartIndex);
                }
            }
            else
            {
                //loop through the list of cost codes and spot their matches and remove them

                foreach (ApiCostCode accCostCode in lstCostCodes)
                {
                    foreach (SelectableCostCode sccProxy in m_ocProxyItems)
                    {
                        if (sccProxy.Item == (accCostCode) &&
                            !lstRemove.Contains(sccProxy))
                        {
                            lstRemove.Add(sccProxy);
                        }
                    }
                }

                // Matches are gathered first and removed afterwards, because removing from
                // m_ocProxyItems while enumerating it throws.
                foreach (SelectableCostCode sccProxy in lstRemove)
                {
                    m_ocProxyItems.Remove(sccProxy);
                }
            }

            // Only a cost code that is actually gone clears the selection. Replace and Remove pass
            // true; Move does not.
            if (blnRemoveSelections && SelectedCostCode != null)
            {
                foreach (ApiCostCode accCostCodeRemove in lstCostCodes)
                {
                    //if the selected cost code is found in the list we need to clear the selection
                    if (SelectedCostCode == (accCostCodeRemove))
                    {
                        SelectedCostCode = null;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Synchronised adding of cost code objects in response to cost codes being added to the parent
        /// collection.
        /// </summary>
        /// <param name="lstCostCodes">The costcodes that have been added.</param>
        /// <param name="intStartIndex">The index of costcodes being added</param>
        private void AddCostCodes(IList lstCostCodes, int intStartIndex)
        {
            SelectableCostCode sccMatch;

            foreach (ApiCostCode accCostCode in lstCostCodes)
            {
                sccMatch = null;
                foreach (SelectableCostCode sccProxy in m_ocProxyItems)
                {
                    if (sccProxy.Item == (accCostCode))
                    {
                        sccMatch = sccProxy;
                        break;
                    }
                }

                // A cost code that already has a proxy is not added again, so one cost code never
                // gets two cards.
                if (sccMatch == null)
                {
                    // The selected cost code, put back by a move, keeps its highlight.
                    sccMatch = new SelectableCostCode(accCostCode) { Selected = accCostCode == SelectedCostCode };

                    if (intStartIndex >= 0)
                    {
                        m_ocProxyItems.Insert(intStartIndex, sccMatch);
                        // Each inserted proxy pushes the next one one place further on. For
                        // example, three items starting at 2 land at 2, 3 and 4 in source order.
                        intStartIndex++;
                    }
                    else
                    {
                        m_ocProxyItems.Add(sccMatch);
                    }
                }
            }
        }

        #endregion

        #region Cost Codes Changed

        /// <summary>
        /// This holds the source collection whose CollectionChanged event is currently hooked. It
        /// is null when no source is attached.
        /// </summary>
        private ObservableCollection<ApiCostCode> m_ocItemsSource;

        /// <summary>
        /// Cost codes for the user to choose from.
        /// </summary>
        public static BindableProperty CostCodesSourceProperty = BindableProperty.Create("CostCodesSource", typeof(ObservableCollection<ApiCostCode>), typeof(CostCodeSelector), null, BindingMode.OneWay, null, new BindableProperty.BindingPropertyChangedDelegate(OnCostCodesSourcePropertyChanged), null, null, null);

        private static void OnCostCodesSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as CostCodeSelector;
            if (view != null)
            {
                var controlValue = newValue as ObservableCollection<ApiCostCode>;

                // A null source detaches the previous one and empties the list.
                view.CostCodesSourceChanged(controlValue);
            }
        }

        public ObservableCollection<ApiCostCode> CostCodesSource
        {
            get { return (ObservableCollection<ApiCostCode>)GetValue(CostCodesSourceProperty); }
            set { SetValue(CostCodesSourceProperty, value); }
        }

        /// <summary>
        /// There is one proxy per source cost code, kept in the same order as the source whenever
        /// the source reports indexes.
        /// </summary>
        private ObservableCollection<SelectableCostCode> m_ocProxyItems = new ObservableCollection<SelectableCostCode>();

        private void CostCodesSourceChanged(ObservableCollection<ApiCostCode> ocValue)
        {
            // The handler is detached from the previous collection, so its later changes no longer
            // reach this control.
            if (m_ocItemsSource != null)
            {
                //remove events from the cost codes
                m_ocItemsSource.CollectionChanged -= new NotifyCollectionChangedEventHandler(m_ocItemsSource_CollectionChanged);
                lvCostCodes.ItemsSource = null;

                m_ocItemsSource = null;
            }
            // The proxies are rebuilt from scratch for each new source. Old Selected flags do not
            // carry over.
            m_ocProxyItems.Clear();

            if (ocValue != null)
            {
                foreach (ApiCostCode accCostCode in ocValue)
                    m_ocProxyItems.Add(new SelectableCostCode(accCostCode));

                // The source is recorded before subscribing, so the next source change can detach
                // this handler.
                m_ocItemsSource = ocValue;

                //add event handler to the collection and replace actual itemstored with proxy collection
                m_ocItemsSource.CollectionChanged += new NotifyCollectionChangedEventHandler(m_ocItemsSource_CollectionChanged);
                // The list shows the proxy collection, not the source itself, so each card can
                // hold its own Selected flag.
                lvCostCodes.ItemsSource = m_ocProxyItems;
            }
        }

        #endregion

        #region Parent Value Changed

        /// <summary>
        /// The currently selected cost code for the user
        /// </summary>
        public static BindableProperty SelectedCostCodeProperty = BindableProperty.Create("SelectedCostCode", typeof(ApiCostCode), typeof(CostCodeSelector), null, BindingMode.OneWayToSource, null, new BindableProperty.BindingPropertyChangedDelegate(OnSelectedCostCodePropertyChanged), null, null, null);

        private static void OnSelectedCostCodePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as CostCodeSelector;
            if (view != null)
            {
                var controlValue = newValue as ApiCostCode;

                // Only a non-null cost code updates the highlights here. A null selection leaves
                // the Selected flags unchanged.
                if (controlValue != null)
                {
                    view.SelectedCostCodeChanged(controlValue);
                }
            }
        }

        public ApiCostCode SelectedCostCode
        {
            get { return (ApiCostCode)GetValue(SelectedCostCodeProperty); }
            set { SetValue(SelectedCostCodeProperty, value); }
        }

        private void SelectedCostCodeChanged(ApiCostCode accValue)
        {
            foreach (SelectableCostCode sccProxy in m_ocProxyItems)
            {
                // Exactly the proxy whose Item matches is highlighted, and all others are cleared.
                if (sccProxy.Item == (accValue)) sccProxy.Selected = true;
                else sccProxy.Selected = false;
            }
        }

        #endregion

        #endregion
    }
}
