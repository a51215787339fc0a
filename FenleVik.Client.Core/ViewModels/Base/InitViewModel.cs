/*
 * Synchronous variant: Init deserializes the JSON string parameter into TParam and hands it to
 * Initialize.
 */
using Newtonsoft.Json;

namespace FenleVik.Client.Core.ViewModels.Base
{
    public abstract class InitViewModel<TParam> : ViewModelBase, IInitViewModel<TParam>
    {
        protected abstract void Initialize(TParam param);

        public void Init(string param)
        {
            Initialize(JsonConvert.DeserializeObject<TParam>(param));
        }
    }
}
