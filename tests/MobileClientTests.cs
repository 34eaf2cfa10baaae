/*
 * Drives MobileClient against a live API and checks each call's results against known seed data.
 * Each test signs in on its own fresh client, then checks ids, fields and status codes, or the
 * exception a call throws. All tests share one server, so any change a test makes stays for the
 * rest of the run. The tests that change data use their own accounts, and the asserted id lists
 * depend on that.
 */
using System.Net;
using mivara.net;
using Xunit;

namespace TelneRix.Tests
{
    /// <summary>
    /// One test per mivara.net job, against the API replacement that TestApi starts. Changes are
    /// made as user 2 (bob) and user 3 (carol), so user 1's seed data stays as it was.
    /// </summary>
    public class MobileClientTests
    {
        /// <summary>
        /// The first user's credentials. They are only used to read data, or to fail a sign-in, so
        /// that user's records never change.
        /// </summary>
        private const string Alice = "alice@example.com", AlicePassword = "Passw0rd!";
        /// <summary>
        /// The second user's credentials. The appointment, notification and user-update tests make
        /// their changes as this user.
        /// </summary>
        private const string Bob = "bob@example.com", BobPassword = "Staff2024!";

        /// <summary>
        /// The token is thrown away here. Later calls rely on the client keeping it, which the
        /// first test checks. A failed sign-in throws out of this helper.
        /// </summary>
        private static async Task<MobileClient> SignIn(string username, string password)
        {
            var client = new MobileClient();
            await client.AuthenticateUserAsync(username, password);
            return client;
        }

        /// <summary>
        /// Sorts ids ascending so the checks ignore the order the server returns them in. For
        /// example, items with ids 5, 3, 4 become [3, 4, 5].
        /// </summary>
        private static int[] Ids<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).OrderBy(i => i).ToArray();

        [Fact]
        public async Task SignIn_ReturnsTokenSentOnLaterCalls()
        {
            var client = new MobileClient();
            // A client that has not signed in yet must be turned away with status 401.
            var denied = await Assert.ThrowsAsync<MobileException>(() => client.GetEquipmentsAsync());
            Assert.Equal(HttpStatusCode.Unauthorized, denied.StatusCode);

            var token = await client.AuthenticateUserAsync(Alice, AlicePassword);
            Assert.False(string.IsNullOrEmpty(token.AccessToken));
            Assert.NotEmpty(await client.GetEquipmentsAsync());
        }

        [Fact]
        public async Task AppointmentRequests_ListGetAddUpdateDelete()
        {
            var client = await SignIn(Bob, BobPassword);
            // The filters work together. The text filter gives {4, 5} and the number filter gives
            // {3, 5}, so using both leaves only {5}.
            Assert.Equal(new[] { 3, 4, 5 }, Ids(await client.GetAppointmentRequestsAsync(CancellationToken.None), r => r.Id));
            Assert.Equal(new[] { 4, 5 }, Ids(await client.GetAppointmentRequestsAsync("radiator", CancellationToken.None), r => r.Id));
            Assert.Equal(new[] { 3, 5 }, Ids(await client.GetAppointmentRequestsAsync(2), r => r.Id));
            Assert.Equal(new[] { 5 }, Ids(await client.GetAppointmentRequestsAsync("radiator", 2), r => r.Id));
            Assert.Equal("Hall radiator stays cold; please bleed it.", (await client.GetAppointmentRequestAsync(4)).Notes);

            // Only some fields are set here. User id and status are expected to be filled in from
            // the signed-in user and a starting status of 1.
            var added = await client.AddAppointmentRequestsAsync(new mivara.net.Models.AppointmentRequest
            {
                RequestedDate = new DateTime(2026, 3, 2), PreferedTimeSlot = "PM", CleaningRequired = true, Notes = "Noisy pump",
            });
            // This only checks that the new id is above 7, not its exact value.
            Assert.True(added.Id > 7);
            Assert.Equal((2, 1, "PM", true), (added.UserId, added.AppointmentRequestStatusId, added.PreferedTimeSlot, added.CleaningRequired));

            added.Notes = "Noisy pump+fan, seen to";
            added.AppointmentRequestStatusId = 3;
            await client.UpdateAppointmentRequestsAsync(added.Id, added);
            // Reading the record back shows the update was saved, not just accepted.
            var reread = await client.GetAppointmentRequestAsync(added.Id);
            Assert.Equal(("Noisy pump+fan, seen to", 3), (reread.Notes, reread.AppointmentRequestStatusId));
            // The filter matches the updated notes, '+' included, and only the new request holds
            // that text.
            Assert.Equal(new[] { added.Id }, Ids(await client.GetAppointmentRequestsAsync("pump+fan", CancellationToken.None), r => r.Id));
            // An update that names id 1 while sending this body must fail.
            await Assert.ThrowsAsync<MobileException>(() => client.UpdateAppointmentRequestsAsync(1, added));

            // Deleting returns false a second time instead of throwing, so callers can check the
            // result.
            Assert.True(await client.DeleteAppointmentRequestsAsync(added.Id));
            Assert.DoesNotContain(await client.GetAppointmentRequestsAsync(CancellationToken.None), r => r.Id == added.Id);
            Assert.False(await client.DeleteAppointmentRequestsAsync(added.Id));
        }

        [Fact]
        public async Task Notifications_GetIssuedForUserForEquipmentDelete()
        {
            var client = await SignIn(Bob, BobPassword);
            Assert.Equal("Boiler serviced", (await client.GetNotificationAsync(18)).AlertMessage);

            // This list holds user 1's notifications but not id 20. User 2's own list holds 20, so
            // the two calls do not return the same set.
            var issued = await client.GetNotificationsAsync();
            Assert.Contains(issued, n => n.UserId == 1);
            Assert.DoesNotContain(issued, n => n.Id == 20);
            Assert.Equal(new[] { 18, 19, 20, 21 }, Ids(await client.GetUserNotificationsAsync(), n => n.Id));
            Assert.Equal(new[] { 18, 19 }, Ids(await client.GetEquipmentNotificationsAsync(240020), n => n.Id));

            // This deletes seed notification 21 for the rest of the run.
            Assert.True(await client.DeleteNotification(21));
            Assert.Equal(new[] { 18, 19, 20 }, Ids(await client.GetUserNotificationsAsync(), n => n.Id));
        }

        [Fact]
        public async Task Equipment_OnlyTheSignedInUsers()
        {
            var equipment = await (await SignIn(Alice, AlicePassword)).GetEquipmentsAsync();
            Assert.All(equipment, e => Assert.Equal(1, e.UserId));
            Assert.Equal(new[] { 240012, 240015 }, Ids(equipment, e => e.ExternalEquipmentId));
        }

        [Fact]
        public async Task AppointmentRequestStatuses_List()
        {
            var statuses = await (await SignIn(Alice, AlicePassword)).GetAppointmentRequestStatusesAsync();
            // The statuses are compared in order, so the server's order matters here.
            Assert.Equal(new[] { "Requested", "Confirmed", "Completed", "Cancelled" }, statuses.Select(s => s.Status));
        }

        [Fact]
        public async Task User_GetCurrentGetByIdUpdate()
        {
            var client = await SignIn(Bob, BobPassword);
            var user = await client.GetUserAsync();
            Assert.Equal((2, "b2c0ffee-0002-4d2b-9e6a-5f1b2c3d4e02"), (user.Id, user.UserId));
            Assert.Equal(51002, (await client.GetUserAsync(2)).ExternalReference);

            user.AndroidNotificationId = "android-bob-new";
            // The update is read back through the current-user call. Sending the same body with id
            // 1 must throw.
            await client.UpdateUserAsync(2, user);
            Assert.Equal("android-bob-new", (await client.GetUserAsync()).AndroidNotificationId);
            await Assert.ThrowsAsync<MobileException>(() => client.UpdateUserAsync(1, user));
        }

        [Fact]
        public async Task IdentityUsers_ListAndChangePassword()
        {
            var client = await SignIn("carol@example.com", "Carol#123");
            // The list must hold exactly one entry, the signed-in identity.
            var identity = Assert.Single(await client.GetIdentityUsersAsync());
            Assert.Equal(("c3c0ffee-0003-4d2b-9e6a-5f1b2c3d4e03", "carol@example.com"), (identity.Id, identity.Username));

            // Changing another identity's password fails. After this user's own change, only the
            // new password signs in. The change lasts while the server runs.
            await Assert.ThrowsAsync<MobileException>(() => client.UpdateIdentityUserPasswordAsync("b2c0ffee-0002-4d2b-9e6a-5f1b2c3d4e02", "NewCarol#456"));
            await client.UpdateIdentityUserPasswordAsync(identity.Id, "NewCarol#456");
            await Assert.ThrowsAsync<MobileException>(() => SignIn("carol@example.com", "Carol#123"));
            Assert.NotNull(await (await SignIn("carol@example.com", "NewCarol#456")).GetUserAsync());
        }

        [Fact]
        public async Task Errors_WrongPasswordAndEmptyArguments()
        {
            var client = new MobileClient();
            var wrong = await Assert.ThrowsAsync<MobileException>(() => client.AuthenticateUserAsync(Alice, "wrong"));
            // Both the status code and the exact message text are checked.
            Assert.Equal((HttpStatusCode.BadRequest, "The user name or password is incorrect."), (wrong.StatusCode, ((Exception)wrong).Message));

            // Empty strings count as missing arguments. They raise ArgumentNullException, not
            // MobileException.
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.AuthenticateUserAsync("", AlicePassword));
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.AuthenticateUserAsync(Alice, ""));
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.UpdateIdentityUserPasswordAsync("id", ""));
        }
    }
}
