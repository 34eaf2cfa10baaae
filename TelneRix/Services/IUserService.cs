/*
 * An asynchronous user contract: authenticate by username and password, read the current user,
 * create a user, log out, and update push ids.
 */
using System.Threading.Tasks;
using TelneRix.Models;

namespace TelneRix.Services
{
    public interface IUserService
    {
        Task<UserModel> AuthenticateUserAsync(string username, string password);

        Task<UserModel> GetCurrentUserAsync();

        Task CreateUserAsync(UserModel userModel);

        Task LogoutCurrentUserAsync(UserModel userModel);

        Task UpdateUserPushIds(UserModel userModel);
    }
}
