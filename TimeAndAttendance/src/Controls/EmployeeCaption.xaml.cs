/*
 * Shows an employee's full name in a label, refreshing it through the property-changed callback
 * whenever the bindable Employee value changes.
 */
using TimeManagerWebClient.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Controls {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmployeeCaption : ContentView {
		/// <summary>
		/// Both bindings and the Employee setter reach OnEmployeeChanged, so either path refreshes
		/// the label; the default is null.
		/// </summary>
		public static BindableProperty EmployeeProperty = BindableProperty.Create(nameof(Employee), typeof(ApiEmployee), typeof(EmployeeCaption), null, BindingMode.OneWay, null, OnEmployeeChanged);

		private static void OnEmployeeChanged(BindableObject bindable, object oldValue, object newValue) {
			EmployeeCaption ec = bindable as EmployeeCaption;

			if(ec != null) {
				// A value of any other type is ignored and the label keeps its text.
				if(newValue is ApiEmployee ae)
					ec.SetEmployee(ae);
				else if(newValue == null)
					ec.SetEmployee(null);
			}
		}

		public ApiEmployee Employee {
			get {
				return (ApiEmployee)GetValue(EmployeeProperty);
			}
			set {
				SetValue(EmployeeProperty, value);
			}
		}

		public EmployeeCaption() {
			InitializeComponent();
		}

		private void SetEmployee(ApiEmployee aeEmployee) {
			// A null employee or a null FullName clears the label.
			lblEmployeeName.Text = aeEmployee?.FullName ?? string.Empty;
		}
	}
}
