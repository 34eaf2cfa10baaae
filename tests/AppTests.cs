using System.ComponentModel;
using Android.App;
using GalaSoft.MvvmLight.Ioc;
using mivara.net;
using Plugin.Connectivity;
using TelneRix.Droid;
using TelneRix.Models;
using TelneRix.Services;
using TelneRix.ViewModels;
using TelneRix.Views;
using Xamarin.Forms;
using Xunit;

namespace TelneRix.Tests
{
    /// <summary>
    /// The app as MainActivity starts it on the Android stand-in, against the API replacement,
    /// driven as a user would. There is one app per process: each test first puts it in the state
    /// it needs.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// The seeded account that both the app and Server sign in as; the tests expect it to have
        /// user id 1 and the equipment 240012 and 240015.
        /// </summary>
        private const string Alice = "alice@example.com", Password = "Passw0rd!";
        /// <summary>
        /// Collects everything written to the console, where the dialog stub prints alerts as
        /// "[title] message". Tests search it, or compare it before and after an action.
        /// </summary>
        private static readonly StringWriter Output = new StringWriter();
        private static readonly MainActivity MainActivity;

        /// <summary>
        /// The app's root page. The casts here and below throw if the app shows anything else, so a
        /// test fails at once.
        /// </summary>
        private static HomeView Home => (HomeView)Xamarin.Forms.Application.Current.MainPage;
        private static NavigationPage Detail => (NavigationPage)Home.Detail;
        /// <summary>
        /// The top of the home page's modal stack, or null when no modal page is open; the login,
        /// appointment and information pages appear here.
        /// </summary>
        private static Page Modal => Home.Navigation.ModalStack.LastOrDefault();
        /// <summary>
        /// This is the navigation root, not the current page, so it stays the worksheet while other
        /// pages are pushed over it.
        /// </summary>
        private static WorksheetView WorksheetPage => (WorksheetView)Detail.RootPage;
        private static WorksheetViewModel Worksheet => App.Locator.Worksheet;
        /// <summary>
        /// The app's own SQLite connection, so tests read and change the same cache the app uses.
        /// </summary>
        private static SQLite.SQLiteAsyncConnection Db => Get<ISqLiteBaseService>().SqLiteAsyncConnection;

        static AppTests()
        {
            // Points HOME at a new temporary folder before launch, so whatever the app keeps under
            // the home folder starts empty in each run.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory().FullName);
            // Synchronized because the app writes alerts on its main thread while the tests read
            // Output from other threads.
            Console.SetOut(TextWriter.Synchronized(Output));
            // Launched once for the whole process; every test shares this activity and its app.
            MainActivity = Activity.Launch<MainActivity>();
        }

        /// <summary>
        /// Resolves from the container the app registered its services in, so tests get the app's
        /// own instances.
        /// </summary>
        private static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        // The app runs on its main thread, so the tests act and look there too.
        private static Task OnMain(Action action) => Device.InvokeOnMainThreadAsync(action);

        /// <summary>
        /// Polls the condition on the main thread every 50 ms, up to 200 times (about 10 seconds),
        /// then asserts it, so a timeout fails the test instead of hanging it.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !await Device.InvokeOnMainThreadAsync(condition); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(await Device.InvokeOnMainThreadAsync(condition));
        }

        // Starts reloads and waits for them to end: a reload reads the cache twice, each read setting
        // Notifications. By default the worksheet's, and the equipment page's when it has equipment.
        private static async Task Reloaded(Action start, params BaseViewModel[] viewModels)
        {
            var equipmentPage = App.Locator.EquipmentNotifications;
            if (viewModels.Length == 0)
            {
                viewModels = equipmentPage.SelectedEquipment == null ? new BaseViewModel[] { Worksheet } : new BaseViewModel[] { Worksheet, equipmentPage };
            }
            // Keeps one count per view model. The handlers are kept in an array so the same
            // delegates can be removed afterwards.
            var reads = new int[viewModels.Length];
            var counters = viewModels.Select((viewModel, i) => (PropertyChangedEventHandler)((s, e) =>
            {
                if (e.PropertyName == nameof(Worksheet.Notifications)) Interlocked.Increment(ref reads[i]);
            })).ToArray();
            // Subscribed before start runs, so changes raised at once by the start action are
            // counted too.
            for (var i = 0; i < viewModels.Length; i++) viewModels[i].PropertyChanged += counters[i];
            await OnMain(start);
            await Until(() => reads.All(r => r >= 2));
            // Unsubscribed afterwards so later reloads do not keep counting into this array.
            for (var i = 0; i < viewModels.Length; i++) viewModels[i].PropertyChanged -= counters[i];
        }

        private static void LogIn(LoginView login, string username, string password)
        {
            // Sets the entries as typing would, then clicks; callers run this on the main thread.
            login.FindByName<Entry>("usernameEntry").Text = username;
            login.FindByName<Entry>("passwordEntry").Text = password;
            login.FindByName<Button>("logInButton").SendClicked();
        }

        private static async Task SignedIn()
        {
            // Waits until start-up has settled into one of two states: the login modal, or a
            // signed-in worksheet with equipment.
            await Until(() => Modal is LoginView || Worksheet.Equipment.Count > 0);
            // Returns the detail stack to the worksheet so the test starts from the root page.
            await Device.InvokeOnMainThreadAsync(() => Detail.PopToRootAsync());
            if (Modal is LoginView login)
            {
                await Reloaded(() => LogIn(login, Alice, Password), Worksheet);
            }
            else
            {
                // Already signed in: the ReloadView message, sent as if from MainActivity, reloads
                // the data, so the test starts from current server data.
                await Reloaded(() => MessagingCenter.Send<object>(MainActivity, "ReloadView"));
            }
            Assert.Null(Modal);
        }

        private static async Task SignedOut()
        {
            await Until(() => Modal is LoginView || Worksheet.Equipment.Count > 0);
            if (Modal is LoginView) return;
            var menu = Home.FindByName<Xamarin.Forms.ListView>("menuListView");
            await OnMain(() =>
            {
                menu.SelectedItem = App.Locator.Home.MenuItems.Single(m => m.MenuType == MenuType.Logout);
                // Cleared straight after selecting, so choosing Logout again later still counts as
                // a new selection.
                menu.SelectedItem = null;
            });
            await Until(() => Modal is LoginView);
        }

        // The Remove button on the alert's row, as the list builds the row.
        private static void ClickRemove(Xamarin.Forms.ListView list, NotificationModel alert)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // Finds the alert's row among the cells the list built from its template. The casts
            // expect a ViewCell whose first child is a StackLayout holding exactly one Button.
            var row = (ViewCell)templated[templated.GetGlobalIndexOfItem(alert)];
            ((StackLayout)row.View.LogicalChildren[0]).Children.OfType<Button>().Single().SendClicked();
        }

        private static async Task<MobileClient> Server()
        {
            // A separate client signed in as Alice, used to read and change server state apart
            // from the app.
            var client = new MobileClient();
            await client.AuthenticateUserAsync(Alice, Password);
            return client;
        }

        private static async Task<EquipmentNotificationsViewModel> OpenEquipment(int externalEquipmentId)
        {
            // Single fails if the worksheet lacks that equipment or holds it twice.
            var equipment = Worksheet.Equipment.Single(e => e.ExternalEquipmentId == externalEquipmentId);
            var list = WorksheetPage.FindByName<Xamarin.Forms.ListView>("equipmentListView");
            // Selecting the row opens the equipment page; this waits only for that page's view
            // model to reload.
            await Reloaded(() => list.SelectedItem = equipment, App.Locator.EquipmentNotifications);
            // Clears the selection so the same equipment can be opened again later.
            await OnMain(() => list.SelectedItem = null);
            // Read from the page now on top, then checked to be showing the chosen equipment.
            var viewModel = (EquipmentNotificationsViewModel)((EquipmentNotificationsView)Detail.CurrentPage).BindingContext;
            Assert.Same(equipment, viewModel.SelectedEquipment);
            return viewModel;
        }

        [Fact]
        public async Task Start_ShowsHomeAndWorksheet_LoginOnlyWithoutStoredUser()
        {
            await SignedOut();
            Assert.Equal(new[] { "Worksheet", "Logout" }, App.Locator.Home.MenuItems.Select(m => m.Title));
            Assert.IsType<WorksheetView>(Detail.CurrentPage);
            // Dismisses the login page without signing in. Because no user is stored, the
            // worksheet appearing again brings the login back.
            await Device.InvokeOnMainThreadAsync(() => Home.Navigation.PopModalAsync());
            await OnMain(() =>
            {
                WorksheetPage.SendDisappearing();
                WorksheetPage.SendAppearing();
            });
            await Until(() => Modal is LoginView);

            await SignedIn();
            // With the local equipment deleted, the worksheet appearing again must download it,
            // giving 2 items.
            await Get<IEquipmentService>().DeleteLocalEquipment();
            // Sends Disappearing first so that the next Appearing is a fresh one, as when the page
            // is shown again.
            await OnMain(WorksheetPage.SendDisappearing);
            await Reloaded(WorksheetPage.SendAppearing, Worksheet);
            Assert.Null(Modal);
            Assert.Equal(2, Worksheet.Equipment.Count);
        }

        [Fact]
        public async Task Login_SignsInStoresUserAndLoadsWorksheet()
        {
            await SignedOut();
            var login = (LoginView)Modal;
            Assert.Equal("v1.0", login.FindByName<Label>("versionLabel").Text);

            await Reloaded(() => LogIn(login, Alice, Password), Worksheet);
            Assert.Null(Modal);
            var stored = await Get<IUserService>().GetCurrentUserAsync();
            // The stored user has server id 1 and the credentials that were typed.
            Assert.Equal((1, Alice, Password), (stored.Id, stored.Username, stored.Password));
            Assert.Equal(2, Worksheet.Equipment.Count);
        }

        [Fact]
        public async Task Login_BlankSendsNothing_WrongPasswordAndOfflineAlert()
        {
            await SignedOut();
            var login = (LoginView)Modal;
            var before = Output.ToString();
            // A single space counts as blank: the unchanged Output shows that no alert, and so no
            // failed request, followed.
            await OnMain(() => LogIn(login, Alice, " "));
            Assert.Equal(before, Output.ToString());

            await OnMain(() => LogIn(login, Alice, "wrong"));
            await Until(() => Output.ToString().Contains("[Unauthorised] The user name or password is incorrect."));
            await OnMain(() =>
            {
                // Goes offline and logs in within one main-thread step, so the login sees no
                // network.
                CrossConnectivity.Current.IsConnected = false;
                LogIn(login, Alice, Password);
            });
            // Coming back online starts a reload; waiting for it keeps that reload from running
            // into the later steps.
            await Reloaded(() => CrossConnectivity.Current.IsConnected = true);
            Assert.Contains("[No Network] No network available", Output.ToString());
            Assert.Same(login, Modal);
            // The failed offline login stored no user.
            Assert.Null(await Get<IUserService>().GetCurrentUserAsync());
        }

        [Fact]
        public async Task Worksheet_ShowsAndCachesEquipmentAndNewestFiveCustomerAlerts()
        {
            await SignedIn();
            // The expected five: customer alerts (those with no equipment id), newest first, as
            // the server holds them now.
            var newest = (await (await Server()).GetUserNotificationsAsync()).Where(n => n.ExternalEquipmentId == null)
                .OrderByDescending(n => n.DateTimeAdded).Take(5).Select(n => n.Id).ToList();
            Assert.Equal(newest, Worksheet.Notifications.Select(n => n.Id));
            Assert.Equal(new[] { 240012, 240015 }, Worksheet.Equipment.Select(e => e.ExternalEquipmentId).Order());

            var cached = await Db.Table<NotificationModel>().ToListAsync();
            // The cache holds the same five customer alerts; cached equipment alerts are left out
            // of this check.
            Assert.Equal(newest, cached.Where(n => n.ExternalEquipmentId == null).OrderByDescending(n => n.DateTimeAdded).Select(n => n.Id));
            Assert.Equal(2, await Db.Table<EquipmentModel>().CountAsync());
        }

        [Fact]
        public async Task Worksheet_BannerWhenSignInFails()
        {
            await SignedIn();
            var user = await Get<IUserService>().GetCurrentUserAsync();
            // Changes only the locally stored password, so the app's next sign-in fails at the
            // server while the server account stays untouched.
            user.Password = "changed elsewhere";
            await Db.UpdateAsync(user);
            await Reloaded(() => MessagingCenter.Send<object>(MainActivity, "ReloadView"));
            Assert.Equal((true, "Failed to connect."), (Worksheet.ShowNotificationBanner, Worksheet.BannerText));

            // Restoring the password lets SignedIn's reload sign in again and clear the banner.
            user.Password = Password;
            await Db.UpdateAsync(user);
            await SignedIn();
            // If the banner is still shown, BannerText is the failure message.
            Assert.False(Worksheet.ShowNotificationBanner, Worksheet.BannerText);
        }

        [Fact]
        public async Task EquipmentAlerts_ShowNewestFiveAndServiceText()
        {
            await SignedIn();
            var viewModel = await OpenEquipment(240012);
            var newest = (await (await Server()).GetEquipmentNotificationsAsync(240012))
                .OrderByDescending(n => n.DateTimeAdded).Take(5).Select(n => n.Id);
            Assert.Equal(newest, viewModel.Notifications.Select(n => n.Id));
            Assert.Contains("due: March.", viewModel.NextServiceText);
            Assert.Contains($"Last Service Date: {new DateTime(2025, 3, 14):d}.", viewModel.NextServiceText);
        }

        [Fact]
        public async Task EquipmentAlerts_ServiceTextWithoutMonthOrHistory_AndOwnFiveKept()
        {
            await SignedIn();
            // The other equipment's newer alerts must not push this one's out of the cache.
            var viewModel = await OpenEquipment(240015);
            Assert.Equal(3, viewModel.Notifications.Count);
            Assert.Contains("due: No Date Found.", viewModel.NextServiceText);
            Assert.Contains("There is no service history for this equipment.", viewModel.NextServiceText);
        }

        [Fact]
        public async Task OpenAlert_MarksReadStoresAndShowsText()
        {
            await SignedIn();
            // The first unread alert is chosen, so that the read check afterwards proves that
            // opening it marked it read.
            var alert = Worksheet.Notifications.First(n => !n.Read);
            await OnMain(() => WorksheetPage.FindByName<Xamarin.Forms.ListView>("notificationListView").SelectedItem = alert);
            await Until(() => Detail.CurrentPage is NotificationView);
            var shown = (NotificationViewModel)Detail.CurrentPage.BindingContext;
            Assert.Equal((alert.AlertMessage, alert.AlertLongMessage), (shown.AlertMessage, shown.AlertLongMessage));
            Assert.True(alert.Read);
            // Both the model on screen and its cached row are now marked read.
            Assert.True((await Db.FindAsync<NotificationModel>(alert.Id)).Read);

            // Opened on the equipment page, the read flag also survives the next download.
            var equipmentAlert = (await OpenEquipment(240012)).Notifications.First(n => !n.Read);
            await OnMain(() => App.Locator.EquipmentNotifications.OpenNotificationCommand.Execute(equipmentAlert));
            await Until(() => Detail.CurrentPage is NotificationView);
            // A fresh download must keep the read flag in the cache rather than overwrite it with
            // the server's copy.
            await Get<INotificationService>().GetNotifications();
            Assert.True((await Db.FindAsync<NotificationModel>(equipmentAlert.Id)).Read);
        }

        [Fact]
        public async Task RemoveAlert_DeletesOnServerAndLocally()
        {
            await SignedIn();
            var alert = Worksheet.Notifications.Last();
            await OnMain(() => ClickRemove(WorksheetPage.FindByName<Xamarin.Forms.ListView>("notificationListView"), alert));
            // Removal finishes asynchronously, so the test waits until the list drops the alert
            // before checking the cache and the server.
            await Until(() => !Worksheet.Notifications.Contains(alert));
            Assert.Null(await Db.FindAsync<NotificationModel>(alert.Id));
            var server = await Server();
            Assert.DoesNotContain(await server.GetUserNotificationsAsync(), n => n.Id == alert.Id);

            var viewModel = await OpenEquipment(240012);
            var equipmentAlert = viewModel.Notifications.Last();
            // The equipment page's own list, found on the page now on top.
            await OnMain(() => ClickRemove(Detail.CurrentPage.FindByName<Xamarin.Forms.ListView>("notificationListView"), equipmentAlert));
            await Until(() => !viewModel.Notifications.Contains(equipmentAlert));
            Assert.DoesNotContain(await server.GetUserNotificationsAsync(), n => n.Id == equipmentAlert.Id);
        }

        [Fact]
        public async Task RequestAppointment_SendsDateSlotCleaningAndNotes()
        {
            await SignedIn();
            await OnMain(() => Worksheet.RequestAppointmentCommand.Execute(null));
            var page = (RequestAppointmentView)Modal;
            // A unique note, so the server query below finds exactly this request.
            var notes = "Request " + Guid.NewGuid();
            await OnMain(() =>
            {
                page.FindByName<DatePicker>("requestedDatePicker").Date = new DateTime(2027, 1, 20);
                foreach (var name in new[] { "pmTimeSlotImage", "cleaningRequiredImage" })
                {
                    var image = page.FindByName<Image>(name);
                    ((TapGestureRecognizer)image.GestureRecognizers[0]).SendTapped(image);
                }
                page.FindByName<Editor>("notesEditor").Text = notes;
                // Offline before submitting: the request fails with an alert and the page stays
                // open.
                CrossConnectivity.Current.IsConnected = false;
                page.FindByName<Button>("submitButton").SendClicked();
            });
            await Until(() => Output.ToString().Contains("[Request Failed] No Network"));
            // Coming back online starts a reload, which is waited for so it ends before the next
            // submit.
            await Reloaded(() => CrossConnectivity.Current.IsConnected = true);
            Assert.Same(page, Modal);

            // Submitting again with the same entries now reaches the server and closes the page.
            await OnMain(page.FindByName<Button>("submitButton").SendClicked);
            await Until(() => Modal == null);
            var sent = (await (await Server()).GetAppointmentRequestsAsync(notes, CancellationToken.None)).Single();
            // UserId is 1 because the server stamps the caller's id on a new request.
            Assert.Equal((new DateTime(2027, 1, 20), "PM", true, 1), (sent.RequestedDate, sent.PreferedTimeSlot, sent.CleaningRequired, sent.UserId));

            await OnMain(() => Worksheet.RequestAppointmentCommand.Execute(null));
            // The close button also dismisses the page.
            await OnMain(((RequestAppointmentView)Modal).FindByName<Button>("closeButton").SendClicked);
            await Until(() => Modal == null);
        }

        [Fact]
        public async Task CleaningInformation_ShowsFiveTextsAndCloses()
        {
            await SignedIn();
            await OnMain(() => Worksheet.CleaningInformationCommand.Execute(null));
            var info = (CleaningInformationViewModel)Modal.BindingContext;
            Assert.All(new[] { info.CleaningInfo1, info.CleaningInfo2, info.CleaningInfo3, info.CleaningInfo4, info.CleaningInfo5 },
                text => Assert.False(string.IsNullOrWhiteSpace(text)));
            await OnMain(() => info.CloseCommand.Execute(null));
            await Until(() => Modal == null);
        }

        [Fact]
        public async Task OtherServices_ShowsAndCloses()
        {
            await SignedIn();
            await OnMain(() => Worksheet.OtherServicesCommand.Execute(null));
            Assert.IsType<OtherServicesView>(Modal);
            await OnMain(() => ((OtherServicesViewModel)Modal.BindingContext).CloseCommand.Execute(null));
            await Until(() => Modal == null);
        }

        [Fact]
        public async Task Logout_DeletesStoredDataAndShowsLogin()
        {
            await SignedIn();
            // An equipment page is open as well, so logout must clear its alerts too.
            await OpenEquipment(240012);
            await SignedOut();
            Assert.Empty(Worksheet.Equipment);
            Assert.Empty(Worksheet.Notifications);
            Assert.Empty(App.Locator.EquipmentNotifications.Notifications);
            // All three cache tables are empty after logout.
            Assert.Equal((0, 0, 0), (await Db.Table<UserModel>().CountAsync(), await Db.Table<EquipmentModel>().CountAsync(), await Db.Table<NotificationModel>().CountAsync()));
        }

        [Fact]
        public async Task Resume_ReloadsData()
        {
            await SignedIn();
            await Get<IEquipmentService>().DeleteLocalEquipment();
            // Paused first so that the resume is a real return to the app, which then gets Sleep
            // followed by Resume.
            MainActivity.PerformPause();
            // With the local equipment gone, only a reload from the server brings both items back.
            await Reloaded(MainActivity.PerformResume);
            Assert.Equal(2, Worksheet.Equipment.Count);
        }

        [Fact]
        public async Task Connectivity_OfflineShowsBanner_OnlineReloads()
        {
            await SignedIn();
            await OnMain(() => CrossConnectivity.Current.IsConnected = false);
            // The banner is checked right after going offline, without waiting.
            Assert.Equal((true, "No Network."), (Worksheet.ShowNotificationBanner, Worksheet.BannerText));
            await Get<IEquipmentService>().DeleteLocalEquipment();
            await Reloaded(() => CrossConnectivity.Current.IsConnected = true);
            Assert.False(Worksheet.ShowNotificationBanner, Worksheet.BannerText);
            Assert.Equal(2, Worksheet.Equipment.Count);
        }

        [Fact]
        public async Task PushRegistration_IdReachesServerAtLogin()
        {
            // Set at launch through push registration; it must be non-empty before the test relies
            // on it.
            var pushId = TelneRix.Helpers.Android.PushId;
            Assert.False(string.IsNullOrEmpty(pushId));
            // Signs out first so that SignedIn performs a real login, the step that sends the id.
            await SignedOut();
            var server = await Server();
            var user = await server.GetUserAsync();
            user.AndroidNotificationId = null;
            // Clears the id on the server, so only the login can put it back.
            await server.UpdateUserAsync(user.Id, user);

            await SignedIn();
            Assert.Equal(pushId, (await server.GetUserAsync()).AndroidNotificationId);
            Assert.Equal(pushId, (await Get<IUserService>().GetCurrentUserAsync()).AndroidNotificationId);
        }

        [Fact]
        public async Task Services_AppointmentRequestsAsModels_EquipmentTestUpserts()
        {
            await SignedIn();
            var models = await Get<IAppointmentRequestService>().GetAppointmentRequests();
            var requests = await (await Server()).GetAppointmentRequestsAsync(CancellationToken.None);
            // Compared field by field, since the service returns its own models rather than the
            // client's records.
            Assert.Equal(requests.Select(r => (r.Id, r.RequestedDate, r.PreferedTimeSlot, r.UserId, r.AppointmentRequestStatusId, r.Notes, r.CleaningRequired)),
                models.Select(r => (r.Id, r.RequestedDate, r.PreferedTimeSlot, r.UserId, r.AppointmentRequestStatusId, r.Notes, r.CleaningRequired)));

            var equipment = Get<IEquipmentService>();
            Assert.Equal(new[] { 240012, 240015 }, (await equipment.GetEquipmentTest()).Select(e => e.ExternalEquipmentId));
            // Matched on ExternalEquipmentId, so the test records replace the downloaded ones.
            Assert.Equal(new[] { "Test Make 1", "Test Make 2" }, (await equipment.GetLocalEquipmentAsync()).OrderBy(e => e.ExternalEquipmentId).Select(e => e.Make));

            // As on first launch: the table is missing and is read as soon as the service is built.
            await Db.DropTableAsync<AppointmentRequestModel>();
            Assert.Empty(await new SqLiteBaseService().SqLiteAsyncConnection.Table<AppointmentRequestModel>().ToListAsync());
        }
    }
}
