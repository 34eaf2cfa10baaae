// Stand-in for the backend web API that mivara.net calls (the real one can't be reached here).
// Its state: records loaded from seed.json, kept in memory and guarded by one lock.
// Records are replaced, never changed in place, so a list handed out stays as it was.
using System.Security.Cryptography;
using System.Text.Json;

namespace MobileApi
{
    public record UserRecord(int Id, string AspUserId, string Username, string Password, int ExternalRef,
        string ExternalRefName, string NotificationIdioS, string NotificationIdAndroid);

    public record Equipment(int Id, string Make, string Model, string Type, int UserId, DateTime? LastServiceDate,
        int ExternalEquipmentId, int EquipmentTargetMonth);

    // IssuedByUserId is server only: who sent the alert (GET api/notifications lists these).
    public record Alert(int Id, string AlertMessage, string AlertLongMessage, int? ExternalEquipmentId, int UserId,
        bool NotificationSent, DateTime DateTimeAdded, int IssuedByUserId);

    public record RequestStatus(int Id, string Status, string StatusDescription);

    public record AppointmentRequest(int Id, DateTime RequestedDate, string PreferedTimeSlot, int UserId,
        int AppointmentRequestStatusId, string Notes, bool CleaningRequired);

    public class Store
    {
        private readonly object _lock = new();
        private readonly Dictionary<string, int> _tokens = new();
        private int _lastRequestId;

        public List<UserRecord> Users { get; set; } = new();
        public List<Equipment> Equipment { get; set; } = new();
        public List<Alert> Notifications { get; set; } = new();
        public List<RequestStatus> Statuses { get; set; } = new();
        public List<AppointmentRequest> AppointmentRequests { get; set; } = new();

        public static Store Load(string path)
        {
            var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), JsonSerializerOptions.Web);
            store._lastRequestId = store.AppointmentRequests.Select(r => r.Id).DefaultIfEmpty().Max();
            return store;
        }

        // Runs the action under the store's lock; every read and change goes through here.
        public T Locked<T>(Func<T> action)
        {
            lock (_lock)
            {
                return action();
            }
        }

        public int NewRequestId() => Locked(() => ++_lastRequestId);

        // A new random token for a matching name (any case) and password, else null.
        public string SignIn(string username, string password) => Locked(() =>
        {
            var user = Users.Find(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase) && u.Password == password);
            if (user == null)
            {
                return null;
            }
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            _tokens[token] = user.Id;
            return token;
        });

        public int? UserFor(string token) => Locked(() => _tokens.TryGetValue(token, out var id) ? id : (int?)null);

        // Wire shapes: the client's JsonProperty names, without server-only fields.
        public static object ViewUser(UserRecord u) =>
            new { u.Id, u.AspUserId, u.ExternalRef, u.ExternalRefName, u.NotificationIdioS, u.NotificationIdAndroid };

        public static object ViewAlert(Alert a) =>
            new { a.Id, a.AlertMessage, a.AlertLongMessage, a.ExternalEquipmentId, a.UserId, a.NotificationSent, a.DateTimeAdded };

        public object ViewRequest(AppointmentRequest r) => new
        {
            r.Id,
            r.RequestedDate,
            r.PreferedTimeSlot,
            r.UserId,
            r.AppointmentRequestStatusId,
            AppointmentRequestStatus = Statuses.Find(s => s.Id == r.AppointmentRequestStatusId),
            r.Notes,
            r.CleaningRequired,
        };
    }
}
