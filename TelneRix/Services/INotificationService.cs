/*
 * An asynchronous notification contract: fetches that return no data, local reads that return
 * notification lists, an update, and two deletes that each return a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelneRix.Models;

namespace TelneRix.Services
{
    public interface INotificationService
    {
        Task GetNotifications();

        Task GetNotificationsForEquipment(int equipmentId);

        Task<List<NotificationModel>> GetLocalNotificationsAsync();
        /// <summary>
        /// Filters by a parameter named externalEquipmentId, unlike the equipmentId taken by
        /// GetNotificationsForEquipment.
        /// </summary>
        Task<List<NotificationModel>> GetLocalNotificationsForEquipmentAsync(int externalEquipmentId);

        Task DeleteLocalNotifications();

        Task UpdateNotificationAsync(NotificationModel notificationModel);

        /// <summary>
        /// The database and local deletes are separate calls, and each takes the whole model.
        /// </summary>
        Task<bool> DeleteDatabaseNotificationAsync(NotificationModel notificationModel);

        Task<bool> DeleteLocalNotificationAsync(NotificationModel notificationModel);
    }
}
