using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace TimeAndAttendance.Helpers
{
    /// <summary>
    /// Owns the app's NavigationPage, the main page every view is pushed onto.
    /// </summary>
    public static class NavService
    {
        private static NavigationPage ms_npNavigation;

        // makes a page of type T the first page of a new navigation stack
        public static void Init<T>() where T : Page, new()
        {
            AsRoot(new T());
        }

        // the page dialogs are shown on
        public static Page GetTop()
        {
            return GetCurrentPage();
        }

        public static Page GetCurrentPage()
        {
            return ms_npNavigation?.CurrentPage;
        }

        // the page below the current one, or null when the current page is the root
        public static Page GetPreviousPage()
        {
            List<Page> lstStack = GetPageStack();
            return lstStack.Count > 1 ? lstStack[lstStack.Count - 2] : null;
        }

        public static List<Page> GetPageStack()
        {
            return ms_npNavigation?.Navigation.NavigationStack.ToList() ?? new List<Page>();
        }

        public static Task PushAsync(Page pPage)
        {
            return ms_npNavigation.PushAsync(pPage);
        }

        public static Task PopAsync()
        {
            return ms_npNavigation.PopAsync();
        }

        public static Task PopToRootAsync()
        {
            return ms_npNavigation.PopToRootAsync();
        }

        // pops pages until pPage is on top
        public static async Task PopToPage(Page pPage)
        {
            while (ms_npNavigation.CurrentPage != pPage && GetPageStack().Count > 1)
            {
                await ms_npNavigation.PopAsync();
            }
        }

        public static void Remove(Page pPage)
        {
            ms_npNavigation.Navigation.RemovePage(pPage);
        }

        // replaces the whole stack with pPage
        public static void AsRoot(Page pPage)
        {
            ms_npNavigation = new NavigationPage(pPage);
            ms_npNavigation.SetDynamicResource(NavigationPage.BarBackgroundColorProperty, "BarBackgroundColor");
            ms_npNavigation.SetDynamicResource(NavigationPage.BarTextColorProperty, "BarTextColor");
            Application.Current.MainPage = ms_npNavigation;
        }
    }
}
