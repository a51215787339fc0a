/*
 * Hooks the MvvmCross DownloadCache plugin's loader into the app's setup bootstrap.
 */
using MvvmCross.Plugins.DownloadCache;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid.Bootstrap
{
    public class DownloadCachePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
