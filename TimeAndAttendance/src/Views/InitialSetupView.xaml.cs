/*
 * XAML-compiled page deriving from BaseView whose code-behind only loads its markup.
 */
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InitialSetupView : BaseView
    {
        public InitialSetupView()
        {
            // Builds the controls declared in the XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
