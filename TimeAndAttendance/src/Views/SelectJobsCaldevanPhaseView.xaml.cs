/*
 * Code-behind for a view derived from BaseView, whose XAML markup is compiled at build time.
 */
using TimeAndAttendance.Controls;
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectJobsCaldevanPhaseView : BaseView
    {
        public SelectJobsCaldevanPhaseView()
        {
            // Builds the controls declared in this view's XAML markup.
            InitializeComponent();
        }
    }
}
