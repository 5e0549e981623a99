using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Xamarin.Forms;

using TimeAndAttendance.Views;
using TimeAndAttendance.Helpers;

namespace TimeAndAttendance.ViewModels
{
	// Provides default implementation for properties and events in INotifyPropertyChanged
	// also provides common functions
	public abstract class BaseViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		#region Variables

		private string m_strLoadingText;
		private bool m_blnLoadingIsVisible;

		#endregion


		#region Properties

		// Specifies the text to display on the loading indicator
		public string LoadingText
		{
			get
			{
				return m_strLoadingText;
			}

			set
			{
				// Setting the same text again raises no change event, so bound views are not
				// refreshed for nothing.
				if (!object.Equals(m_strLoadingText, value))
				{
					m_strLoadingText = value;
					NotifyPropertyChanged();
				}
			}
		}

		// Specifies indication of whether page is loading
		public bool LoadingIsVisible
		{
			get
			{
				return m_blnLoadingIsVisible;
			}

			set
			{
				if (!object.Equals(m_blnLoadingIsVisible, value))
				{
					m_blnLoadingIsVisible = value;
					NotifyPropertyChanged();
				}
			}
		}

		#endregion


		#region Functions

		// called once when view model made current page
		protected virtual void Init(Object initData)
		{
		}

		// called once when returning to view model 
		protected virtual void ReverseInit(Object returnedData)
		{
		}


		// override with what to do when screen times out for security
		protected virtual void OnScreenTimeout ()
		{
		}

		// called whenever view model navigated to
		public virtual void OnAppearing()
		{
		}

		// called whenever view model no longer showing
		public virtual void OnDisappearing()
		{
		}




		// show indicator 

		protected void SetLoadingRunning(string strText)
		{
			// The text is set before the indicator becomes visible, so it never shows with stale
			// or empty text.
			LoadingText = strText;
			LoadingIsVisible = true;
		}

		// hide indicator
		protected void SetLoadingComplete()
		{
			// The indicator is hidden before its text is cleared, so a blank indicator is never
			// briefly shown.
			LoadingIsVisible = false;
			LoadingText = string.Empty;
		}


		// Notifies about property changes
		// [CallerMemberName] attribute translates it as the calling property name
		protected void NotifyPropertyChanged([CallerMemberName] string strProperty = "")
		{
			// PropertyChanged is null when nothing has subscribed, so the event is raised only
			// when a listener exists.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(strProperty));
			}
		}


		// display alert box
		protected async Task DisplayAlertAsync(string title, string message, string cancel)
		{
			Page currentPage = NavService.GetTop();
			if (currentPage != null)
			{
				await currentPage.DisplayAlert(title, message, cancel);
			}
		}

		// display alert box
		protected async Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
		{
			Page currentPage = NavService.GetTop();
			if (currentPage != null)
			{
				return await currentPage.DisplayAlert(title, message, accept, cancel);
			}

			// With no page on top to show the dialog, the result is false, the same as the user
			// choosing cancel.
			return false;
		}
		#endregion

		#region Navigation

		// stores the new value and notifies about the change if the value differs
		protected bool SetValue<T>(ref T tStore, T tNewVal, [CallerMemberName] string strProperty = "")
		{
			// object.Equals treats two nulls as equal. The return value tells the caller whether
			// the store changed and listeners were notified.
			if (!object.Equals(tStore, tNewVal))
			{
				tStore = tNewVal;

				if (PropertyChanged != null)
				{
					PropertyChanged(this, new PropertyChangedEventArgs(strProperty));
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		// navigation - prior view remains loaded, user can navigate back
		protected async Task PushPageAsync<T>(Object initData = null) where T : BaseView, new()
		{
			// set up navigation
			Page pPage = new T();

			// We have to add top margin for the iOS devices
			if (Device.RuntimePlatform == Device.iOS)
			{
				Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(pPage.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
				pPage.Padding = new Thickness(0, 20, 0, 0);
				pPage.ForceLayout();
			}

			NavigationPage.SetHasNavigationBar(pPage, true);

			BaseViewModel pVM = pPage.BindingContext as BaseViewModel;
			if (pVM != null)
			{
				// Init runs before the push, so the target view model has its data before the page
				// is shown. Pages whose BindingContext is not a BaseViewModel get no data.
				pVM.Init(initData);		// provide any passed init data to target viewmodel
			}

			await NavService.PushAsync(pPage);
		}


		// navigation - old page removed from stack and cannot navigate back to it
		protected async Task ReplacePageAsync<T>(Object initData = null) where T : BaseView, new()
		{
            // capture the current page so we can remove it if we jump
            Page pOldPage = NavService.GetCurrentPage();

            // set up navigation
            Page pPage = new T();

			// We have to add top margin for the iOS devices
			if (Device.RuntimePlatform == Device.iOS)
			{
				Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(pPage.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
				pPage.Padding = new Thickness(0, 20, 0, 0);
				pPage.ForceLayout();
			}

			NavigationPage.SetHasNavigationBar(pPage, true);

			BaseViewModel pVM = pPage.BindingContext as BaseViewModel;
			if (pVM != null)
			{
				pVM.Init(initData);		// provide any passed init data to target viewmodel
			}

			// The new page is pushed before the old one is removed, so the stack is never left
			// without the current screen.
			await NavService.PushAsync(pPage);

			// now remove the old page from the stack - this forces a back loop back to the page prior to the pOldPage
			NavService.Remove(pOldPage);
		}


		// replaces nav stack with current page
		protected void AsRoot<T>(Object initData = null) where T : BaseView, new()
		{
			// set up navigation
			Page pPage = new T();

			// We have to add top margin for the iOS devices
			if (Device.RuntimePlatform == Device.iOS)
			{
				Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(pPage.On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
				pPage.Padding = new Thickness(0, 20, 0, 0);
				pPage.ForceLayout();
			}

			NavigationPage.SetHasNavigationBar(pPage, true);

			BaseViewModel pVM = pPage.BindingContext as BaseViewModel;
			if (pVM != null)
			{
				pVM.ReverseInit(initData);		// provide any passed init data to target viewmodel
			}


			NavService.AsRoot(pPage);
		}


		// navigation - resets navigation stack to the main page (entry)
		protected async void PopToRootAsync()
		{
			await NavService.PopToRootAsync();
		}

		// returns to specified page in stack PASSING THE DATA BACK
		protected async Task PopToPageAsync<T>(Object returnedData = null) where T : BaseView, new()
		{
			List<Page> pPageStack = NavService.GetPageStack();

			// find our page in the stack
			Page pTargetPage = null;
			// The search runs from the top of the stack, so the nearest page of type T is chosen
			// when several are stacked. If none is found, nothing is popped.
			for (int i = pPageStack.Count - 1; i >= 0; i--)
			{
				if (pPageStack[i] is T)
				{
					pTargetPage = pPageStack[i];
					break;
				}
			}

			// pop pages off stack
			if (pTargetPage != null)
			{
				BaseViewModel pVM = pTargetPage.BindingContext as BaseViewModel;
				if (pVM != null)
				{
					// The returned data is handed over before the pop, so the target page already
					// has it when it reappears.
					pVM.ReverseInit(returnedData);
				}

				await NavService.PopToPage(pTargetPage);
			}
		}

		// navigation - simply moves back one page
		protected async Task PopPageAsync(Object returnedData = null)
		{
			// This is null when there is no page to go back to, and then nothing happens.
			Page pPage = NavService.GetPreviousPage();
			if (pPage != null)
			{
				BaseViewModel pVMOld = pPage.BindingContext as BaseViewModel;
				if (pVMOld != null)
				{
					pVMOld.ReverseInit(returnedData);
				}

				await NavService.PopAsync();
			}
		}
		#endregion


		#region Static Functions

		// dispatch back to UI thread for screen timeout
		public static void DispatchScreenTimeout()
		{
			// stack the extra code for multi-devices
			Device.BeginInvokeOnMainThread(() =>
				{
					// The current page is read when the UI thread runs this, not when the timeout
					// was dispatched.
					Page pPage = TimeAndAttendance.Helpers.NavService.GetCurrentPage();
					if (pPage != null)
					{
						if (pPage.BindingContext != null)
						{
							BaseViewModel pVM = pPage.BindingContext as BaseViewModel;
							if (pVM != null)
							{
								pVM.OnScreenTimeout();
							}
						}
					}
				});
		}
		#endregion
	}
}
