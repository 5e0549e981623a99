/*
 * Base page that applies a shared control template from application resources and forwards
 * appearing and disappearing events to a BaseViewModel binding context.
 */
using TimeAndAttendance.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    public abstract class BaseView : ContentPage
    {
        public BaseView()
        {
            // If the resource is absent, the page keeps its default template.
            if (Application.Current.Resources.TryGetValue("BaseViewContentTemplate", out object template))
                ControlTemplate = (ControlTemplate)template;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is BaseViewModel vm) vm.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The view model is notified before base teardown, while OnAppearing notifies it after
            // base setup.
            if (BindingContext is BaseViewModel vm) vm.OnDisappearing();
            base.OnDisappearing();
        }
    }
}
