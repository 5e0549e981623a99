/*
 * Page code-behind that only loads its compiled XAML; BaseView supplies the shared template and
 * view-model lifecycle calls.
 */
using TimeAndAttendance.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodeScannerView : BaseView
    {
        public BarcodeScannerView()
        {
            InitializeComponent();
        }
    }
}
