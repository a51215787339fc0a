/*
 * Hooks the MvvmCross Color plugin's loader into the app's setup bootstrap.
 */
using MvvmCross.Plugins.Color;
using MvvmCross.Platform.Plugins;

namespace FenleVik.Client.Droid.Bootstrap
{
    public class ColorPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
