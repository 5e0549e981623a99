/*
 * Code-behind for a BaseView page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TagScannerView : BaseView
	{
		public TagScannerView()
		{
			// Named XAML elements stay null until this call creates them.
			InitializeComponent();
		}
	}
}
