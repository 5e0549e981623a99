/*
 * Code-behind for a BaseView page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeAndAttendance.ViewModels;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowAllOnSiteView : BaseView
    {
        public ShowAllOnSiteView()
        {
            // Builds the controls declared in the XAML markup, so it must run first.
            InitializeComponent();
        }
    }
}
