/*
 * Code-behind for a compiled XAML view deriving from BaseView; it only loads its markup.
 */
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EvacuationView : BaseView
    {
        public EvacuationView()
        {
            // Builds the controls declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
