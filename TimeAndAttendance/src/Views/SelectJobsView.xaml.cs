using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Views
{
    /// <summary>
    /// Job Select is an interactive screen where employees can select jobs they wish to work on.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectJobsView : BaseView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectJobsView()
        {
            // Builds the XAML layout, which also creates the SelectJobsViewModel used as
            // BindingContext.
            InitializeComponent();
        }
    }
}
