/*
 * Code-behind for a XAML-compiled page deriving from BaseView, with no logic beyond building its
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsEmployeeFilterView : BaseView
    {
        public SettingsEmployeeFilterView()
        {
            // Builds the controls declared in the XAML; they cannot be used until this runs.
            InitializeComponent();
        }
    }
}
