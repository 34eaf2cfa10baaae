/*
 * Supplies a SQLite async connection through a method rather than a property.
 */
using SQLite;

namespace TelneRix.Services
{
    public interface ISqLiteService
    {
        SQLiteAsyncConnection GetSQLiteAsyncConnection();
    }
}
