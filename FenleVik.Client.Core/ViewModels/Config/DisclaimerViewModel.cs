/*
 * Exposes the disclaimer URL from AppSettings for the view to load.
 */
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;

namespace FenleVik.Client.Core.ViewModels 
{
    public class DisclaimerViewModel : ViewModelBase
    {
        public string Url => AppSettings.DisclaimerUrl;

    }
}
