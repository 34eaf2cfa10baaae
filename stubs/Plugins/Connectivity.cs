// Stand-in for the Xam.Plugin.Connectivity package, which is not served here. It holds the
// device's network state: connected by default; setting IsConnected plays the device going offline
// or coming back, and raises ConnectivityChanged as the plugin does.
using System;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        private bool _isConnected = true;

        public event EventHandler ConnectivityChanged;

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;
                ConnectivityChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
