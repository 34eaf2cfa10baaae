using System;
using System.IO;
using SQLite;
using TelneRix.Droid;
using TelneRix.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(SqLiteService))]
namespace TelneRix.Droid
{
    /// <summary>
    /// The app's database, a file in the app's personal folder.
    /// </summary>
    public class SqLiteService : ISqLiteService
    {
        public SQLiteAsyncConnection GetSQLiteAsyncConnection()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TelneRix.db3");
            return new SQLiteAsyncConnection(path);
        }
    }
}
