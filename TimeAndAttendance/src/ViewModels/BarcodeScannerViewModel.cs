/*
 * Backs a barcode scanning page. Init copies the caller's BarcodeSettings texts into bound
 * properties and keeps its UserData. ScanCommand stops scanning and analysing, then pops the page
 * with a BarcodeResult that carries the decoded text and that same UserData, so the caller can
 * match the result to the request it made.
 */
using System;
using TimeAndAttendance.Views;
using Xamarin.Forms;
using ZXing;

namespace TimeAndAttendance.ViewModels
{
	public class BarcodeScannerViewModel : BaseViewModel
	{
		public class BarcodeSettings
		{
			public string TopText { get; set; }
			public string BottomText { get; set; }

			/// <summary>
			/// Opaque value handed back unchanged in BarcodeResult.UserData.
			/// </summary>
			public object UserData { get; set; }

			public BarcodeSettings() { }

			public BarcodeSettings(string strTopText, string strBottomText)
			{
				this.TopText = strTopText;
				this.BottomText = strBottomText;
			}

			public BarcodeSettings(string strTopText, string strBottomText, object objUserData)
			{
				this.TopText = strTopText;
				this.BottomText = strBottomText;

				this.UserData = objUserData;
			}
		}
		public class BarcodeResult
		{
			public string Barcode { get; }
			public object UserData { get; }
			
			public BarcodeResult(string strBarcode, object objUserData)
			{
				this.Barcode = strBarcode;
				this.UserData = objUserData;
			}
		}

		string m_strTopText = string.Empty;
		public string TopText
		{
			get { return m_strTopText; }
			private set { SetValue(ref m_strTopText, value); }
		}

		string m_strBottomText = string.Empty;
		public string BottomText
		{
			get { return m_strBottomText; }
			private set { SetValue(ref m_strBottomText, value); }
		}

		/// <summary>
		/// Both flags start true. DoScan and OnScreenTimeout are the only places in this class that
		/// set them false.
		/// </summary>
		bool m_blnIsScanning = true;
		public bool IsScanning
		{
			get { return m_blnIsScanning; }
			set { SetValue(ref m_blnIsScanning, value); }
		}

		bool m_blnIsAnalyzing = true;
		public bool IsAnalyzing
		{
			get { return m_blnIsAnalyzing; }
			set { SetValue(ref m_blnIsAnalyzing, value); }
		}

		/// <summary>
		/// DoScan reads Result.Text, so Result must be set before ScanCommand runs.
		/// </summary>
		public Result Result { get; set; }

		object m_objUserData;

		public Command ScanCommand { get; private set; }
		
		public BarcodeScannerViewModel()
		{
			ScanCommand = new Command(DoScan);
		}

		protected override void OnScreenTimeout()
		{
			// Both go through their properties, so the bound scanner view stops too.
			this.IsAnalyzing = false;
			this.IsScanning = false;
			this.AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
		}

		protected override void Init(object initData)
		{
			if(initData is BarcodeSettings bsParameters)
			{
				this.TopText = bsParameters.TopText;
				this.BottomText = bsParameters.BottomText;
				this.m_objUserData= bsParameters.UserData;
			}
		}

		private void DoScan()
		{
			// The flags are cleared before the pop is queued on the main thread through
			// Device.BeginInvokeOnMainThread.
			this.IsAnalyzing = false;
			this.IsScanning = false;

			Device.BeginInvokeOnMainThread(async () =>
			{
				await this.PopPageAsync(new BarcodeResult(this.Result.Text, m_objUserData));
			});
		}
	}
}
