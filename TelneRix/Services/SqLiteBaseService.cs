using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using TelneRix.Models;
using SQLite;

namespace TelneRix.Services
{
    public class SqLiteBaseService: ISqLiteBaseService
    {
        protected readonly ISqLiteService SqLiteService;

        // Sql Light Async Connection
        public SQLiteAsyncConnection SqLiteAsyncConnection { get; set; }

        // Used to initialize the database connection and then feed it to the underlying base swervice
        private Task Initialization { get; set; }

        public SqLiteBaseService()
        {
            SqLiteService = SimpleIoc.Default.GetInstance<ISqLiteService>();
            // Creates the tables off the main thread and waits, so they are ready when the
            // constructor returns and a failure is thrown here.
            Initialization = Task.Run(Initialize);
            Initialization.GetAwaiter().GetResult();
        }

        private async Task Initialize()
        {
            // Initialize
            SqLiteAsyncConnection = SqLiteService.GetSQLiteAsyncConnection();

            // Creates a table only when it is missing, so running this on each start keeps
            // existing rows.
            await SqLiteAsyncConnection.CreateTableAsync<UserModel>();
            await SqLiteAsyncConnection.CreateTableAsync<EquipmentModel>();
            await SqLiteAsyncConnection.CreateTableAsync<NotificationModel>();
            await SqLiteAsyncConnection.CreateTableAsync<AppointmentRequestModel>();
        }
    }
}
