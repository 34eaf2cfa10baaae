/*
 * Root master-detail page: the master shows a menu bound to the locator's Home view model and the
 * detail shows the selected page. Picking a menu item sets menuType and then PageSelection, whose
 * setter runs PageSelectionChanged to swap in a cached or newly wrapped NavigationPage and close
 * the menu. A messenger listener opens the login page modally when asked.
 */
using TelneRix.Models;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class HomeView : MasterDetailPage
    {
        IMessenger _messenger;

        private ViewModels.HomeViewModel _viewModel;

        Dictionary<MenuType, NavigationPage> pages;
        public Action<MenuType> PageSelectionChanged;
        /// <summary>
        /// Shared with the selection handler: it must be assigned before PageSelection, because the
        /// setter passes it to PageSelectionChanged.
        /// </summary>
        MenuType menuType = new MenuType();
        Page _pageSelection;
        WorksheetView _worksheetView;

        // Constructor
        public HomeView()
        {
            InitializeComponent();
            Master.BindingContext = App.Locator.Home;
         
            _messenger = SimpleIoc.Default.GetInstance<IMessenger>();
            // Only the "ShowLoginView" notification is acted on; other notifications are ignored.
            _messenger.Register<NotificationMessage>(this, (message) =>
            {
                if (message.Notification == "ShowLoginView")
                {
                    LoadLoginPage();
                }
            });

            _worksheetView = new WorksheetView ();

            var DefaultPage = new NavigationPage(_worksheetView);
            DefaultPage.BarTextColor = Color.FromHex("FFFFFF");
            DefaultPage.BarBackgroundColor = Color.FromHex("E9A825");

            Detail = DefaultPage;

            // Only the first HomeView to be built sets App.Navigation, so later instances reuse
            // the earlier detail page's navigation.
            if (App.Navigation == null)
                App.Navigation = Detail.Navigation;

            Master.Title = "Dorbelix and Zalriro Mobile";
            Master.Icon = "slideout.png";

            // Create and populate pages menudata
            pages = new Dictionary<MenuType, NavigationPage> ();

            // Caching Worksheet under its own key makes a later Worksheet selection reuse
            // DefaultPage rather than wrap the view again.
            pages.Add(MenuType.Worksheet, DefaultPage);

            // Action displaying the page selected in the menu
            PageSelectionChanged = (menuType) =>
            {
                NavigationPage newPage;

                if (pages.ContainsKey(menuType))
                    newPage = pages[menuType];
                else
                {
                    // Pages not yet cached wrap the current PageSelection, and later selections of
                    // the same menu type return this same wrapper.
                    newPage = new NavigationPage(PageSelection)
                    {
                        BarTextColor = Color.FromHex("000000"),
                        BarBackgroundColor = Color.FromHex("E9A825")
                    };

                    pages.Add(menuType, newPage);
                }

                Detail = newPage;
                Detail.Title = PageSelection.Title;
                // Hides the slide-out menu once the detail page has changed.
                IsPresented = false;
            };
        }

        async void LoadLoginPage()
        {
            await App.Navigation.PushModalAsync(new LoginView());

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Removing the handler before adding it keeps a single subscription when the page
            // appears more than once.
            menuListView.ItemSelected -= menuListView_ItemSelected;
            menuListView.ItemSelected += menuListView_ItemSelected;
        }

        // Raised when Page is selected in Menu
        public void menuListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The handler reads the list's current SelectedItem rather than the event argument; a
            // null or non-HomeMenuItem selection does nothing.
            var item = menuListView.SelectedItem as HomeMenuItem;

            if (item == null)
                return;

            menuType = item.MenuType;
            switch (item.MenuType)
            {
                case MenuType.Worksheet: {
                    if (_worksheetView == null)
                        _worksheetView = new WorksheetView();
                        // Setting PageSelection runs PageSelectionChanged through the setter. The
                        // first time, it changes null to _worksheetView, finds DefaultPage in the
                        // cache and shows it.
                        PageSelection = _worksheetView;
                        break;
                    }
                 case MenuType.Logout:
                    {
                        // Logout only broadcasts a message and hides the menu; the detail page
                        // stays as it is.
                        _messenger.Send(new NotificationMessage("Logout"));
                        this.IsPresented = false;
                        break;
                }
            }
        }

        public Page PageSelection
        {
            get { return _pageSelection; }
            set
            {
                // Setting the same page again returns early, so PageSelectionChanged does not run
                // and the detail stays unchanged.
                if (_pageSelection == value) return;

                _pageSelection = value;
                OnPropertyChanged("PageSelection");

                if (PageSelectionChanged != null) PageSelectionChanged(menuType);
            }
        }
    }
}
