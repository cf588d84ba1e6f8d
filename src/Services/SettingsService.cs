using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Services.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace com.draravo.mobile.gastracker.Services
{
    /// <summary>
    /// Provides functions to interact with settings stored on the user's device.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        #region Fields

        private const string AccessTokenKey = "AccessToken";
        private const string FingerprintUserNameKey = "FingerprintUserName";
        private const string FingerprintUserPasswordKey = "FingerprintUserPassword";
        private const string UserCustomersKey = "UserCustomers";
        private const string UserNameKey = "UserName";

        #endregion Fields

        #region Methods

        /// <summary>
        /// Gets the access token from the user's device.
        /// </summary>
        public async Task<Token_Response> GetAccessToken()
        {
            // Stays null when nothing is stored, so callers must handle a null token as "not
            // signed in".
            Token_Response token = null;

            var tokenJson = await SecureStorage.GetAsync(AccessTokenKey);
            // GetAsync yields null for a missing key, and an empty string would not deserialize to
            // a token. Both cases skip deserialization.
            if(!string.IsNullOrEmpty(tokenJson))
            {
                token = JsonConvert.DeserializeObject<Token_Response>(tokenJson);
            }
            
            return token;
        }

        /// <summary>
        /// Removes the access token from the user's device.
        /// </summary>
        public bool RemoveAccessToken()
        {
            // Returns false when no token was stored, so a false result is not an error.
            return SecureStorage.Remove(AccessTokenKey);
        }

        /// <summary>
        /// Removes all the device settings for the user.
        /// </summary>
        public void RemoveAll()
        {
            // Fingerprint user name and password are not cleared here, so biometric login
            // credentials outlive this call. Only the token, customer list and user name are
            // removed.
            RemoveAccessToken();
            RemoveUserCustomers();
            RemoveUserName();
        }

        /// <summary>
        /// Removes the fingerprint user's name from the user's device.
        /// </summary>
        public bool RemoveFingerprintUserName()
        {
            return SecureStorage.Remove(FingerprintUserNameKey);
        }

        /// <summary>
        /// Removes the fingerprint user's password from the user's device.
        /// </summary>
        public bool RemoveFingerprintUserPassword()
        {
            return SecureStorage.Remove(FingerprintUserPasswordKey);
        }

        /// <summary>
        /// Removes the user name from the user's device.
        /// </summary>
        public bool RemoveUserName()
        {
            return SecureStorage.Remove(UserNameKey);
        }

        /// <summary>
        /// Removes the user customers from the user's device.
        /// </summary>
        public bool RemoveUserCustomers()
        {
            return SecureStorage.Remove(UserCustomersKey);
        }

        /// <summary>
        /// Sets the access token on the user's device.
        /// </summary>
        public async Task SetAccessToken(Token_Response token)
        {
            // A null token is ignored rather than stored, so any previously saved token stays in
            // place. Clearing goes through RemoveAccessToken instead.
            if(token != null)
            {
                // The token is stored as JSON text because secure storage holds only strings.
                // GetAccessToken must deserialize to the same Token_Response shape.
                var tokenJson = JsonConvert.SerializeObject(token);
                await SecureStorage.SetAsync(AccessTokenKey, tokenJson);
            }
        }

        /// <summary>
        /// Sets the fingerprint user name on the user's device.
        /// </summary>
        public async Task SetFingerprintUserName(string userName)
        {
            // Secure storage rejects a null value, so userName must not be null. Use
            // RemoveFingerprintUserName to clear it.
            await SecureStorage.SetAsync(FingerprintUserNameKey, userName);
        }

        /// <summary>
        /// Sets the fingerprint user password on the user's device.
        /// </summary>
        public async Task SetFingerprintUserPassword(string userPassword)
        {
            // A null password is rejected by secure storage. Use RemoveFingerprintUserPassword to
            // clear it.
            await SecureStorage.SetAsync(FingerprintUserPasswordKey, userPassword);
        }

        /// <summary>
        /// Sets the user customers on the user's device.
        /// </summary>
        public async Task SetUserCustomers(List<AccustarUserCustomers> userCustomers)
        {
            // A null list leaves the stored list unchanged. An empty list is saved as "[]" and
            // reads back as an empty list, not null.
            if (userCustomers != null)
            {
                var userCustomersJson = JsonConvert.SerializeObject(userCustomers);
                await SecureStorage.SetAsync(UserCustomersKey, userCustomersJson);
            }            
        }

        /// <summary>
        /// Sets the user name on the user's device.
        /// </summary>
        public async Task SetUserName(string userName)
        {
            // userName must not be null, as secure storage rejects null values.
            await SecureStorage.SetAsync(UserNameKey, userName);
        }

        /// <summary>
        /// Gets the fingerprint user name from the user's device.
        /// </summary>
        public async Task<string> GetFingerprintUserName()
        {
            // Null when no fingerprint user name has been saved.
            return await SecureStorage.GetAsync(FingerprintUserNameKey);
        }

        /// <summary>
        /// Gets the fingerprint user password from the user's device.
        /// </summary>
        public async Task<string> GetFingerprintUserPassword()
        {
            return await SecureStorage.GetAsync(FingerprintUserPasswordKey);
        }

        /// <summary>
        /// Gets the user customers from the user's device.
        /// </summary>
        public async Task<List<AccustarUserCustomers>> GetUserCustomers()
        {
            // Null means no list was stored, which callers can tell apart from an empty stored
            // list.
            List<AccustarUserCustomers> customers = null;
            var customersJson = await SecureStorage.GetAsync(UserCustomersKey);
            if (!string.IsNullOrEmpty(customersJson))
            {
                customers = JsonConvert.DeserializeObject<List<AccustarUserCustomers>>(customersJson);
            }

            return customers;
        }

        /// <summary>
        /// Gets the user name from the user's device.
        /// </summary>
        public async Task<string> GetUserName()
        {
            // Null when no user name has been saved or after RemoveAll.
            return await SecureStorage.GetAsync(UserNameKey);
        }

        #endregion Methods
    }
}
