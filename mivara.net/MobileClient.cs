using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using mivara.net.Models;
using mivara.net.Extensions;
using Newtonsoft.Json;

namespace mivara.net
{
    public class MobileClient : IMobileClient
    {
        #region Variables
        //the base url - MIVARA_API_URL, when set, takes its place
        private static readonly string BaseUrl = Environment.GetEnvironmentVariable("MIVARA_API_URL") ?? "http://api.example:8086/";

        //the httpclient
        private readonly HttpClient _httpClient;
        #endregion

        #region Constructor
        /// <summary>
        /// One HttpClient per MobileClient, so the Authorization header set by SetToken belongs to
        /// this instance only.
        /// </summary>
        public MobileClient()
        {
            //instantiate the client
            //set up so client accepts all compression types
            _httpClient = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
        }
        #endregion

        #region IMobileClient Implementation

        /// <summary>
        /// Authenticate to the API using our username and password
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the password</param>
        /// <returns>Authentication token - null if not successful</returns>
        public async Task<Token> AuthenticateUserAsync(string username, string password, CancellationToken cancellationToken = new CancellationToken())
        {
            //validate
            if (string.IsNullOrEmpty(username))
            {
                // Empty strings are rejected as well as null, with the same exception type for
                // both.
                throw new ArgumentNullException("username", "username cannot be null or empty");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password", "password cannot be null or empty");
            }

            //Create the list of items to be posted - action of HttpClient.PostAsync is: application/x-www-form-urlencoded
            var postData = new Dictionary<string, string>
            {
                {"grant_type", "password"},
                {"username", username},
                {"password", password}
            };

            // A Dictionary binds to the form-encoded Post overload, not the Object one, so the
            // token endpoint receives application/x-www-form-urlencoded rather than JSON. A failed
            // login throws MobileException from HandleResponse, so a null result here comes only
            // from a success body that deserializes to null.
            Token item = await Post<Token>(postData, "token", cancellationToken);
            
            //set up the Authorize header with the value of the token as this is used for every other Api call (unless auth resets)
            if (item != null)
            {
                // Set only after a result is returned, so a failed or null login leaves any
                // earlier Authorization header in place.
                SetToken(item);
            }
            return item;
        }

        
        /// <summary>
        /// Get all Appointment Requests
        /// </summary>
        public async Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // An empty options string still produces a trailing "?", with no parameters after it.
            return await Get<ICollection<AppointmentRequest>>("api/appointmentrequests", "", cancellationToken);
        }

        /// <summary>
        /// Get all Appointment Requests according to a query
        /// </summary>
        public async Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(string query, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("query", query);
            // With a single string argument, this overload is chosen over the one taking an
            // optional int? status.
            return await Get<ICollection<AppointmentRequest>>("api/appointmentrequests", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get all Appointment Requests according to a status
        /// </summary>
        public async Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(int status, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("status", status);
            return await Get<ICollection<AppointmentRequest>>("api/appointmentrequests", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get all appointment requests according to a query and a status
        /// </summary>
        public async Task<ICollection<AppointmentRequest>> GetAppointmentRequestsAsync(string query = null, int? status = null, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("query", query);
            parameters.AddIfNotNull("status", status);
            // Either filter may be omitted, and both can be combined in one query string.
            return await Get<ICollection<AppointmentRequest>>("api/appointmentrequests", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get an appointment request by id
        /// </summary>
        public async Task<AppointmentRequest> GetAppointmentRequestAsync(int id, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            // The single-item lookup uses the same path as the list and differs only by the id
            // query parameter.
            return await Get<AppointmentRequest>("api/appointmentrequests", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Add an appointment request
        /// </summary>
        public async Task<AppointmentRequest> AddAppointmentRequestsAsync(AppointmentRequest appointmentRequest, CancellationToken cancellationToken = new CancellationToken())
        {
            return await Post<AppointmentRequest>(appointmentRequest, "api/appointmentrequests", cancellationToken);
        }

        /// <summary>
        /// Submit an update to an appointment request
        /// </summary>
        public async Task UpdateAppointmentRequestsAsync(int id, AppointmentRequest appointmentRequest, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            // An object argument binds to the JSON Put overload, while the id goes in the query
            // string.
            await Put(appointmentRequest, "api/appointmentrequests", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Submit a delete request for an appointment request
        /// </summary>
        public async Task<bool> DeleteAppointmentRequestsAsync(int id, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            // The server must answer with a JSON boolean, or deserialization fails.
            return await Delete<bool>("api/appointmentrequests", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get a notification by id
        /// </summary>
        public async Task<Notification> GetNotificationAsync(int id, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            return await Get<Notification>("api/notifications", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get all notifications issued by the logged in user
        /// </summary>
        public async Task<ICollection<Notification>> GetNotificationsAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await Get<ICollection<Notification>>("api/notifications", "", cancellationToken);
        }

        /// <summary>
        /// Get all notifications for the logged in user
        /// </summary>
        public async Task<ICollection<Notification>> GetUserNotificationsAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await Get<ICollection<Notification>>("api/notifications/user", "", cancellationToken);
        }

        /// <summary>
        /// Delete a notification
        /// </summary>
        public async Task<bool> DeleteNotification(int id, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            // The server must answer with a JSON boolean here as well.
            return await Delete<bool>("api/notifications", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get equipment notifications for an equipment
        /// </summary>
        public async Task<ICollection<Notification>> GetEquipmentNotificationsAsync(int id, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            return await Get<ICollection<Notification>>("api/notifications/equipment", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Get all equipments. Non-admin users will only see equipment they are permitted to see. Equipment is permitted to see if a permission has been granted and the permission is enabled and between enabled start and end date (if specified)
        /// </summary>
        public async Task<ICollection<Equipment>> GetEquipmentsAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await Get<ICollection<Equipment>>("api/equipments", "", cancellationToken);
        }

        /// <summary>
        /// Get all appointment request statuses
        /// </summary>
        public async Task<ICollection<AppointmentRequestStatus>> GetAppointmentRequestStatusesAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await Get<ICollection<AppointmentRequestStatus>>("api/appointmentrequeststatuses", "", cancellationToken);
        }

        /// <summary>
        /// Get the current logged in user
        /// </summary>
        public async Task<User> GetUserAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await Get<User>("api/user", "", cancellationToken);
        }

        /// <summary>
        /// Get the the specific user - non admin users may only view their own details
        /// </summary>
        public async Task<User> GetUserAsync(int id, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            // Same path as GetUserAsync() and differs only by the id query parameter.
            return await Get<User>("api/user", parameters.ToQueryString(), cancellationToken);
        }

        /// <summary>
        /// Update the specified user - non admin users may only update their details
        /// </summary>
        public async Task UpdateUserAsync(int id, User user, CancellationToken cancellationToken = new CancellationToken())
        {
            var parameters = new Dictionary<string, string>();
            parameters.AddIfNotNull("id", id);
            await Put(user, "api/user", parameters.ToQueryString(), cancellationToken);
        }

        public async Task<ICollection<IdentityUser>> GetIdentityUsersAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            return await Get<ICollection<IdentityUser>>("api/identityusers", "", cancellationToken);
        }

        public async Task UpdateIdentityUserPasswordAsync(string id, string password, CancellationToken cancellationToken = new CancellationToken())
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException("password", "password cannot be null or empty");
            }

            var parameters = new Dictionary<string, string>();
            // Unlike the other id lookups, id here is a string.
            parameters.AddIfNotNull("id", id);
            var postData = new Dictionary<string, string>
            {
                {"password", password}
            };

            // The Dictionary binds to the form-encoded Put overload, so the password is sent as a
            // form field while id travels in the query string.
            await Put(postData, "api/identityuser/password", parameters.ToQueryString(), cancellationToken);
        }
        
        #endregion

        #region Internal Provider Specific Implementation

        /// <summary>
        /// Post requests to the API endpoints
        /// </summary>
        /// <typeparam name="TReturnType"></typeparam>
        /// <param name="postData">date to be posted</param>
        /// <param name="method">Service Url</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>Task<TReturnType> If T is a reference type and no data is found will return null otherwise returns the request data</TReturnType></returns>
        internal async Task<TReturnType> Post<TReturnType>(IEnumerable<KeyValuePair<string, string>> postData, string method, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = CreateUrl(method);

            // The response is not checked here. HandleResponse throws on any non-success status.
            var response = await _httpClient.PostAsync(url, new FormUrlEncodedContent(postData), cancellationToken);

            return await HandleResponse<TReturnType>(response);
        }

        /// <summary>
        /// Post requests To The API Endpoints
        /// </summary>
        /// <param name="cancellationToken">CancellationToken</param>
        internal async Task<TReturnType> Post<TReturnType>(Object postData, string method, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = CreateUrl(method);

            // A null postData serializes to the JSON literal null, which is sent as the request
            // body.
            var json = JsonConvert.SerializeObject(postData);

            var response = await _httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"), cancellationToken);

            return await HandleResponse<TReturnType>(response);
        }

        /// <summary>
        /// Put Requests Against The API End Points
        /// </summary>
        /// <param name="cancellationToken">CancellationToken</param>
        internal async Task<TReturnType> Put<TReturnType>(IEnumerable<KeyValuePair<string, string>> postData, string method, CancellationToken cancellationToken = new CancellationToken())
        {
            // These overloads take no options, so their URL always ends with a bare "?".
            var url = CreateUrl(method);

            var response = await _httpClient.PutAsync(url, new FormUrlEncodedContent(postData), cancellationToken);

            return await HandleResponse<TReturnType>(response);
        }

        /// <summary>
        ///  Put Requets Against API End Points
        /// </summary>
        /// <param name="cancellationToken">CancellationToken</param>
        internal async Task<TReturnType> Put<TReturnType>(Object postData, string method, CancellationToken cancellationToken = new CancellationToken())
        {
            // Like the form-encoded overload above, this one has no options, so the URL ends with
            // a bare "?".
            var url = CreateUrl(method);

            var json = JsonConvert.SerializeObject(postData);

            var response = await _httpClient.PutAsync(url, new StringContent(json, Encoding.UTF8, "application/json"), cancellationToken);

            return await HandleResponse<TReturnType>(response);
        }

        /// <summary>
        /// Put Requests Against API End Points
        /// </summary>
        /// <param name="cancellationToken">CancellationToken</param>
        internal async Task Put(IEnumerable<KeyValuePair<string, string>> postData, string method, string options = "", CancellationToken cancellationToken = new CancellationToken())
        {
            var url = CreateUrl(method, options);

            var response = await _httpClient.PutAsync(url, new FormUrlEncodedContent(postData), cancellationToken);

            // The deserialized value is discarded. The call is made only so that a failure status
            // throws.
            await HandleResponse<object>(response);
        }

        /// <summary>
        /// Put Requests Against API End Points
        /// </summary>
        /// <param name="cancellationToken">CancellationToken</param>
        internal async Task Put(Object postData, string method, string options = "", CancellationToken cancellationToken = new CancellationToken())
        {
            var url = CreateUrl(method, options);

            // The body is sent as UTF-8 JSON, built from postData's public members by Newtonsoft's
            // default settings.
            var json = JsonConvert.SerializeObject(postData);

            var response = await _httpClient.PutAsync(url, new StringContent(json, Encoding.UTF8, "application/json"), cancellationToken);

            // The result is discarded here too, and only the exception on a failure status
            // matters.
            await HandleResponse<object>(response);
        }

        
        /// <summary>
        /// Get requests to the API endpoints with Query parameters
        /// </summary>
        /// <param name="method">Service method</param>
        /// <param name="options">Query parameter string</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <typeparam name="TReturnType">Type to return</typeparam>
        internal async Task<TReturnType> Get<TReturnType>(string method, string options = "", CancellationToken cancellationToken = new CancellationToken())
        {
            var url = CreateUrl(method, options);

            // Cancellation covers only sending the request and receiving the response. Reading the
            // body in HandleResponse takes no token.
            var response = await _httpClient.GetAsync(url, cancellationToken);

            return await HandleResponse<TReturnType>(response);
        }

        internal async Task<TReturnType> Delete<TReturnType>(string method, string options = "", CancellationToken cancellationToken = new CancellationToken())
        {
            var url = CreateUrl(method, options);

            // The DELETE is sent without a body, so the id in options is its only argument.
            var response = await _httpClient.DeleteAsync(url, cancellationToken);

            return await HandleResponse<TReturnType>(response);
        }
        #endregion        

        #region Static Private Methods

        /// <summary>
        /// Handles the response to check for errors.
        /// </summary>
        /// <returns>If the request was successfull will return the result otherwise will return throw an exception of type MobileException</returns>
        internal static async Task<TReturnType> HandleResponse<TReturnType>(HttpResponseMessage response)
        {
            // The body is read before the status check so that a failed response can still supply
            // its text to the MobileException.
            var responseString = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                // On success the body must deserialize to TReturnType. For Delete<bool> that means
                // a JSON true or false.
                return JsonConvert.DeserializeObject<TReturnType>(responseString);
            }

            ErrorResponse err = null;
            try
            {
                err = JsonConvert.DeserializeObject<ErrorResponse>(responseString);
            }
            catch (JsonException)
            {
                // Not JSON, such as an HTML error page: the body itself is the message
            }
            // Every non-success status ends here, so callers get either a deserialized result or
            // this exception. When the body parses to no ErrorResponse, the raw body text becomes
            // the message.
            throw new MobileException(response.StatusCode, err != null ? err.Message : responseString);
        }

        internal static string CreateUrl(string method, string options = "")
        {
            return string.Format("{0}{1}?{2}", BaseUrl, method, options);
        }
        #endregion

        #region Internal
        internal void SetToken(Token token)
        {
            //check to see auth header exists already
            if (_httpClient.DefaultRequestHeaders.Contains("Authorization"))
            {
                // DefaultRequestHeaders.Add does not replace an existing header, so the old value
                // is removed first to send only the latest token.
                _httpClient.DefaultRequestHeaders.Remove("Authorization");
            }
            // DefaultRequestHeaders applies to every later request made through this HttpClient,
            // so this token is sent on every call until SetToken runs again.
            _httpClient.DefaultRequestHeaders.Add("Authorization", string.Format("Bearer {0}", token.AccessToken));
        }
        #endregion

    }
}
