/*
 * Navigates by view model type: the generic overloads demand a BaseViewModel subclass at compile
 * time, while the Type overload accepts any type unchecked.
 */
using System;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.ViewModels;

namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task GoBack();

        Task NavigateToAsync(Type viewModelType);

        Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : BaseViewModel;

        Task NavigateModalAsync<TViewModel>() where TViewModel : BaseViewModel;
    }
}
