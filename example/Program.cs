// Does the host's part for the Android head: launches MainActivity as Android would, then prints
// what the app shows (the menu, the detail page and any page on top of it) each time it changes,
// until an empty line is entered or input ends.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using TelneRix.Droid;
using TelneRix.Models;
using TelneRix.Views;
using Xamarin.Forms;

Activity.Launch<MainActivity>();
var home = (HomeView)Application.Current.MainPage;
var shown = "";

// The pages are read on the app's main thread, where they change.
using var timer = new Timer(_ => Device.BeginInvokeOnMainThread(() =>
{
    var text = new StringBuilder();
    Describe(home.Master, text);
    Describe(((NavigationPage)home.Detail).CurrentPage, text);
    if (home.Navigation.ModalStack.Count > 0)
    {
        Describe(home.Navigation.ModalStack.Last(), text);
    }
    if (text.ToString() != shown)
    {
        shown = text.ToString();
        Console.WriteLine(shown);
    }
}), null, 0, 250);

// While the login page is shown, two lines typed are its user name and password.
string username;
while (!string.IsNullOrEmpty(username = Console.ReadLine()))
{
    var password = Console.ReadLine();
    Device.BeginInvokeOnMainThread(() =>
    {
        if (home.Navigation.ModalStack.LastOrDefault() is LoginView login)
        {
            login.FindByName<Entry>("usernameEntry").Text = username;
            login.FindByName<Entry>("passwordEntry").Text = password;
            login.FindByName<Button>("logInButton").SendClicked();
        }
    });
}

static void Describe(Element element, StringBuilder text)
{
    switch (element)
    {
        case Page page when page.Title != null:
            text.AppendLine($"== {page.Title} ({page.GetType().Name})");
            break;
        case Label label when label.IsVisible && !string.IsNullOrWhiteSpace(label.Text):
            text.AppendLine("  " + label.Text.Trim());
            break;
        case Button button:
            text.AppendLine($"  [{button.Text}]");
            break;
        case Entry entry:
            text.AppendLine($"  {entry.Placeholder}: {(entry.IsPassword ? "" : entry.Text)}");
            break;
        case ListView list:
            foreach (var item in list.ItemsSource ?? new object[0])
            {
                text.AppendLine("  - " + item switch
                {
                    HomeMenuItem menuItem => menuItem.Title,
                    EquipmentModel equipment => $"{equipment.Make} {equipment.Model} {equipment.Type}",
                    NotificationModel notification => notification.AlertMessage + (notification.Read ? "" : " (new)"),
                    _ => item.ToString()
                });
            }
            break;
    }

    foreach (var child in ((IElementController)element).LogicalChildren)
    {
        Describe(child, text);
    }
}
