/*
 * Shows alerts and two-button questions as platform dialogs over Application.Current.MainPage, so
 * a main page must be set before either method is called.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Services
{
    public class DialogService : Interfaces.IDialogService
    {
        public DialogService() { }

        /// <summary>
        /// Alert
        /// </summary>
        /// <param name="title"></param>
        /// <param name="buttonLabel"></param>
        public async Task ShowAlertAsync(string title, string message, string buttonLabel)
        {
            // Completes when the user dismisses the single button.
            await Application.Current.MainPage.DisplayAlert(title, message, buttonLabel);
        }

        /// <summary>
        /// Question
        /// </summary>
        /// <param name="title"></param>
        /// <param name="buttonAccept"></param>
        /// <param name="buttonCancel"></param>
        /// <returns>accepted</returns>
        public async Task<bool> ShowQuestionAsync(string title, string message, string buttonAccept, string buttonCancel)
        {
            // DisplayAlert with two buttons yields true when the accept button is tapped and false
            // for the cancel button.
            return await Application.Current.MainPage.DisplayAlert(title, message, buttonAccept, buttonCancel);
        }
    }
}
