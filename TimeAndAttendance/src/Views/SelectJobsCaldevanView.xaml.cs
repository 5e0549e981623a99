/*
 * Code-behind for a compiled-XAML page derived from BaseView; constructing it only loads its
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TimeAndAttendance.ViewModels;

using TimeAndAttendance.Models;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectJobsCaldevanView : BaseView
    {
        public SelectJobsCaldevanView()
        {
            // Builds the XAML-defined elements, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
