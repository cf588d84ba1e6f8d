/*
 * Wraps the remote web service calls in async methods. Each one builds a request object from
 * BaseUrl, sends it through one of the protected verb helpers, and parses the JSON reply with
 * Newtonsoft.Json. Each helper creates its own HttpClient with the given timeout. When asked to
 * authorize, a helper first runs VerifyAccessToken, which reads the stored token from the settings
 * service, refreshes it if only the access token has expired, and then saves or removes the
 * result. Sign-in, refresh, registration and forgot-password calls skip that step. Exceptions from
 * sending or parsing are rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Accustar.Request;
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Core;
using com.draravo.mobile.gastracker.Enums;
using com.draravo.mobile.gastracker.Exceptions;
using com.draravo.mobile.gastracker.Extensions;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using Newtonsoft.Json;

namespace com.draravo.mobile.gastracker.Services
{
    /// <summary>
    /// To avoid dependency injection complications we are architecturally forced to make all of the accustar
    /// calls from within this one client.  We are able to make all of the authenticated including the login/logout
    /// calls because the APIs are different and it's transparent to the caller.
    /// </summary>
    public class AccustarClientService : IAccustarClientService
    {
        /// <summary>
        /// Settings store holding the persisted token; VerifyAccessToken is the only member here
        /// that reads, replaces or removes it.
        /// </summary>
        private readonly ISettingsService mSettings;

        /// <summary>
        /// Root address handed to every request object's constructor; because it is settable, a
        /// change affects only requests built afterwards.
        /// </summary>
        public string BaseUrl { get; set; }

        public AccustarClientService(ISettingsService settings)
        {
            mSettings = settings;
            // The base address is read once, at construction, from GasTrackerSettings rather than
            // on each call.
            BaseUrl = GasTrackerSettings.AccustarWebserviceURL();
        }

        #region "IAccustarClientService"

        /// <summary>
        /// AddUserCustomer
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="orderNumber"></param>
        /// <param name="customerNumber"></param>
        /// <returns>AccustarUserCustomers</returns>
        public async Task<AccustarUserCustomers> AddUserCustomer(string userId, string orderNumber, string customerNumber)
        {
            // Stays null only if the reply body is the JSON literal null, since any failure leaves
            // through the catch instead of reaching the return.
            AccustarUserCustomers customer = null;
            try
            {
                POST_AddUserCustomer_Request request = new POST_AddUserCustomer_Request(BaseUrl, userId, orderNumber, customerNumber);
                // Passing true makes the helper verify, and possibly refresh, the stored token
                // before the POST is sent.
                string responseString = await PostRequestAsync(request, GasTrackerSettings.ClientTimeout, true);
                customer = JsonConvert.DeserializeObject<AccustarUserCustomers>(responseString);
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return customer;
        }

        /// <summary>
        /// EmailUserDocumentURL
        /// </summary>
        /// <param name="printId"></param>
        /// <returns></returns>
        public async Task EmailUserDocumentURL(int printId)
        {
            try
            {
                POST_EmailDocument_Request request = new POST_EmailDocument_Request(BaseUrl, printId);
                // The helper reads the reply body but it is discarded here; the caller only learns
                // success or an exception.
                await PostRequestAsync(request, GasTrackerSettings.ClientTimeout, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ForgotPassword
        /// </summary>
        public async Task ForgotPassword(string email)
        {
            try
            {
                POST_ForgotPassword_Request request = new POST_ForgotPassword_Request(BaseUrl, email);
                // Sent without a Bearer header because the user has no valid token when asking for
                // a password reset, so no token check or refresh happens.
                await PostRequestAsync(request, GasTrackerSettings.ClientTimeout, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// GetAccessToken
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <returns>Token_Response</returns>
        public async Task<Token_Response> GetAccessToken(string email, string password)
        {
            // Returned as parsed; this method does not store the token, so a caller that wants
            // later authenticated calls to work must save it through the settings service.
            Token_Response token = null;
            try
            {
                POST_Token_Request request = new POST_Token_Request(BaseUrl, email, password);
                // False is required: there is no token yet to verify, and VerifyAccessToken would
                // find none and remove the stored entry.
                string responseString = await PostRequestAsync(request, GasTrackerSettings.ClientTimeout, false);
                token = JsonConvert.DeserializeObject<Token_Response>(responseString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return token;
        }

        /// <summary>
        /// GetRefreshToken
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="refreshToken"></param>
        /// <returns>Token_Response</returns>
        public async Task<Token_Response> GetRefreshToken(string accessToken, string refreshToken)
        {
            Token_Response token = null;
            try
            {
                // Must go without the authorization flag: VerifyAccessToken calls this method, and
                // an authorized POST would call VerifyAccessToken again, see the same expired
                // token and try to refresh again without end.
                POST_RefreshToken_Request request = new POST_RefreshToken_Request(BaseUrl, accessToken, refreshToken);
                string responseString = await PostRequestAsync(request, GasTrackerSettings.ClientTimeout, false);
                token = JsonConvert.DeserializeObject<Token_Response>(responseString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return token;
        }

        /// <summary>
        /// GetUserCustomers
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>List of AccustarUserCustomers</returns>
        public async Task<List<AccustarUserCustomers>> GetUserCustomers(string userId)
        {
            // The empty list is replaced by the deserializer's result, so a JSON null reply
            // returns null to the caller rather than an empty list.
            List<AccustarUserCustomers> customers = new List<AccustarUserCustomers>();
            try
            {
                GET_UserCustomers_Request request = new GET_UserCustomers_Request(BaseUrl, userId);
                string responseString = await GetRequestAsync(request, GasTrackerSettings.ClientTimeout, true);
                customers = JsonConvert.DeserializeObject<List<AccustarUserCustomers>>(responseString);

            } catch (Exception ex)
            {
                throw ex;
            }

            return customers;
        }

        /// <summary>
        /// GetUserDocumentURL
        /// </summary>
        /// <param name="printId"></param>
        /// <returns></returns>
        public string GetUserDocumentURL(int printId)
        {
            // Makes no network call; it only builds the request to expose its URL, so whoever
            // loads that URL does so without the Bearer header the other calls add.
            GET_UserDocument_Request request = new GET_UserDocument_Request(BaseUrl, printId);
            return request.URL;
        }

        /// <summary>
        /// GetUserLocation
        /// </summary>
        /// <param name="depotId"></param>
        /// <param name="routeNumber"></param>
        /// <param name="routeDate"></param>
        /// <param name="customerNumber"></param>
        /// <returns>UserLocation</returns>
        public async Task<UserLocation> GetUserLocation(int depotId, string routeNumber, DateTime routeDate, string customerNumber)
        {
            // As with the list methods, this default object is overwritten by deserialization, so
            // a JSON null reply yields null.
            UserLocation location = new UserLocation();
            try
            {
                GET_UserLocation_Request request = new GET_UserLocation_Request(BaseUrl, depotId, routeNumber, routeDate, customerNumber);
                string responseString = await GetRequestAsync(request, GasTrackerSettings.ClientTimeout, true);
                location = JsonConvert.DeserializeObject<UserLocation>(responseString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return location;
        }

        /// <summary>
        /// GetUserOrderDetails
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns>List of UserOrderDetail</returns>
        public async Task<List<UserOrderDetail>> GetUserOrderDetails(long orderId)
        {
            List<UserOrderDetail> details = new List<UserOrderDetail>();
            try
            {
                GET_UserOrderDetail_Request request = new GET_UserOrderDetail_Request(BaseUrl, orderId);
                string responseString = await GetRequestAsync(request, GasTrackerSettings.ClientTimeout, true);
                details = JsonConvert.DeserializeObject<List<UserOrderDetail>>(responseString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return details;
        }

        /// <summary>
        /// GetUserOrderHistory
        /// </summary>
        /// <param name="historyType"></param>
        /// <param name="page"></param>
        /// <param name="itemsPerPage"></param>
        /// <param name="queryParams"></param>
        /// <returns>List of UserOrderHistory</returns>
        public async Task<List<UserOrderHistory>> GetUserOrderHistory(UserOrderHistoryTypes historyType, int page = 1, int itemsPerPage = 25, string queryParams = "")
        {
            List<UserOrderHistory> orders = new List<UserOrderHistory>();
            try
            {
                // Page defaults to 1 with 25 items per page; all paging values and queryParams are
                // passed through unchanged for the request object to place in the URL.
                GET_UserOrderHistory_Request request = new GET_UserOrderHistory_Request(BaseUrl, historyType, page, itemsPerPage, queryParams);
                // No flag is given, so the helper's default of true applies and the token is
                // verified like the other user queries.
                string responseString = await GetRequestAsync(request, GasTrackerSettings.ClientTimeout);
                orders = JsonConvert.DeserializeObject<List<UserOrderHistory>>(responseString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return orders;
        }

        /// <summary>
        /// RegisterAccount
        /// </summary>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="company"></param>
        /// <returns>Token_Response</returns>
        public async Task<Token_Response> RegisterAccount(string email, string password, string firstName, string lastName, string company)
        {
            Token_Response token = null;
            try
            {
                // Registration happens before any token exists, so it is sent unauthenticated; as
                // with sign-in, the returned token is not persisted here.
                POST_RegisterAccount_Request request = new POST_RegisterAccount_Request(BaseUrl, email, password, firstName, lastName, company);
                string responseString = await PostRequestAsync(request, GasTrackerSettings.ClientTimeout, false);
                token = JsonConvert.DeserializeObject<Token_Response>(responseString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return token;
        }

        /// <summary>
        /// RemoveUserCustomer
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="customerNumber"></param>
        /// <returns></returns>
        public async Task RemoveUserCustomer(string userId, string customerNumber)
        {
            try
            {
                DELETE_UserCustomer_Request request = new DELETE_UserCustomer_Request(BaseUrl, userId, customerNumber);
                // The reply body of the DELETE is ignored; only completion or an exception
                // matters.
                await DeleteRequestAsync(request, GasTrackerSettings.ClientTimeout, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// VerifyAccessToken
        /// Checks the current TokenModel to ensure that it's (a) not null (b) not expired
        /// If it has expired it will attempt a refresh and update the TokenModel
        /// </summary>
        public async Task<Token_Response> VerifyAccessToken()
        {
            // Check the access token
            Token_Response accessToken = await mSettings.GetAccessToken();

            // Refresh logic runs only when a token exists and its access part has expired; a
            // still-valid token skips this block and is saved back unchanged, and a null token
            // stays null. Example: access expiry 10:00, refresh expiry 11:00; at 10:30 a refresh
            // is attempted, at 11:30 the token is cleared.
            if (accessToken != null && accessToken.AccessTokenExpiration <= DateTime.UtcNow)
            {
                // if the refresh token is still valid then attempt a refresh
                if (accessToken.RefreshTokenExpiration > DateTime.UtcNow)
                {
                    try
                    {
                        // The fresh response from the server replaces the old token and is what
                        // gets stored further down.
                        accessToken = await GetRefreshToken(accessToken.AccessToken, accessToken.RefreshToken);
                    }
                    catch (SimpleHttpResponseException respEx)
                    {
                        // Only this exception type is handled; an Unauthorized status is logged as
                        // a revoked refresh token, but any status reaching here clears the token.
                        // Other exceptions leave VerifyAccessToken with the stored token
                        // untouched.
                        if (respEx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        {
                            DraravoLogger.Error("Refresh Token was revoked");
                        }
                        // Clearing here sends control to the removal branch, so the user is
                        // treated as signed out from then on.
                        accessToken = null;
                    }
                }
                else
                {
                    // Both tokens have expired, so no refresh is possible and the stored entry
                    // will be removed.
                    accessToken = null;
                }
            }

            // If the accessToken is still null then we should remove the TokenModel because it's no longer valid.
            // Otherwise we will simply update the TokenModel with any new values that have changed.
            if (accessToken == null)
            {
                // A null token at this point means no usable credentials remain, so the stored
                // copy is deleted and later calls will also see null.
                mSettings.RemoveAccessToken();
            }
            else
            {
                // Saved even when unchanged, so after a refresh the new expiry times are what the
                // next check compares against.
                await mSettings.SetAccessToken(accessToken);
            }

            // Callers such as the navigation service treat a null result as signed out.
            return accessToken;
        }
        #endregion

        #region "private methods"
        /// <summary>
        /// DeleteRequestAsync
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="includeAuthorizationHeader"></param>
        /// <returns></returns>
        protected async Task<string> DeleteRequestAsync(BaseRequest request, TimeSpan timeout, bool includeAuthorizationHeader = true)
        {
            string returnResponse = string.Empty;
            // A fresh client per call keeps the timeout and Authorization header local to this
            // single request.
            using (var client = new HttpClient())
            {
                client.Timeout = timeout;
                if (includeAuthorizationHeader)
                {
                    Token_Response accessToken = await VerifyAccessToken();
                    // When verification yields null, the header is still set with the Bearer
                    // scheme and a null parameter, and the request is sent anyway.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken?.AccessToken);
                }

                using (var httpDeleteResponse = await client.DeleteAsync(request.URL))
                {
                    // The status is logged before it is checked, so failed calls still leave a log
                    // line.
                    DraravoLogger.Info($"DELETE Response: {httpDeleteResponse.StatusCode}");
                    await httpDeleteResponse.EnsureSuccessStatusCodeAsync();
                    returnResponse = await httpDeleteResponse.Content.ReadAsStringAsync();
                }
            }

            return returnResponse;
        }
        /// <summary>
        /// GetRequestAsync
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="includeAuthorizationHeader"></param>
        /// <returns>string</returns>
        protected async Task<string> GetRequestAsync(BaseRequest request, TimeSpan timeout, bool includeAuthorizationHeader = true)
        {
            // Delegates to the URL overload so the header and timeout handling live in one place.
            return await GetRequestAsync(request.URL, timeout, includeAuthorizationHeader);
        }

        /// <summary>
        /// GetRequestAsync
        /// </summary>
        /// <param name="url"></param>
        /// <param name="timeout"></param>
        /// <param name="includeAuthorizationHeader"></param>
        /// <returns>string</returns>
        protected async Task<string> GetRequestAsync(string url, TimeSpan timeout, bool includeAuthorizationHeader = true)
        {
            string returnResponse = string.Empty;
            using (var client = new HttpClient())
            {
                client.Timeout = timeout;
                if (includeAuthorizationHeader)
                {
                    Token_Response accessToken = await VerifyAccessToken();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken?.AccessToken);
                }

                using (var httpGetResponse = await client.GetAsync(url))
                {
                    // Also logs the Location header, which is empty for responses that do not set
                    // one.
                    DraravoLogger.Info($"GET Response: {httpGetResponse.StatusCode} {httpGetResponse.Headers.Location}");
                    await httpGetResponse.EnsureSuccessStatusCodeAsync();
                    returnResponse = await httpGetResponse.Content.ReadAsStringAsync();
                }
            }

            return returnResponse;
        }

        /// <summary>
        /// PostRequestAsync
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="includeAuthorizationHeader"></param>
        /// <returns>string</returns>
        protected async Task<string> PostRequestAsync(BaseRequest request, TimeSpan timeout, bool includeAuthorizationHeader = true)
        {
            string returnResponse = string.Empty;
            using (var client = new HttpClient())
            {
                client.Timeout = timeout;
                if (includeAuthorizationHeader)
                {
                    Token_Response accessToken = await VerifyAccessToken();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken?.AccessToken);
                }

                // The request object supplies both the target URL and the body content, so each
                // POST request type decides its own payload format.
                using (var httpPostResponse = await client.PostAsync(request.URL, request.Content))
                {
                    DraravoLogger.Info($"POST Response: {httpPostResponse.StatusCode}");
                    await httpPostResponse.EnsureSuccessStatusCodeAsync();
                    returnResponse = await httpPostResponse.Content.ReadAsStringAsync();
                }
            }

            return returnResponse;
        }

        /// <summary>
        /// PutRequestAsync
        /// </summary>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <param name="includeAuthorizationHeader"></param>
        /// <returns>string</returns>
        protected async Task<string> PutRequestAsync(BaseRequest request, TimeSpan timeout, bool includeAuthorizationHeader = true)
        {
            // Same sequence as the POST helper, using PUT: optional token check, send, log status,
            // check status, then read the body.
            string returnResponse = string.Empty;
            using (var client = new HttpClient())
            {
                client.Timeout = timeout;
                if (includeAuthorizationHeader)
                {
                    Token_Response accessToken = await VerifyAccessToken();
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken?.AccessToken);
                }

                using (var httpPutResponse = await client.PutAsync(request.URL, request.Content))
                {
                    DraravoLogger.Info($"PUT Response: {httpPutResponse.StatusCode}");
                    await httpPutResponse.EnsureSuccessStatusCodeAsync();
                    returnResponse = await httpPutResponse.Content.ReadAsStringAsync();
                }
            }

            return returnResponse;
        }

        /// <summary>
        /// GetHttpClientHandler
        /// </summary>
        /// <returns>HttpClientHandler</returns>
        HttpClientHandler GetHttpClientHandler()
        {
            return new HttpClientHandler();
        }

        #endregion
    }
}
