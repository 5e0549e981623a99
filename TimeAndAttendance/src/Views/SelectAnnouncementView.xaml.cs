/*
 * Code-behind for a compiled XAML page derived from BaseView; it only loads its markup.
 */
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectAnnouncementView : BaseView
    {

        public SelectAnnouncementView()
        {
            // Builds the controls declared in the XAML, which are null until this runs.
            InitializeComponent();
        }
    }
}
