/*
 * Configures the device's server connection, either from typed fields or from a scanned setup QR
 * code. Scanning pushes a barcode scanner page, and its result returns through ReverseInit to
 * HandleBarcode, which decodes the payload and fills the fields. Both the Accept command and a
 * complete barcode end in AcceptValues. AcceptValues points the shared ServerInterface.Api at the
 * new address and key, tests the connection and fetches the server config. Only after both succeed
 * does it save everything to AppSettings and move on to the logon view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TimeAndAttendance.Helpers;
using TimeAndAttendance.Server;
using TimeAndAttendance.Views;
using TimeManagerWebClient.Models;
using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace TimeAndAttendance.ViewModels
{
  public class InitialSetupViewModel
    : BaseViewModel
  {
    /// <summary>
    /// Shape of the JSON carried in a setup QR code. EmployeeCodes starts as an empty list, so a
    /// payload without that field gives no employee codes rather than null.
    /// </summary>
    private class ProvisioningBarcode
    {
      public string                   DeviceName                  { get; set; }
      public string                   ApiUri                      { get; set; }
      public string                   ApiKey                      { get; set; }
      public string                   SettingsPassword            { get; set; }
      public List<string>             EmployeeCodes               { get; } = new List<string>();
    }

    public string DeviceName
    {
      get { return m_strDeviceName; }
      // SetValue returns true only when the value actually changed; AcceptCommand is then asked to
      // re-check CanAccept, so the button enables as the fields become valid.
      set { if (this.SetValue(ref m_strDeviceName, value)) AcceptCommand.ChangeCanExecute(); }
    }

    public string ApiUri
    {
      get { return m_strApiUri; }
      set { if (this.SetValue(ref m_strApiUri, value)) AcceptCommand.ChangeCanExecute(); }
    }

    public string ApiKey
    {
      get { return m_strApiKey; }
      set { if (this.SetValue(ref m_strApiKey, value)) AcceptCommand.ChangeCanExecute(); }
    }

    public string SettingsPassword
    {
      get { return m_strSettingsPassword; }
      // CanAccept ignores the password, so changing it does not re-check AcceptCommand.
      set { this.SetValue(ref m_strSettingsPassword, value); }
    }

    public Command AcceptCommand
    {
      get;
    }

    public Command ScanProvisioningQrCommand
    {
      get;
    }

    /// <summary>
    /// The fields start from the stored settings, so opening setup again shows the current
    /// configuration.
    /// </summary>
    private string m_strDeviceName = AppSettings.DeviceName;
    private string m_strApiUri      = AppSettings.ApiUri;
    private string m_strApiKey      = AppSettings.ApiKey; 
    private string m_strSettingsPassword = AppSettings.SettingsPassword;

    public InitialSetupViewModel()
    {
      AcceptCommand                        = new Command(DoAccept, CanAccept);
      ScanProvisioningQrCommand            = new Command(DoScanBarcode);
    }

    protected override void ReverseInit(
      object returnedData
    )
    {
      // Only a BarcodeResult is handled; any other returned data is ignored.
      switch (returnedData)
      {
        case BarcodeScannerViewModel.BarcodeResult loResult:
          HandleBarcode(loResult.Barcode);
          break;
      }
    }

    private async void DoAccept()
    {
      // Passes null employee codes, so a manual setup stores an empty employee filter.
      await AcceptValues(DeviceName, ApiUri, ApiKey, SettingsPassword, null);
    }

    private bool CanAccept()
    {
      // ApiUri must parse as an absolute URI, so a relative value such as "api/v1" keeps the
      // button disabled.
      return !string.IsNullOrEmpty(DeviceName) 
        && Uri.TryCreate(ApiUri, UriKind.Absolute, out Uri _)
        && !string.IsNullOrEmpty(ApiKey);
    }

    private async void DoScanBarcode()
    {
      await this.PushPageAsync<BarcodeScannerView>(
        new BarcodeScannerViewModel.BarcodeSettings(
          strTopText: string.Empty,
          strBottomText: "Scan your setup QR code now."
        )
      );
    }

    private async void HandleBarcode(
      string strBarcode
    )
    {
      ProvisioningBarcode loBarcode = null;

      try
      {
        SetLoadingRunning("Reading config...");

        try
        {
          // The barcode text is base64, decoded to bytes, passed through Security.DecryptBytes,
          // read as UTF-8 and parsed as JSON. Any failure along the way leaves loBarcode null.
          loBarcode             = JsonConvert.DeserializeObject<ProvisioningBarcode>(Encoding.UTF8.GetString(Security.DecryptBytes(Convert.FromBase64String(strBarcode))));
        }
        catch
        {
          // Let this null error deal with the issues
        }

        if (loBarcode == null || string.IsNullOrEmpty(loBarcode.ApiUri) || string.IsNullOrEmpty(loBarcode.ApiKey))
        {
          await DisplayAlertAsync("Barcode Error", "This doesn't appear to be a valid setup barcode.", "OK");
          return;
        }

        // An empty device name in the barcode keeps the name already entered.
        if (!string.IsNullOrEmpty(loBarcode.DeviceName))
        {
          DeviceName        = loBarcode.DeviceName;
        }

        ApiUri              = loBarcode.ApiUri;
        ApiKey              = loBarcode.ApiKey;

        // Accepts automatically only when a device name exists, from the barcode or earlier entry.
        // Otherwise the fields are filled in and the user must add a name and tap Accept.
        if (!string.IsNullOrEmpty(DeviceName))
        {
          await AcceptValues(DeviceName, loBarcode.ApiUri, loBarcode.ApiKey, loBarcode.SettingsPassword, loBarcode.EmployeeCodes);
        }
      }
      catch (Exception loEx)
      {
        await DisplayAlertAsync("Error", loEx.Message, "OK");
      }
      finally
      {
        SetLoadingComplete();
      }
    }

    private async Task AcceptValues(
      string strDeviceName,
      string strApiUri,
      string strApiKey,
      string strSettingsPassword,
      List<string> lstEmployeeCodes
    )
    {
      try
      {
        SetLoadingRunning("Testing connection...");

        // The shared API client is switched before testing. If a later step fails, it keeps these
        // values, but AppSettings stays unchanged.
        ServerInterface.Api.BaseUri   = strApiUri;
        ServerInterface.Api.ApiKey    = strApiKey;

        int lnRetry                   = 0;
        bool lbSuccess                = false;
        bool lbTestResult             = false;

        // Up to three attempts are made. An exception counts as a retry, but a false result ends
        // the loop at once and is reported separately below.
        while (lnRetry < 3)
        {
          try
          {
            lbTestResult              = await ServerInterface.Api.TestAsync();
            lbSuccess                 = true;

            break;
          }
          catch
          {
            ++ lnRetry;
          }
        }

        if (!lbSuccess)
        {
          await DisplayAlertAsync("Error", "Could not contact server. Check your network connection and try again.", "OK");
          return;
        }

        if (!lbTestResult)
        {
          await DisplayAlertAsync("Error", "Server contact was successful, but the server reported it was not ready.", "OK");
          return;
        }

        SetLoadingRunning("Retrieving config...");

        ApiConfig loConfig            = await ServerInterface.Api.ConfigGetAsync();

        // Settings are written only after the test and the config fetch both succeed, so any
        // failure leaves the stored configuration as it was.
        AppSettings.DeviceName                = strDeviceName;
        AppSettings.ApiUri                    = strApiUri;
        AppSettings.ApiKey                    = strApiKey;
        AppSettings.SettingsPassword          = strSettingsPassword;

        AppSettings.BrandingMode              = loConfig.Branding;
        AppSettings.EmployeeCodeIsAlphaNumeric= loConfig.EmployeeCodeIsAlphaNumeric;
        AppSettings.EmployeeSelectMethod      = loConfig.EmployeeSelectMethod;
        // A manual setup passes null, which becomes an empty array rather than null.
        AppSettings.EmployeeFilter            = lstEmployeeCodes != null ? lstEmployeeCodes.ToArray() : new string[] { };
        AppSettings.GoOnSiteText              = loConfig.GoOnSiteText ?? "Go On-Site";
        AppSettings.GoOffSiteText             = loConfig.GoOffSiteText ?? "Go Off-Site";

        this.AsRoot<LogonView>(null);
      }
      catch (Exception loEx)
      {
        await DisplayAlertAsync("Error", loEx.Message, "OK");
      }
      finally
      {
        SetLoadingComplete();
      }
    }
  }
}
