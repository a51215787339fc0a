// Stands in for the Plugin.Connectivity package (Xam.Plugin.Connectivity): this machine stays connected, so the change event never fires.
using System;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
