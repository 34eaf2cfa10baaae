// Stand-in for the backend web API that mivara.net calls (the real one can't be reached here).
// Serves every route MobileClient uses; each answer is computed from the Store.
namespace MobileApi
{
    public static class ApiServer
    {
        private const string CallerKey = "caller";

        // Builds (does not start) the server bound to url, its state loaded from seedPath
        // (default: seed.json beside this assembly).
        public static WebApplication Create(string url, string seedPath = null)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var store = Store.Load(seedPath ?? Path.Combine(Path.GetDirectoryName(typeof(ApiServer).Assembly.Location), "seed.json"));

            // Every api/ route needs a bearer token handed out by /token.
            app.Use(async (c, next) =>
            {
                if (c.Request.Path.StartsWithSegments("/api"))
                {
                    var header = c.Request.Headers.Authorization.ToString();
                    var caller = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.UserFor(header[7..].Trim()) : null;
                    if (caller == null)
                    {
                        c.Response.Headers.WWWAuthenticate = "Bearer";
                        await Error(401, "unauthorized", "Authorization has been denied for this request.").ExecuteAsync(c);
                        return;
                    }
                    c.Items[CallerKey] = caller.Value;
                }
                await next(c);
            });

            app.MapPost("/token", async (HttpContext c) =>
            {
                var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
                var token = form["grant_type"] == "password" ? store.SignIn(form["username"], form["password"]) : null;
                return token == null
                    ? Error(400, "invalid_grant", "The user name or password is incorrect.")
                    : Results.Json(new { access_token = token, token_type = "bearer" });
            });

            MapAppointmentRequests(app, store);
            MapNotifications(app, store);
            MapUsers(app, store);

            app.MapGet("/api/equipments", (HttpContext c) =>
                store.Locked(() => Results.Json(store.Equipment.Where(e => e.UserId == Caller(c)).ToList())));
            app.MapGet("/api/appointmentrequeststatuses", () =>
                store.Locked(() => Results.Json(store.Statuses.ToList())));
            return app;
        }

        private static void MapAppointmentRequests(WebApplication app, Store store)
        {
            const string path = "/api/appointmentrequests";

            // ?id=N gives one; otherwise ?query (in the notes, any case) and ?status narrow the list.
            app.MapGet(path, (HttpContext c, int? id, string query, int? status) => store.Locked(() =>
            {
                var mine = store.AppointmentRequests.Where(r => r.UserId == Caller(c));
                if (id != null)
                {
                    var one = mine.FirstOrDefault(r => r.Id == id);
                    return one == null ? NotFound() : Results.Json(store.ViewRequest(one));
                }
                return Results.Json(mine
                    .Where(r => string.IsNullOrEmpty(query) || (r.Notes ?? "").Contains(query, StringComparison.OrdinalIgnoreCase))
                    .Where(r => status == null || r.AppointmentRequestStatusId == status)
                    .Select(store.ViewRequest)
                    .ToList());
            }));

            // Stored with a new id and the caller's id; status 0 means the first status.
            app.MapPost(path, (HttpContext c, AppointmentRequest body) => store.Locked(() =>
            {
                var status = body.AppointmentRequestStatusId == 0 ? store.Statuses[0].Id : body.AppointmentRequestStatusId;
                var stored = body with { Id = store.NewRequestId(), UserId = Caller(c), AppointmentRequestStatusId = status };
                store.AppointmentRequests.Add(stored);
                return Results.Json(store.ViewRequest(stored));
            }));

            // Replaces the caller's record; status 0 keeps the old status.
            app.MapPut(path, (HttpContext c, int id, AppointmentRequest body) => store.Locked(() =>
            {
                var index = store.AppointmentRequests.FindIndex(r => r.Id == id && r.UserId == Caller(c));
                if (index < 0)
                {
                    return NotFound();
                }
                var old = store.AppointmentRequests[index];
                var status = body.AppointmentRequestStatusId == 0 ? old.AppointmentRequestStatusId : body.AppointmentRequestStatusId;
                var stored = body with { Id = id, UserId = old.UserId, AppointmentRequestStatusId = status };
                store.AppointmentRequests[index] = stored;
                return Results.Json(store.ViewRequest(stored));
            }));

            app.MapDelete(path, (HttpContext c, int id) => store.Locked(() =>
                Results.Json(store.AppointmentRequests.RemoveAll(r => r.Id == id && r.UserId == Caller(c)) > 0)));
        }

        private static void MapNotifications(WebApplication app, Store store)
        {
            // Alerts a caller may see by id or delete: those for them and those they issued.
            bool Visible(Alert a, int caller) => a.UserId == caller || a.IssuedByUserId == caller;

            // No id: the alerts the caller issued.
            app.MapGet("/api/notifications", (HttpContext c, int? id) => store.Locked(() =>
            {
                if (id == null)
                {
                    return Results.Json(store.Notifications.Where(a => a.IssuedByUserId == Caller(c)).Select(Store.ViewAlert).ToList());
                }
                var one = store.Notifications.Find(a => a.Id == id && Visible(a, Caller(c)));
                return one == null ? NotFound() : Results.Json(Store.ViewAlert(one));
            }));

            app.MapDelete("/api/notifications", (HttpContext c, int id) => store.Locked(() =>
                Results.Json(store.Notifications.RemoveAll(a => a.Id == id && Visible(a, Caller(c))) > 0)));

            app.MapGet("/api/notifications/user", (HttpContext c) => store.Locked(() =>
                Results.Json(store.Notifications.Where(a => a.UserId == Caller(c)).Select(Store.ViewAlert).ToList())));

            app.MapGet("/api/notifications/equipment", (HttpContext c, int id) => store.Locked(() =>
                Results.Json(store.Notifications
                    .Where(a => a.UserId == Caller(c) && a.ExternalEquipmentId == id)
                    .Select(Store.ViewAlert)
                    .ToList())));
        }

        private static void MapUsers(WebApplication app, Store store)
        {
            // Callers see and change only their own record; ?id names it by its numeric id.
            app.MapGet("/api/user", (HttpContext c, int? id) => store.Locked(() =>
            {
                var user = store.Users.Find(u => u.Id == Caller(c));
                return id != null && id != user.Id ? NotFound() : Results.Json(Store.ViewUser(user));
            }));

            app.MapPut("/api/user", (HttpContext c, int id, UserRecord body) => store.Locked(() =>
            {
                var index = store.Users.FindIndex(u => u.Id == id && u.Id == Caller(c));
                if (index < 0)
                {
                    return NotFound();
                }
                var stored = store.Users[index] with
                {
                    ExternalRef = body.ExternalRef,
                    ExternalRefName = body.ExternalRefName,
                    NotificationIdioS = body.NotificationIdioS,
                    NotificationIdAndroid = body.NotificationIdAndroid,
                };
                store.Users[index] = stored;
                return Results.Json(Store.ViewUser(stored));
            }));

            app.MapGet("/api/identityusers", (HttpContext c) => store.Locked(() =>
                Results.Json(store.Users.Where(u => u.Id == Caller(c)).Select(u => new { Id = u.AspUserId, u.Username }).ToList())));

            // ?id is the string aspUserId; the new password comes as a form field.
            app.MapPut("/api/identityuser/password", async (HttpContext c, string id) =>
            {
                var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
                string password = form["password"];
                return store.Locked(() =>
                {
                    var index = store.Users.FindIndex(u => u.AspUserId == id && u.Id == Caller(c));
                    if (index < 0)
                    {
                        return NotFound();
                    }
                    if (string.IsNullOrEmpty(password))
                    {
                        return Error(400, "invalid_request", "The password cannot be empty.");
                    }
                    store.Users[index] = store.Users[index] with { Password = password };
                    return Results.Ok();
                });
            });
        }

        private static int Caller(HttpContext c) => (int)c.Items[CallerKey];

        private static IResult NotFound() => Error(404, "not_found", "No such record for this user.");

        // Errors carry the "error" and "error_description" keys the client reads.
        private static IResult Error(int status, string error, string description) =>
            Results.Json(new { error, error_description = description }, statusCode: status);
    }
}
