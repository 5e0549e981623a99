/*
 * Code-behind for a password settings page that shakes its layout sideways when a
 * SettingsPasswordViewModel sends a "ShakeScreen" message. It subscribes when the page appears and
 * unsubscribes when it disappears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeAndAttendance.ViewModels;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPasswordView : BaseView
    {

        public SettingsPasswordView()
        {
            InitializeComponent();
        }

        // Animation Sequence for invalid password
        private async void OnShakeScreenRequest(SettingsPasswordViewModel vmSender)
        {
            // Six 50 ms moves alternate sides with shrinking offsets (15, 10, 5 units), giving a
            // damped shake of about 300 ms.
            await gLayout.TranslateTo(-15, 0, 50);
            await gLayout.TranslateTo(15, 0, 50);
            await gLayout.TranslateTo(-10, 0, 50);
            await gLayout.TranslateTo(10, 0, 50);
            await gLayout.TranslateTo(-5, 0, 50);
            await gLayout.TranslateTo(5, 0, 50);

            // Returns the layout to its resting position once the sequence ends.
            gLayout.TranslationX = 0;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Pairs with the unsubscribe in OnDisappearing, so shake requests are handled only
            // between appearing and disappearing.
            MessagingCenter.Subscribe<SettingsPasswordViewModel>(
                this,
                "ShakeScreen",
                OnShakeScreenRequest);
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<SettingsPasswordViewModel>(
                this,
                "ShakeScreen");

            base.OnDisappearing();
        }
    }
}
