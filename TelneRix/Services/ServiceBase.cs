/*
 * Gives each service typed SQLite reads and writes for one model type, plus the shared server
 * client. Both dependencies are resolved from SimpleIoc when a derived service is constructed, so
 * they must be registered first. Inserts, updates and deletes run inside a lock, while reads do
 * not take it.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using mivara.net;
using TelneRix.Helpers;

namespace TelneRix.Services
{
    public class ServiceBase<T> where T : class, new()
    {
        protected readonly ISqLiteBaseService SqLiteBaseService;
        protected readonly IMobileClient MobileClient;

        /// <summary>
        /// Held around each insert, update and delete. Every service instance creates its own, so
        /// it covers only calls made through that instance.
        /// </summary>
        private AsyncLock _asyncLock = new AsyncLock();

        protected ServiceBase()
        {
            MobileClient = SimpleIoc.Default.GetInstance<IMobileClient>();
            SqLiteBaseService = SimpleIoc.Default.GetInstance<ISqLiteBaseService>();
        }

        public async Task<T> GetAsync()
        {
            // Returns the table's first row, or null when the table is empty.
            return await SqLiteBaseService.SqLiteAsyncConnection.Table<T>().FirstOrDefaultAsync();
        }

        public async Task<T> GetAsync(Expression<System.Func<T, bool>> predicate)
        {
            // The predicate is an expression tree, so sqlite-net can turn it into a query. Null
            // comes back when no row matches.
            return await SqLiteBaseService.SqLiteAsyncConnection.Table<T>().Where(predicate).FirstOrDefaultAsync();
        }

        public async Task<List<T>> GetAllAsync()
        {
            return await SqLiteBaseService.SqLiteAsyncConnection.Table<T>().ToListAsync();
        }

        public async Task<bool> CreateAsync(T obj)
        {
            using (await _asyncLock.LockAsync())
            {
                int retval = await SqLiteBaseService.SqLiteAsyncConnection.InsertAsync(obj);
                // sqlite-net returns the number of rows affected, so true means exactly one row
                // was written.
                return retval == 1;
            }
        }

        public async Task<bool> UpdateAsync(T obj)
        {
            using (await _asyncLock.LockAsync())
            {
                int retval = await SqLiteBaseService.SqLiteAsyncConnection.UpdateAsync(obj);
                return retval == 1;
            }
        }


        public async Task<bool> DeleteAsync(T obj)
        {
            using (await _asyncLock.LockAsync())
            {
                int retval = await SqLiteBaseService.SqLiteAsyncConnection.DeleteAsync(obj);
                // Returns false when no row was deleted, for example when the row is already gone.
                return retval == 1;
            }
        }
    }
}
