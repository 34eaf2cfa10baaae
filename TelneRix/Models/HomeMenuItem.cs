namespace TelneRix.Models
{
    public class HomeMenuItem
    {
        public MenuType MenuType { get; set; }
        public string Title { get; set; }
    }
}
