// Part of the stand-in device: its text screen. As a renderer would, it shows the app's current
// page (marking it platform-enabled and sending Appearing/Disappearing), answers alerts, and takes
// input as one command a line; see README for the commands. The camera and file pickers ask on the
// screen for a file path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Nfc;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace StandInDevice
{
    public class DeviceScreen : IDisposable
    {
        public static DeviceScreen Current { get; private set; }

        public UiLoop Loop { get; } = new UiLoop();

        private readonly List<AlertArguments> m_lstAlerts = new List<AlertArguments>();
        private readonly List<Element> m_lstElements = new List<Element>();
        private Activity m_aActivity;
        private Application m_aApplication;
        private Page m_pShown;
        private string m_strFileTitle;
        private TaskCompletionSource<string> m_tcsFile;

        public DeviceScreen()
        {
            Current = this;
            // Xamarin.Forms on Android shows each alert as a dialog straight away; here alerts are
            // only queued, the first is printed by Render, and ok, yes or no answers it.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (Page pPage, AlertArguments aaAlert) => m_lstAlerts.Add(aaAlert));
            Xamarin.Essentials.DevicePicker.AskForFile = AskForFile;
            Xamarin.Essentials.Geolocation.LastKnownLocation = null;
            Loop.QueueEmptied += ShowCurrentPage;
        }

        /// <summary>
        /// Starts the activity as Android starts an app: created with the launcher intent, then
        /// resumed.
        /// </summary>
        public void Launch(Type tActivity)
        {
            Loop.Invoke(() =>
            {
                m_aActivity = (Activity)Activator.CreateInstance(tActivity);
                m_aActivity.PerformCreate(new Intent("android.intent.action.MAIN"), null);
                m_aActivity.PerformResume();
                return true;
            });
            Loop.WaitIdle(TimeSpan.FromSeconds(10));
        }

        public void LoadApplication(Application aApplication)
        {
            m_aApplication = aApplication;
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            Loop.Stop();
        }

        private Page CurrentPage
        {
            get
            {
                Page pPage = m_aApplication?.MainPage;
                return pPage is NavigationPage npNavigation ? npNavigation.CurrentPage : pPage;
            }
        }

        /// <summary>
        /// Brings the page on show in line with the app's current page.
        /// </summary>
        private void ShowCurrentPage()
        {
            Page pPage = CurrentPage;
            if (pPage != m_pShown)
            {
                m_pShown?.SendDisappearing();
                m_pShown = pPage;
                if (pPage != null)
                {
                    // On Android the platform renderer sets IsPlatformEnabled as it attaches to
                    // pages and raises Appearing itself. Nothing renders here, so both flags are
                    // set and Appearing is sent by hand on each page change.
                    m_aApplication.MainPage.IsPlatformEnabled = true;
                    pPage.IsPlatformEnabled = true;
                    pPage.SendAppearing();
                }
            }
        }

        private Task<string> AskForFile(string strTitle)
        {
            m_strFileTitle = strTitle;
            m_tcsFile = new TaskCompletionSource<string>();
            return m_tcsFile.Task;
        }

        /// <summary>
        /// The screen as text, each element numbered for the commands.
        /// </summary>
        public string Render()
        {
            return Loop.Invoke(() =>
            {
                ShowCurrentPage();
                m_lstElements.Clear();
                StringBuilder sbScreen = new StringBuilder();
                Page pPage = CurrentPage;

                if (pPage != null)
                {
                    sbScreen.AppendLine("== " + pPage.Title + " ==");
                    View vTitle = NavigationPage.GetTitleView(pPage);
                    if (vTitle != null)
                    {
                        Walk(vTitle, sbScreen);
                    }
                    foreach (ToolbarItem tiItem in pPage.ToolbarItems)
                    {
                        Number(tiItem, sbScreen, "[menu] " + tiItem.Text);
                    }
                    Walk(pPage, sbScreen);
                }

                foreach (Exception ex in Loop.Crashes)
                {
                    sbScreen.AppendLine("CRASH: " + ex);
                }

                if (m_lstAlerts.Count > 0)
                {
                    AlertArguments aaAlert = m_lstAlerts[0];
                    sbScreen.AppendLine($"ALERT {aaAlert.Title}: {aaAlert.Message} [{string.Join("/", new[] { aaAlert.Accept, aaAlert.Cancel }.Where(s => s != null))}]");
                }

                if (m_tcsFile != null)
                {
                    sbScreen.AppendLine($"FILE {m_strFileTitle}: type a file path (an empty line cancels)");
                }

                return sbScreen.ToString();
            });
        }

        private void Number(Element eElement, StringBuilder sbScreen, string strText)
        {
            m_lstElements.Add(eElement);
            sbScreen.AppendLine($"{m_lstElements.Count}. {strText}");
        }

        private static string Disabled(VisualElement veElement) => veElement.IsEnabled ? string.Empty : " (disabled)";

        private static string LabelText(Label lLabel) => lLabel.FormattedText != null ? string.Concat(lLabel.FormattedText.Spans.Select(s => s.Text)) : lLabel.Text;

        private void Walk(Element eElement, StringBuilder sbScreen)
        {
            if (eElement is VisualElement veElement && !veElement.IsVisible)
            {
                return;
            }

            switch (eElement)
            {
                case Label lLabel:
                    if (!string.IsNullOrEmpty(LabelText(lLabel)))
                    {
                        Number(lLabel, sbScreen, LabelText(lLabel));
                    }
                    return;
                case Entry eEntry:
                    Number(eEntry, sbScreen, $"[entry \"{eEntry.Placeholder}\"] {(eEntry.IsPassword ? new string('*', eEntry.Text?.Length ?? 0) : eEntry.Text)}{Disabled(eEntry)}");
                    return;
                case Editor eEditor:
                    Number(eEditor, sbScreen, $"[editor \"{eEditor.Placeholder}\"] {eEditor.Text}{Disabled(eEditor)}");
                    return;
                case Button bButton:
                    Number(bButton, sbScreen, $"[button] {bButton.Text}{Disabled(bButton)}");
                    return;
                case Switch sSwitch:
                    Number(sSwitch, sbScreen, $"[switch] {(sSwitch.IsToggled ? "on" : "off")}{Disabled(sSwitch)}");
                    return;
                case Picker pPicker:
                    string strOptions = string.Join(", ", pPicker.Items.Select((s, i) => $"{i} {s}"));
                    Number(pPicker, sbScreen, $"[picker] {(pPicker.SelectedIndex >= 0 ? pPicker.Items[pPicker.SelectedIndex] : "(none)")} (options: {strOptions})");
                    return;
                case DatePicker dpPicker:
                    Number(dpPicker, sbScreen, $"[date] {dpPicker.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}{Disabled(dpPicker)}");
                    return;
                case TimePicker tpPicker:
                    Number(tpPicker, sbScreen, $"[time] {tpPicker.Time:hh\\:mm}{Disabled(tpPicker)}");
                    return;
                case ZXingScannerView zsvCamera:
                    sbScreen.AppendLine(zsvCamera.IsScanning ? "(camera on: scan TEXT)" : "(camera off)");
                    return;
                case ListView lvList:
                    Number(lvList, sbScreen, "[list]");
                    IList<Cell> lstCells = Rows(lvList);
                    for (int i = 0; i < lstCells.Count; i++)
                    {
                        bool blnSelected = lvList.SelectedItem != null && Equals(lvList.SelectedItem, lstCells[i].BindingContext)
                            || lstCells[i].BindingContext?.GetType().GetProperty("Selected")?.GetValue(lstCells[i].BindingContext) is true;
                        sbScreen.AppendLine($"   {m_lstElements.Count}.{i + 1} {(blnSelected ? "* " : string.Empty)}{RowText(lstCells[i])}");
                    }
                    return;
            }

            if (eElement is View vView && vView.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                Number(vView, sbScreen, "[tap] " + RowText(null, vView));
                return;
            }

            foreach (Element eChild in ((IElementController)eElement).LogicalChildren.ToList())
            {
                Walk(eChild, sbScreen);
            }
        }

        private static IList<Cell> Rows(ListView lvList)
        {
            ITemplatedItemsList<Cell> tilCells = ((ITemplatedItemsView<Cell>)lvList).TemplatedItems;
            return Enumerable.Range(0, tilCells.Count).Select(i => tilCells[i]).ToList();
        }

        /// <summary>
        /// A row as its labels, entries' texts and switches' states, in order.
        /// </summary>
        private static string RowText(Cell cCell, View vView = null)
        {
            if (cCell is TextCell tcText)
            {
                return tcText.Text + (string.IsNullOrEmpty(tcText.Detail) ? string.Empty : " | " + tcText.Detail);
            }

            List<string> lstParts = new List<string>();
            Collect(vView ?? (cCell as ViewCell)?.View, lstParts);
            return string.Join(" | ", lstParts);
        }

        private static void Collect(Element eElement, List<string> lstParts)
        {
            if (eElement == null || eElement is VisualElement veElement && !veElement.IsVisible)
            {
                return;
            }

            switch (eElement)
            {
                case Label lLabel when !string.IsNullOrEmpty(LabelText(lLabel)):
                    lstParts.Add(LabelText(lLabel));
                    return;
                case Switch sSwitch:
                    lstParts.Add(sSwitch.IsToggled ? "[on]" : "[off]");
                    return;
            }

            foreach (Element eChild in ((IElementController)eElement).LogicalChildren.ToList())
            {
                Collect(eChild, lstParts);
            }
        }

        private static IEnumerable<Element> Descendants(Element eElement)
        {
            yield return eElement;
            foreach (Element eChild in ((IElementController)eElement).LogicalChildren.ToList())
            {
                foreach (Element eDescendant in Descendants(eChild))
                {
                    yield return eDescendant;
                }
            }
        }

        /// <summary>
        /// Runs one input line; answers what went wrong, or null.
        /// </summary>
        public string Execute(string strLine)
        {
            if (m_tcsFile != null)
            {
                TaskCompletionSource<string> tcsFile = m_tcsFile;
                m_tcsFile = null;
                Loop.Enqueue(() => tcsFile.SetResult(strLine.Trim()));
                Loop.WaitIdle(TimeSpan.FromSeconds(10));
                return null;
            }

            string[] astrWords = strLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (astrWords.Length == 0)
            {
                return null;
            }

            if (astrWords[0] == "wait" && astrWords.Length > 1)
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(astrWords[1], CultureInfo.InvariantCulture)));
                Loop.WaitIdle(TimeSpan.FromSeconds(10));
                return null;
            }

            if (m_lstElements.Count == 0)
            {
                Render();
            }

            string strResult;
            try
            {
                strResult = Loop.Invoke(() => Command(astrWords));
            }
            catch (Exception ex)
            {
                strResult = ex.Message;
            }

            Loop.WaitIdle(TimeSpan.FromSeconds(10));
            return strResult;
        }

        private string Command(string[] astrWords)
        {
            string strRest = astrWords.Length > 1 ? string.Join(" ", astrWords.Skip(1)) : string.Empty;

            // the rest stand for touches and key presses, which Android tells the activity of first
            if (!new[] { "nfc", "scan", "gps" }.Contains(astrWords[0]))
            {
                m_aActivity.OnUserInteraction();
            }

            switch (astrWords[0])
            {
                case "ok":
                case "yes":
                case "no":
                    if (m_lstAlerts.Count == 0)
                    {
                        return "There is no alert.";
                    }
                    AlertArguments aaAlert = m_lstAlerts[0];
                    m_lstAlerts.RemoveAt(0);
                    aaAlert.SetResult(aaAlert.Accept != null && astrWords[0] != "no");
                    return null;
                case "back":
                    // When the page doesn't handle back, Android would close the activity; here
                    // the app keeps running and the screen only reports it.
                    return m_aApplication.MainPage.SendBackButtonPressed() ? null : "(the app would close)";
                case "nfc":
                    return NfcAdapter.HoldTag(Convert.FromHexString(strRest)) ? null : "No app is reading tags.";
                case "scan":
                    ZXingScannerView zsvCamera = CurrentPage == null ? null : Descendants(CurrentPage).OfType<ZXingScannerView>().FirstOrDefault();
                    if (zsvCamera == null || !zsvCamera.IsScanning)
                    {
                        return "The camera is not on.";
                    }
                    // Every scan reaches the page as a QR code with no raw bytes and no result
                    // points, whereas a real camera reports the format it actually decoded.
                    zsvCamera.RaiseScanResult(new ZXing.Result(strRest, null, null, ZXing.BarcodeFormat.QR_CODE));
                    return null;
                case "gps":
                    double[] adblFix = strRest.Split(' ').Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    if (adblFix.Length != 2)
                    {
                        return "gps takes a latitude and a longitude.";
                    }
                    Xamarin.Essentials.Geolocation.LastKnownLocation = new Xamarin.Essentials.Location { Latitude = adblFix[0], Longitude = adblFix[1] };
                    return null;
            }

            string[] astrTarget = astrWords.Length > 1 ? astrWords[1].Split('.') : new string[0];
            if (astrTarget.Length == 0 || !int.TryParse(astrTarget[0], out int intNumber) || intNumber < 1 || intNumber > m_lstElements.Count)
            {
                return "Unknown command or element: " + string.Join(" ", astrWords);
            }

            Element eElement = m_lstElements[intNumber - 1];
            string strValue = astrWords.Length > 2 ? astrWords[2] : string.Empty;

            if (astrTarget.Length > 1)
            {
                return RowCommand(astrWords[0], (ListView)eElement, int.Parse(astrTarget[1]) - 1, strValue);
            }

            switch (astrWords[0])
            {
                case "tap" when eElement is Button bButton:
                    if (!bButton.IsEnabled)
                    {
                        return "That button is disabled.";
                    }
                    bButton.SendClicked();
                    return null;
                case "tap" when eElement is ToolbarItem tiItem:
                    ((IMenuItemController)tiItem).Activate();
                    return null;
                case "tap" when eElement is View vView:
                    return Tap(vView) ? null : "Nothing to tap there.";
                case "type" when eElement is InputView ivInput:
                    // A real keyboard changes the text one key at a time, raising TextChanged for
                    // each key; here the whole value is set at once, so handlers and bindings see
                    // only the final text.
                    ivInput.Text = strValue;
                    return null;
                case "enter" when eElement is Entry eEntry:
                    eEntry.SendCompleted();
                    return null;
                case "toggle" when eElement is Switch sSwitch:
                    sSwitch.IsToggled = !sSwitch.IsToggled;
                    return null;
                case "pick" when eElement is Picker pPicker:
                    pPicker.SelectedIndex = int.Parse(strValue);
                    return null;
                case "set" when eElement is DatePicker dpPicker:
                    dpPicker.Date = DateTime.ParseExact(strValue, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    return null;
                case "set" when eElement is TimePicker tpPicker:
                    tpPicker.Time = TimeSpan.ParseExact(strValue, "hh\\:mm", CultureInfo.InvariantCulture);
                    return null;
            }

            return $"Can't {astrWords[0]} element {intNumber}.";
        }

        /// <summary>
        /// A tap on a row: the list's row tap (which selects the row where the list allows it),
        /// then the first tap gesture under the finger.
        /// </summary>
        private string RowCommand(string strCommand, ListView lvList, int intRow, string strValue)
        {
            IList<Cell> lstCells = Rows(lvList);
            if (intRow < 0 || intRow >= lstCells.Count)
            {
                return "No such row.";
            }

            Cell cCell = lstCells[intRow];
            View vRow = (cCell as ViewCell)?.View;

            switch (strCommand)
            {
                case "tap":
                    lvList.NotifyRowTapped(intRow, cCell);
                    if (vRow != null)
                    {
                        // Android would give the touch to the view under the finger. Here the
                        // first view in tree order that has a tap gesture gets it, and
                        // FirstOrDefault stops after the first view that taps, so views further
                        // down never receive it.
                        Descendants(vRow).OfType<View>().FirstOrDefault(v => Tap(v));
                    }
                    return null;
                case "menu":
                    MenuItem miItem = cCell.ContextActions.FirstOrDefault(m => string.Equals(m.Text, strValue, StringComparison.OrdinalIgnoreCase));
                    if (miItem == null)
                    {
                        return "The row has no action " + strValue + ".";
                    }
                    ((IMenuItemController)miItem).Activate();
                    return null;
                case "toggle":
                    Switch sSwitch = vRow == null ? null : Descendants(vRow).OfType<Switch>().FirstOrDefault();
                    if (sSwitch == null)
                    {
                        return "The row has no switch.";
                    }
                    sSwitch.IsToggled = !sSwitch.IsToggled;
                    return null;
            }

            return "Can't " + strCommand + " a row.";
        }

        private static bool Tap(View vView)
        {
            List<TapGestureRecognizer> lstTaps = vView.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            lstTaps.ForEach(t => t.SendTapped(vView));
            return lstTaps.Count > 0;
        }
    }
}
