/*
 * Code-behind for a BaseView page whose compiled XAML markup is loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectJobsCaldevanJobTypeView : BaseView
    {
        public SelectJobsCaldevanJobTypeView()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
