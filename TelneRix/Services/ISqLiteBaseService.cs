/*
 * Exposes a SQLite async connection through a read-only property.
 */
using SQLite;

namespace TelneRix.Services
{
    public interface ISqLiteBaseService
    {
        SQLiteAsyncConnection SqLiteAsyncConnection { get; }
    }
}
