namespace FenleVik.Client.Core.ViewModels.Base
{
    /// <summary>
    /// A view model initialized from a <typeparamref name="TParam"/> sent as JSON under the "param" key.
    /// </summary>
    public interface IInitViewModel<TParam>
    {
    }
}
