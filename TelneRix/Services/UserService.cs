using System;
using System.Threading.Tasks;
using mivara.net.Models;
using Plugin.Connectivity;
using TelneRix.Models;

namespace TelneRix.Services
{
    public class UserService : ServiceBase<UserModel>, IUserService
    {
        /// <summary>
        /// Signs in through the client and reads the signed-in user; offline it fails with the
        /// text the login page matches.
        /// </summary>
        public async Task<UserModel> AuthenticateUserAsync(string username, string password)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                throw new Exception("No network available");
            }

            await MobileClient.AuthenticateUserAsync(username, password);
            var user = await MobileClient.GetUserAsync();

            return new UserModel()
            {
                Id = user.Id,
                UserId = user.UserId,
                ExternalReference = user.ExternalReference,
                ExternalReferenceName = user.ExternalReferenceName,
                IosNotificationId = user.IosNotificationId,
                AndroidNotificationId = user.AndroidNotificationId
            };
        }

        /// <summary>
        /// The stored user, or null when nobody is signed in.
        /// </summary>
        public async Task<UserModel> GetCurrentUserAsync()
        {
            return await GetAsync();
        }

        public async Task CreateUserAsync(UserModel userModel)
        {
            var existingUserModel = await GetAsync(x => x.Id == userModel.Id);
            if (existingUserModel == null)
            {
                await CreateAsync(userModel);
            }
            else
            {
                await UpdateAsync(userModel);
            }
        }

        public async Task LogoutCurrentUserAsync(UserModel userModel)
        {
            await DeleteAsync(userModel);
        }

        public async Task UpdateUserPushIds(UserModel userModel)
        {
            var user = new User()
            {
                Id = userModel.Id,
                UserId = userModel.UserId,
                ExternalReference = userModel.ExternalReference,
                ExternalReferenceName = userModel.ExternalReferenceName,
                IosNotificationId = userModel.IosNotificationId,
                AndroidNotificationId = userModel.AndroidNotificationId
            };

            await MobileClient.UpdateUserAsync(userModel.Id, user);
        }
    }
}
