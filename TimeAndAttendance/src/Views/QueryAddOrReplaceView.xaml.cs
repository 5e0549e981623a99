/*
 * Code-behind for a build-time compiled XAML page, derived from BaseView, that only loads its
 * markup.
 */
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QueryAddOrReplaceView : BaseView
	{
        public QueryAddOrReplaceView()
		{
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
