/*
 * Shows an alert, or a question whose task gives a bool for the chosen button.
 */
using System.Threading.Tasks;

namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface IDialogService
    {
        Task ShowAlertAsync(string title, string message, string buttonLabel);

        Task<bool> ShowQuestionAsync(string title, string message, string buttonAccept, string buttonCancel);
    }
}
