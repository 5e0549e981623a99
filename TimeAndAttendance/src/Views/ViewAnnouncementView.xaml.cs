using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
	/// <summary>  
	/// Page to show an announcement message.  
	/// </summary>  
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ViewAnnouncementView : BaseView
	{
		/// <summary>  
		/// Default constructor.  
		/// </summary>  
		public ViewAnnouncementView()
		{
			// Each page instance creates its own view model from the XAML.
			InitializeComponent();
		}
	}
}
