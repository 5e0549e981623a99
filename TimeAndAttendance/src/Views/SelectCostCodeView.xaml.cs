/*
 * A BaseView page whose layout comes from XAML compiled at build time; the code only loads it.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TimeAndAttendance.Controls;

namespace TimeAndAttendance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCostCodeView : BaseView
    {
        public SelectCostCodeView()
        {
            // Must run before any element named in the XAML is used.
            InitializeComponent();
        }
    }
}
