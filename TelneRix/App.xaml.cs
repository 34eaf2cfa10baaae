/*
 * Sets a HomeView as the root page and offers one lazily created ViewModelLocator plus a settable
 * INavigation shared by views and view models. On iOS it clears app icon badges whenever the app
 * starts, sleeps or resumes.
 */
using TelneRix.ViewModels;
using TelneRix.Views;
using Xamarin.Forms;

namespace TelneRix
{
    public class App : Application
    {
        static ViewModelLocator _locator;
        static NotificationView _notification;

        public static ViewModelLocator Locator
        {
            // Built on first read and then reused for every later read.
            get { return _locator ?? (_locator = new ViewModelLocator()); }
        }

        /// <summary>
        /// HomeView assigns this from its first detail page, and other code pushes and pops modal
        /// pages through it.
        /// </summary>
        public static INavigation Navigation { get; set; }

        public App()
        {
            MainPage = new HomeView();
        }

        protected override void OnStart()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                Helpers.iOS.Context.RemoveBadges();
            }
        }

        protected override void OnSleep()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                Helpers.iOS.Context.RemoveBadges();
            }
        }

        protected override void OnResume()
        {
            if (Device.OS == TargetPlatform.iOS)
            {
                Helpers.iOS.Context.RemoveBadges();
            }

            // Update data when user resumes the app.
            MessagingCenter.Send<object>(this, "ReloadView");
        }
    }
}
