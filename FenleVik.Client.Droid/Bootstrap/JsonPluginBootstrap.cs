/*
 * Hooks the MvvmCross Json plugin's loader into the app's setup bootstrap.
 */
using MvvmCross.Plugins.Json;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid.Bootstrap
{
    public class JsonPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
