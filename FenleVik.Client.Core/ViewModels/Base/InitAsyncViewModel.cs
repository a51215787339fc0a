/*
 * Base for view models receiving a JSON navigation parameter: Init deserializes it to TParam, then
 * awaits the subclass's Initialize.
 */
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace FenleVik.Client.Core.ViewModels.Base
{
    public abstract class InitAsyncViewModel<TParam> : ViewModelBase, IInitViewModel<TParam>
    {
        protected abstract Task Initialize(TParam param);

        public async Task Init(string param)
        {
            await Initialize(JsonConvert.DeserializeObject<TParam>(param)).ConfigureAwait(false);
        }
    }
}
