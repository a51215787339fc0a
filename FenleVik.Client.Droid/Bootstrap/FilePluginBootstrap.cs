/*
 * Hooks the MvvmCross File plugin's loader into the app's setup bootstrap.
 */
using MvvmCross.Plugins.File;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid.Bootstrap
{
    public class FilePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
