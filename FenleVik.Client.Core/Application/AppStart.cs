/*
 * Chooses the first screen from stored settings. An unchecked phone goes to phone activation. A
 * checked phone goes to sign-up if sign-up is required, to login when the auth token is null or
 * empty, and otherwise to app initialization.
 */
using FenleVik.Client.Core.ViewModels;
using FenleVik.Client.Core.ViewModels.User;
using FenleVik.Core.Helpers;
using FenleVik.Core.Loggers;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core
{
    public class AppStart : MvxNavigatingObject,IMvxAppStart
    {
        private static readonly Logger Log = LogManager.DefaultConfiguration.AddDebugLogger().GetFor<AppStart>();

        public void Start(object hint = null)
        {
            // Sign-up is tested before the token, so a stored token does not skip a pending
            // sign-up.
            if (AppSettings.IsPhoneChecked)
            {
                if (AppSettings.IsSignUpRequired)
                {
                    ShowViewModel<SignUpAskViewModel>();
                }
                else if (AppSettings.AuthToken == null || AppSettings.AuthToken.Equals(""))
                {
                    ShowViewModel<LogInViewModel>();
                }
                else
                {
                    ShowViewModel<AppInitializationViewModel>();
                }
            }
            else
            {
                ShowViewModel<PhoneActivationViewModel>();
            }
        }
    }
}
