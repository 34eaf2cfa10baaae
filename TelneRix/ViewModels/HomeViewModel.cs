using System.Collections.ObjectModel;
using TelneRix.Models;

namespace TelneRix.ViewModels
{
    /// <summary>
    /// The items of the slide-out menu.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        public ObservableCollection<HomeMenuItem> MenuItems { get; } = new ObservableCollection<HomeMenuItem>
        {
            new HomeMenuItem { MenuType = MenuType.Worksheet, Title = "Worksheet" },
            new HomeMenuItem { MenuType = MenuType.Logout, Title = "Logout" }
        };
    }
}
