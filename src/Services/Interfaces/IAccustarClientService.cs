/*
 * Contract of the client for the delivery web service, covering sign-in and tokens, accounts,
 * linked customers, orders, locations and documents; every member but GetUserDocumentURL returns a
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Accustar.Response;
using com.draravo.mobile.gastracker.Enums;

namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface IAccustarClientService
    {
        Task<AccustarUserCustomers> AddUserCustomer(string userId, string orderNumber, string customerNumber);

        Task EmailUserDocumentURL(int printId);

        Task ForgotPassword(string email);

        Task<Token_Response> GetAccessToken(string email, string password);

        Task<List<AccustarUserCustomers>> GetUserCustomers(string userId);

        /// <summary>
        /// The only member that returns its result directly instead of as a task.
        /// </summary>
        string GetUserDocumentURL(int printId);

        Task<UserLocation> GetUserLocation(int depotId, string routeNumber, DateTime routeDate, string customerNumber);

        Task<List<UserOrderDetail>> GetUserOrderDetails(long orderId);

        /// <summary>
        /// With none of the optional arguments, this asks for page 1 with 25 orders per page and an
        /// empty filter string.
        /// </summary>
        Task<List<UserOrderHistory>> GetUserOrderHistory(UserOrderHistoryTypes historyType, int page = 1, int itemsPerPage = 25, string queryParams = "");

        Task<Token_Response> RegisterAccount(string email, string password, string firstName, string lastName, string company);

        Task RemoveUserCustomer(string userId, string customerNumber);

        Task<Token_Response> VerifyAccessToken();
    }
}
