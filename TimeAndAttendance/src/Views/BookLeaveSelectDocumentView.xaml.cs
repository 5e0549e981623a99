/*
 * Page code-behind that loads its compiled XAML layout; control template and view-model lifecycle
 * forwarding come from BaseView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TimeAndAttendance.ViewModels;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookLeaveSelectDocumentView : BaseView
    {
        public BookLeaveSelectDocumentView()
        {
            InitializeComponent();
        }
    }
}
