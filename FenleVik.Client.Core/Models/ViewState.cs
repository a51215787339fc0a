/*
 * Display states a view can be in: content, empty, loading or error.
 */
namespace FenleVik.Client.Core.Models
{
    public enum ViewState
    {
        Visible,
        Empty,
        Loading,
        Error
    }
}
