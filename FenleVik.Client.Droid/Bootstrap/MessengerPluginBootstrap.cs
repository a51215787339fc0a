/*
 * Hooks the MvvmCross Messenger plugin's loader into the app's setup bootstrap.
 */
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid.Bootstrap
{
    public class MessengerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
