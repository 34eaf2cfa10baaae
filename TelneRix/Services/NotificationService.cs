/*
 * Keeps a local SQLite copy of customer and equipment notifications in step with the server. The
 * server methods download notifications and pass each one through CreateNotificationAsync, which
 * inserts new ones and updates known ones while keeping their local Read flag. The local readers
 * trim stored rows before returning them. Notifications without an equipment id are cut to the
 * newest five overall, and those with one are cut to the newest five per equipment id. Storage
 * calls come from ServiceBase, and MobileClient is the server client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using mivara.net.Models;
using TelneRix.Models;
using Plugin.Connectivity;
using TelneRix.Helpers;

namespace TelneRix.Services
{
    public class NotificationService : ServiceBase<NotificationModel>, INotificationService
    {
        /// <summary>
        /// Held around the lookup and the write in CreateNotificationAsync. It is a different
        /// instance from ServiceBase's write lock, which CreateAsync and UpdateAsync take inside
        /// it.
        /// </summary>
        private readonly AsyncLock _upsertLock = new AsyncLock();

        #region Server
        public async Task GetNotifications()
        {
            // The connectivity check comes before the server call, so when offline a plain
            // Exception is thrown and nothing is stored.
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No Network");
            }

            ICollection<Notification> notifications = await MobileClient.GetUserNotificationsAsync();
            // Rows are upserted one at a time, so if one write throws, the rows written before it
            // stay stored. Local rows missing from the response are not removed here.
            foreach (Notification notification in notifications)
            {
                var notificationModel = new NotificationModel()
                {
                    Id = notification.Id,
                    AlertMessage = notification.AlertMessage,
                    AlertLongMessage = notification.AlertLongMessage,
                    ExternalEquipmentId = notification.ExternalEquipmentId,
                    DateTimeAdded = notification.DateTimeAdded
                };
                await CreateNotificationAsync(notificationModel);
            }
        }

        public async Task GetNotificationsForEquipment(int externalEquipmentId)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No Network");
            }

            // Only this equipment's notifications are fetched. Stored rows for other equipment and
            // customer notifications are left as they are.
            ICollection<Notification> notifications = await MobileClient.GetEquipmentNotificationsAsync(externalEquipmentId);
            foreach (Notification notification in notifications)
            {
                var notificationModel = new NotificationModel()
                {
                    Id = notification.Id,
                    AlertMessage = notification.AlertMessage,
                    AlertLongMessage = notification.AlertLongMessage,
                    ExternalEquipmentId = notification.ExternalEquipmentId,
                    DateTimeAdded = notification.DateTimeAdded
                };
                await CreateNotificationAsync(notificationModel);
            }
        }

        #endregion

        #region Local

        public async Task<List<NotificationModel>> GetLocalNotificationsAsync()
        {
            // Only notifications without an equipment id are trimmed here, yet every stored row is
            // returned, including equipment ones.
            await DeleteOldNotifications();
            return await GetAllAsync();
        }

        public async Task<List<NotificationModel>> GetLocalNotificationsForEquipmentAsync(int externalEquipmentId)
        {
            // Trims before filtering; each equipment keeps its own newest five.
            await DeleteOldNotificationsForEquipment();
            return (await GetAllAsync()).Where(p => p.ExternalEquipmentId == externalEquipmentId).ToList();
        }

        #endregion

        #region Database CRUD

        public async Task CreateNotificationAsync(NotificationModel notificationModel)
        {
            // Downloads overlap when the worksheet and the equipment page reload together, so the
            // lookup and the write are taken as one step.
            using (await _upsertLock.LockAsync())
            {
                // The match is by Id, so a notification downloaded twice updates its existing row
                // instead of adding a second one.
                NotificationModel model = await GetAsync(x => x.Id == notificationModel.Id);
                if (model == null)
                {
                    await CreateAsync(notificationModel);
                }
                else
                {
                    // Copies the stored Read value into the incoming model so a server refresh
                    // does not reset what the user already read. Every other field takes the
                    // server's values.
                    notificationModel.Read = model.Read;
                    await UpdateAsync(notificationModel);
                }
            }
        }

        public async Task DeleteOldNotifications()
        {
            var localCustomerNotifications = await GetAllAsync();
            localCustomerNotifications = localCustomerNotifications.Where(p => !p.ExternalEquipmentId.HasValue).ToList();
            // Example: seven customer notifications sorted newest first sit at indices 0 to 6, and
            // the loop deletes indices 5 and 6, the two oldest. With five or fewer, nothing is
            // deleted.
            if (localCustomerNotifications.Count > 5)
            {
                localCustomerNotifications = localCustomerNotifications.OrderByDescending(p => p.DateTimeAdded).ToList();
                for (int i = 5; i < localCustomerNotifications.Count; i++)
                {
                    await DeleteAsync(localCustomerNotifications[i]);
                }
            }
        }

        public async Task DeleteOldNotificationsForEquipment()
        {
            var localCustomerNotificationsForEquipment = await GetAllAsync();
            // Five per equipment id, so one equipment's newer alerts never push out another's.
            foreach (var equipmentNotifications in localCustomerNotificationsForEquipment.Where(p => p.ExternalEquipmentId.HasValue).GroupBy(p => p.ExternalEquipmentId))
            {
                var notifications = equipmentNotifications.OrderByDescending(p => p.DateTimeAdded).ToList();
                // No count check is needed here, because a group of five or fewer never enters the
                // loop.
                for (int i = 5; i < notifications.Count; i++)
                {
                    await DeleteAsync(notifications[i]);
                }
            }
        }

        public async Task DeleteLocalNotifications()
        {
            // Deletes every stored notification, customer and equipment alike, with one
            // DeleteAsync call per row, each taking the write lock on its own.
            var localCustomerNotifications = await GetAllAsync();
            foreach (var customerNotification in localCustomerNotifications)
            {
                await DeleteAsync(customerNotification);
            }
        }

        public async Task UpdateNotificationAsync(NotificationModel notificationModel)
        {
            await UpdateAsync(notificationModel);
        }

        public async Task<bool> DeleteDatabaseNotificationAsync(NotificationModel notificationModel)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No Network");
            }

            // Deletes on the server only. The local row stays until DeleteLocalNotificationAsync
            // is called, and the bool is whatever the client returns.
            return await MobileClient.DeleteNotification(notificationModel.Id);
        }

        public async Task<bool> DeleteLocalNotificationAsync(NotificationModel notificationModel)
        {
            // success is captured before the trim, so it reports only this row's delete and not
            // the result of the cleanup.
            var success = await DeleteAsync(notificationModel);
            // Get all notifications to make sure we dont have more than 5 - this should never happen
            await GetLocalNotificationsAsync();
            return success;
        }


        #endregion
    }
}
