/*
 * Code-behind for a view derived from BaseView whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TimeAndAttendance.ViewModels;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDepartmentView : BaseView
    {
        public SelectDepartmentView()
        {
            // Builds the controls declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
