/*
 * Async login with username and password, and logout, each returning a bool.
 */
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IAuthenticationService
    {
        Task<bool>  AuthenticateAsync(string username, string password);
        Task<bool> LogoutAsync();
    }
}
