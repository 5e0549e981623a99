/*
 * Code-behind for a XAML view, compiled at build time, that derives from BaseView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TimeAndAttendance.ViewModels;


namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionSelectView : BaseView
    {
        public ActionSelectView()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
