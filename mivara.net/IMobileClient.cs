/*
 * Declares the asynchronous operations a mobile client offers: signing in, and reading or changing
 * appointment requests, notifications, equipment, request statuses, users and identity users.
 * Every method takes an optional cancellation token, so callers can omit it. Reads return a single
 * model or an ICollection of models, all types from mivara.net.Models apart from Token, whose code
 * is not shown here.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using mivara.net.Models;

namespace mivara.net
{
   public interface IMobileClient
    {
        Task<Token> AuthenticateUserAsync(string username, string password, CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// A call with a string binds here or to the overload below, never to the int overload.
        /// </summary>
        Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(string query, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// A positional int can only bind here, because the overload below takes a string first;
        /// use a named status argument to reach that one.
        /// </summary>
        Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(int status, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// With both defaults this call matches a zero-argument call, as does the overload that
        /// takes only a token, so such a call is ambiguous; pass a token to pick one.
        /// </summary>
        Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(string query = null, int? status = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<AppointmentRequest> GetAppointmentRequestAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns an AppointmentRequest, unlike the update below, which completes with no result.
        /// </summary>
        Task<AppointmentRequest> AddAppointmentRequestsAsync(AppointmentRequest appointmentRequest, CancellationToken cancellationToken = default(CancellationToken));

        Task UpdateAppointmentRequestsAsync(int id, AppointmentRequest appointmentRequest, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Reports its outcome as a bool rather than returning the removed request.
        /// </summary>
        Task<bool> DeleteAppointmentRequestsAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

        Task<Notification> GetNotificationAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<Notification>> GetNotificationsAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<Notification>> GetUserNotificationsAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<Notification>> GetEquipmentNotificationsAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns a bool like DeleteAppointmentRequestsAsync, though its name has no Async suffix.
        /// </summary>
        Task<bool> DeleteNotification(int id, CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<Equipment>> GetEquipmentsAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<AppointmentRequestStatus>> GetAppointmentRequestStatusesAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Differs from the next overload only by taking no id.
        /// </summary>
        Task<User> GetUserAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<User> GetUserAsync(int id, CancellationToken cancellationToken = default(CancellationToken));

        Task UpdateUserAsync(int id, User user, CancellationToken cancellationToken = default(CancellationToken));

        Task<ICollection<IdentityUser>> GetIdentityUsersAsync(CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Identity users take a string id, while the other calls here take int ids.
        /// </summary>
        Task UpdateIdentityUserPasswordAsync(string id, string password, CancellationToken cancellationToken = default(CancellationToken));
    }
}
