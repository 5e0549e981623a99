/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML, with no logic of its own.
 */
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectAbsentTypeView : BaseView
    {
        public SelectAbsentTypeView()
        {
            // Builds the controls declared in the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
