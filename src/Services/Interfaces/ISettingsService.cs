/*
 * Holds the session state: tokens, user name, linked customers, and a separate user name and
 * password for fingerprint sign-in. Only the two remove methods are synchronous; every getter and
 * setter returns a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Accustar.Response;

namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface ISettingsService
    {
        Task<Token_Response> GetAccessToken();

        bool RemoveAccessToken();

        void RemoveAll();

        Task SetAccessToken(Token_Response token);

        Task SetFingerprintUserName(string userName);

        Task SetFingerprintUserPassword(string userPassword);

        Task SetUserCustomers(List<AccustarUserCustomers> userCustomers);

        Task SetUserName(string userName);

        Task<string> GetFingerprintUserName();

        Task<string> GetFingerprintUserPassword();

        Task<List<AccustarUserCustomers>> GetUserCustomers();

        Task<string> GetUserName();
    }
}
