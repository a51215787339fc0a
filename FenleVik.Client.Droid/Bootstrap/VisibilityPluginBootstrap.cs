/*
 * Hooks the MvvmCross Visibility plugin's loader into the app's setup bootstrap.
 */
using MvvmCross.Plugins.Visibility;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid.Bootstrap
{
    public class VisibilityPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
