/*
 * Logon page code-behind; its XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogonView : BaseView
    {
        public LogonView()
        {
            // Builds the page's elements from that XAML.
            InitializeComponent();
        }
    }
}
