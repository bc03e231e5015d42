// Stand-in for the Xam.Plugin.Connectivity package (not served by any registry): only the members the app calls.
// The device is connected unless it is in airplane mode, which the device (stubs/Device) switches.
using System;

namespace Plugin.Connectivity.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    using Plugin.Connectivity.Abstractions;

    public static class CrossConnectivity
    {
        public static IConnectivity Current => Device;

        /// <summary>The device's own radio switch.</summary>
        public static readonly DeviceConnectivity Device = new DeviceConnectivity();
    }

    public class DeviceConnectivity : IConnectivity
    {
        bool airplaneMode;

        public bool IsConnected => !airplaneMode;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>Switching airplane mode raises ConnectivityChanged, as the radio does.</summary>
        public bool AirplaneMode
        {
            get => airplaneMode;
            set
            {
                if (airplaneMode == value)
                    return;
                airplaneMode = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
            }
        }
    }
}
