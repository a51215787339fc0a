/*
 * Exposes the terms-of-sale URL from AppSettings so the view can display it.
 */
using FenleVik.Client.Core.ViewModels.Base;
using FenleVik.Core.Helpers;
using MvvmCross.Core.ViewModels;

namespace FenleVik.Client.Core.ViewModels
{
    public class TermsOfSaleViewModel : ViewModelBase
    {
        public string Url => AppSettings.TermsOfSaleUrl;
    }
}
