/*
 * Code-behind whose only logic is loading its XAML-compiled layout when the view is constructed.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeAndAttendance.ViewModels;

namespace TimeAndAttendance.Views
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SettingsView : BaseView
	{
		public SettingsView ()
		{
			// Builds the XAML-defined controls; named elements are null until this runs.
			InitializeComponent ();
		}
	}
}
