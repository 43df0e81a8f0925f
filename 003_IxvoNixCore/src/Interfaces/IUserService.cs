/*
 * Extends IService with asynchronous user lookup by email, password change, and an access check by
 * id.
 */
using IxvoNix.Core.Models;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IUserService : IService
    {
        Task<User> GetCurrentUserAsync(string email);

        Task<bool> ChangePasswordAsync(ChangePassword passowrd);

        Task<bool> CheckForAccessAsync(string id);
    }
}
