/*
 * Logs the customer out and picks the next screen from the result.
 */
using FenleVik.Business.Services;
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Data;
using FenleVik.Data.Cart;
using FenleVik.Data.Tickets;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;

namespace FenleVik.Client.Core.ViewModels
{
    public class LogoutViewModel : ViewModelBase
    {

        private readonly ICustomerService customerService;

        public LogoutViewModel(ICustomerService customerService)
        {
            this.customerService = customerService;
        }

        
        /// <summary>
        /// A true result from LogOut leads to phone activation, and false leads to the login
        /// screen. Being async void, callers cannot await it or catch its exceptions.
        /// </summary>
        public async void LogOutImpl()
        {
            if (await customerService.LogOut().ConfigureAwait(false))
            {
                ShowViewModel<PhoneActivationViewModel>();
            }
            else
            {
                ShowViewModel<LogInViewModel>();
            }
        }
    }
}
