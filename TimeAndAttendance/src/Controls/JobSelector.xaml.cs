using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeAndAttendance.Helpers;
using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Controls
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class JobSelector : ContentView
   {
      //Observable collection to store data
      ObservableCollection<ApiJob> m_ocItemsSource = null;
      /// <summary>
      /// Setting the property to null detaches the previous source and empties the list.
      /// </summary>
      public static BindableProperty JobsSourceProperty = BindableProperty.Create("JobsSource", typeof(ObservableCollection<ApiJob>), typeof(JobSelector), null, propertyChanged: OnJobsSourcePropertyChanged);
      ObservableCollection<SelectableJob> m_ocProxyItems = new ObservableCollection<SelectableJob>();

      /// <summary>
      /// The control edits this collection in place. The collection is shared with the binding
      /// owner rather than copied.
      /// </summary>
      public static BindableProperty SelectedJobsProperty = BindableProperty.Create("SelectedJobs", typeof(ObservableCollection<ApiJob>), typeof(JobSelector), null, propertyChanged: OnSelectedJobsPropertyChanged);
      ObservableCollection<ApiJob> m_ocSelectedItems = null;

      /// <summary>
      /// OneWayToSource means the control is the only writer. Values set from outside are not read
      /// back.
      /// </summary>
      public static BindableProperty HasSelectedJobsProperty = BindableProperty.Create("HasSelectedJobs", typeof(bool), typeof(JobSelector), false, BindingMode.OneWayToSource, null, null, null, null, null);

      public static BindableProperty MultiSelectProperty = BindableProperty.Create("MultiSelect", typeof(bool), typeof(JobSelector), false, propertyChanged: OnMultiSelectPropertyChanged);

      public bool MultiSelect
      {
         get => (bool)GetValue(MultiSelectProperty);
         set => SetValue(MultiSelectProperty, value);
      }

      public ObservableCollection<ApiJob> JobsSource
      {
         get => (ObservableCollection<ApiJob>)GetValue(JobsSourceProperty);
         set => SetValue(JobsSourceProperty, value);
      }        

      public ObservableCollection<ApiJob> SelectedJobs
      {
         get => (ObservableCollection<ApiJob>)GetValue(SelectedJobsProperty);
         set => SetValue(SelectedJobsProperty, value);
      }

      public bool HasSelectedJobs
      {
         get => (bool)GetValue(HasSelectedJobsProperty);
         private set => SetValue(HasSelectedJobsProperty, value);
      }

      public JobSelector()
      {
         InitializeComponent();
      }

      private static void OnJobsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
      {
         if(bindable is JobSelector jsControl)
         {
            jsControl.JobsSourceChanged(newValue as ObservableCollection<ApiJob>);
         }
      }

      private static void OnSelectedJobsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
      {
         if(bindable is JobSelector jsControl && newValue is ObservableCollection<ApiJob> ocValue)
         {
            jsControl.SelectedJobsChanged(ocValue);
         }
      }

      private static void OnMultiSelectPropertyChanged(BindableObject bindable, object oldValue, object newValue)
      {
         if(bindable is JobSelector jsControl && newValue is bool blnNewValue)
         {
            jsControl.MultiSelectChanged(blnNewValue);  
         }
      }

      /// <summary>
      /// A tap never changes SelectableJob.Selected directly. It only edits the shared selection
      /// list, and that list's CollectionChanged handler sets the flags on the proxies. This keeps
      /// selections made by other code and taps in step.
      /// </summary>
      private void lvJobs_ItemTapped(object sender, ItemTappedEventArgs e)
      {
         if(e.Item is SelectableJob item && m_ocSelectedItems != null)
         {
            if(MultiSelect)
            {
               if(item.Selected)
               {
                  m_ocSelectedItems.Remove(item.Item);
               }
               else
               {
                  m_ocSelectedItems.Add(item.Item);
               }
            }
            else
            {
               // In single-select mode, Clear raises a Reset that unmarks every proxy, then Add
               // raises an Add that marks only the tapped job. The row is marked even if it was
               // already selected.
               m_ocSelectedItems.Clear();
               m_ocSelectedItems.Add(item.Item);
            }
         }
         // Clearing the native ListView selection stops the platform highlight from hiding the
         // color-converter background, so a tap on the same row fires again.
         lvJobs.SelectedItem = null;
      }

      /// <summary>
      /// Keeps m_ocProxyItems in the same order and with the same contents as JobsSource, one
      /// SelectableJob per ApiJob.
      /// </summary>
      private void m_ocItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         switch(e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               AddJobs(e.NewItems, e.NewStartingIndex);
               break;
            case NotifyCollectionChangedAction.Remove:
               RemoveJobs(e.OldItems, e.OldStartingIndex, true);
               break;
            case NotifyCollectionChangedAction.Replace:
               RemoveJobs(e.OldItems, e.OldStartingIndex, true);
               AddJobs(e.NewItems, e.NewStartingIndex);
               break;
            case NotifyCollectionChangedAction.Move:
               // A Move removes the proxies without dropping the selections, because the same jobs
               // come back at the new index.
               RemoveJobs(e.OldItems, e.OldStartingIndex, false);
               AddJobs(e.NewItems, e.NewStartingIndex);
               break;
            case NotifyCollectionChangedAction.Reset:
               // Reset gives no old items, so all selections are dropped along with every proxy.
               m_ocSelectedItems?.Clear();
               m_ocProxyItems.Clear();
               break;
         }
      }

      /// <summary>
      /// Proxies are matched to jobs by ID, not by reference, so a different ApiJob instance with
      /// the same ID still marks the row.
      /// </summary>
      private void m_ocSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         switch(e.Action)
         {
            case NotifyCollectionChangedAction.Add:
               foreach(ApiJob job in e.NewItems)
               {
                  foreach(SelectableJob selectable in m_ocProxyItems)
                  {
                     if(selectable.Item.ID == job.ID)
                     {
                        selectable.Selected = true;
                        break;
                     }
                  }
               }
               UpdateSelectionState();
               break;
            case NotifyCollectionChangedAction.Remove:
               foreach(ApiJob job in e.OldItems)
               {
                  foreach(SelectableJob selectable in m_ocProxyItems)
                  {
                     if(selectable.Item.ID == job.ID)
                     {
                        selectable.Selected = false;
                        break;
                     }
                  }
               }
               UpdateSelectionState();
               break;
            case NotifyCollectionChangedAction.Replace:
               //unselect old jobs
               foreach(ApiJob job in e.OldItems)
               {
                  foreach(SelectableJob selectable in m_ocProxyItems)
                  {
                     if(selectable.Item.ID == job.ID)
                     {
                        selectable.Selected = false;
                        break;
                     }
                  }
               }
               //select new jobs
               foreach(ApiJob job in e.NewItems)
               {
                  foreach(SelectableJob selectable in m_ocProxyItems)
                  {
                     if(selectable.Item.ID == job.ID)
                     {
                        selectable.Selected = true;
                        break;
                     }
                  }
               }
               UpdateSelectionState();
               break;
            case NotifyCollectionChangedAction.Reset:
               // Proxies are unmarked only while a jobs source is attached. Otherwise
               // m_ocProxyItems is already empty.
               if(m_ocItemsSource != null)
               {
                  foreach(SelectableJob proxy in m_ocProxyItems)
                  {
                     proxy.Selected = false;
                  }
               }
               UpdateSelectionState();
               break;
         }
      }

      /// <summary>
      /// With a start index of 0 or more, proxies are removed by position. This relies on the proxy
      /// list matching the source order. With a negative index, each proxy is found by ID.
      /// lstRemove collects the matches first so that m_ocProxyItems is not changed while it is
      /// being enumerated.
      /// </summary>
      private void RemoveJobs(IList lstJobs, int intStartIndex, bool blnRemoveSelections)
      {
         List<SelectableJob> lstRemove;

         lstRemove = new List<SelectableJob>();

         if(intStartIndex >= 0)
         {
            for(int i = 0; i < lstJobs.Count; i++)
            {
               //since items are gauranteed to be in the same order, simply remove the item at the insert index the number of items removed
               m_ocProxyItems.RemoveAt(intStartIndex);
            }
         }
         else
         {
            //search for the job proxies for the items being removed
            foreach(ApiJob job in lstJobs)
            {
               foreach(SelectableJob selectable in m_ocProxyItems)
               {
                  if(selectable.Item.ID == job.ID && lstRemove.Contains(selectable) == false)
                  {
                     lstRemove.Add(selectable);
                  }
               }
            }

            //remove the proxies found
            foreach(SelectableJob selectable in lstRemove)
            {
               m_ocProxyItems.Remove(selectable);
            }
         }

         if(blnRemoveSelections && m_ocSelectedItems != null)
         {
            //remove selections for items removed
            foreach(ApiJob job in lstJobs)
            {
               // Selections are removed by the ApiJob's own Equals, not by ID, unlike the proxy
               // lookups.
               if(m_ocSelectedItems.Contains(job))
               {
                  m_ocSelectedItems.Remove(job);
               }
            }
         }
      }

      /// <summary>
      /// A job whose ID already has a proxy is skipped, so a duplicate ID in the source never
      /// produces a second row. The insert index advances only for inserted proxies. For example,
      /// adding jobs A and B at index 2 puts A at 2 and B at 3.
      /// </summary>
      private void AddJobs(IList lstJobs, int intStartIndex)
      {
         SelectableJob proxy;

         //because items are always in order, go through the new items and insert proxies for them at each index
         foreach(ApiJob job in lstJobs)
         {
            //verify we don't already have a proxy
            proxy = null;
            foreach(SelectableJob check in m_ocProxyItems)
            {
               if(check.Item.ID == job.ID)
               {
                  proxy = check;
                  break;
               }
            }

            //if we don't already have a proxy
            if(proxy == null)
            {
               //create one
               proxy = new SelectableJob(job);

               //if we're supposed to insert at an index
               if(intStartIndex >= 0)
               {
                  //add it at that index
                  m_ocProxyItems.Insert(intStartIndex, proxy);

                  //increment insert in index
                  intStartIndex++;
               }
               else
               {
                  //we're supposed to add it to the end of the list
                  m_ocProxyItems.Add(proxy); 
               }
            }
         }
      }

      /// <summary>
      /// Runs after every selection change so that HasSelectedJobs, which is OneWayToSource, pushes
      /// the current count-based flag out to the binding.
      /// </summary>
      private void UpdateSelectionState()
      {
         //clear the item selection of our list view
         lvJobs.SelectedItem = null;

         //update the has selections property
         HasSelectedJobs = m_ocSelectedItems.Count > 0;
      }

      /// <summary>
      /// Unhooks and detaches the old source before the proxies are rebuilt, so that events from
      /// the old collection no longer reach this control. When the new value is null, the list is
      /// left unbound and empty.
      /// </summary>
      private void JobsSourceChanged(ObservableCollection<ApiJob> ocValue)
      {
         //if we have an existing items source
         if(m_ocItemsSource != null)
         {
            //stop listening for collection changes
            m_ocItemsSource.CollectionChanged -= m_ocItemsSource_CollectionChanged;

            //set our lv's items source to null
            lvJobs.ItemsSource = null;

            //set our items source to null
            m_ocItemsSource = null;
         }

         //clear our proxy items
         m_ocProxyItems.Clear();

         //if we are given an items source
         if(ocValue != null)
         {
            //create proxies for each
            foreach(ApiJob job in ocValue)
            {
               // A job already in SelectedJobs, matched by ID, starts marked.
               m_ocProxyItems.Add(new SelectableJob(job) { Selected = m_ocSelectedItems?.Any(s => s.ID == job.ID) ?? false });
            }

            //save the given value as our items source
            m_ocItemsSource = ocValue;

            //start listeneing for collection changes
            m_ocItemsSource.CollectionChanged += m_ocItemsSource_CollectionChanged;

            //bind our lv to the proxy items
            lvJobs.ItemsSource = m_ocProxyItems;
         }
      }

      /// <summary>
      /// Only one selection list is observed at a time. The old one is unhooked before the new one
      /// is saved. When the new list is null, HasSelectedJobs keeps its last value.
      /// </summary>
      private void SelectedJobsChanged(ObservableCollection<ApiJob> ocValue)
      {
         //if we already have a selected items collection
         if(m_ocSelectedItems != null)
         {
            //stop listening for selection changes
            m_ocSelectedItems.CollectionChanged -= m_ocSelectedItems_CollectionChanged;
         }

         //save off the new value
         m_ocSelectedItems = ocValue;

         //if we have a selection list
         if(m_ocSelectedItems != null)
         {
            //start listeneing for collection changes
            m_ocSelectedItems.CollectionChanged += m_ocSelectedItems_CollectionChanged;

            //update the has selections state
            HasSelectedJobs = m_ocSelectedItems.Count > 0;
         }
      }

      /// <summary>
      /// When MultiSelect becomes false and more than one job is selected, only the job at index 0
      /// is kept. Each RemoveAt(1) raises a Remove that unmarks that job's row.
      /// </summary>
      private void MultiSelectChanged(bool blnNewValue)
      {
         //if multi select was disabled but there are more than 1 selections
         if(!blnNewValue && m_ocSelectedItems != null && m_ocSelectedItems.Count > 1)
         {
            //remove all selecitons but the first
            while(m_ocSelectedItems.Count > 1)
            {
               m_ocSelectedItems.RemoveAt(1);
            }
         }
      }
   }
}
