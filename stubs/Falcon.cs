// Stand-in for the Falcon bus-access driver (EIBA.Interop.Falcon) and the device behind it: only
// the members the plug-in calls. The connection comes from the FALCON_CONNECTION setting, and the
// device's memory is kept in DeviceMemory.
using System;
using System.Globalization;

namespace EIBA.Interop.Falcon
{
    public enum ConnectionMode
    {
        Closed,
        ProgrammingMode
    }

    public enum DeviceOpenError
    {
        DEVOPENERR_NONE,
        DEVOPENERR_FAILED
    }

    public class FalconConnection
    {
        public string Parameters { get; set; }
        public Guid guidEdi { get; set; }
    }

    public interface IConnectionManager
    {
        FalconConnection GetDefaultConnection();
        FalconConnection GetConnection(string name, int flags);
    }

    /// <summary>Hands out the connection named by the environment variable FALCON_CONNECTION.</summary>
    public class ConnectionManagerClass : IConnectionManager
    {
        private static readonly Guid StandInEdi = new Guid("5D3F0B6E-2C41-4A8E-9B7D-1E6C0A9F4B21");

        public FalconConnection GetDefaultConnection()
        {
            FalconConnection connection = GetConnection("", 0);
            return connection.Parameters == "" ? null : connection;
        }

        public FalconConnection GetConnection(string name, int flags)
        {
            return new FalconConnection
            {
                Parameters = Environment.GetEnvironmentVariable("FALCON_CONNECTION") ?? "",
                guidEdi = StandInEdi
            };
        }
    }

    public interface IConnection
    {
        ConnectionMode Mode { get; set; }
    }

    public interface IConnectionCustom : IConnection
    {
    }

    public interface IConnectionCustom3 : IConnectionCustom
    {
        object TargetAddress { get; set; }
        DeviceOpenError Open2(Guid guidEdi, object parameters);
    }

    public class ConnectionObjectClass : IConnectionCustom3
    {
        public ConnectionMode Mode { get; set; }
        public object TargetAddress { get; set; }

        /// <summary>Opens only in programming mode with a target address set.</summary>
        public DeviceOpenError Open2(Guid guidEdi, object parameters)
        {
            if (Mode != ConnectionMode.ProgrammingMode || TargetAddress == null)
                return DeviceOpenError.DEVOPENERR_FAILED;
            return DeviceOpenError.DEVOPENERR_NONE;
        }
    }

    public interface IMemoryAccess
    {
        IConnection Connection { get; set; }
        void Write(int address, string data, bool verify);
    }

    public class MemoryAccessClass : IMemoryAccess
    {
        /// <summary>The memory of the device behind the bus.</summary>
        public static readonly byte[] DeviceMemory = new byte[0x10000];

        public IConnection Connection { get; set; }

        /// <summary>Writes the bytes of a text such as "0x09 0x01" from the address on.</summary>
        public void Write(int address, string data, bool verify)
        {
            if (Connection == null || Connection.Mode != ConnectionMode.ProgrammingMode)
                throw new InvalidOperationException("no connection in programming mode");
            string[] parts = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] bytes = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                bytes[i] = byte.Parse(parts[i].Substring(2), NumberStyles.HexNumber);
            Array.Copy(bytes, 0, DeviceMemory, address, bytes.Length);
            Console.WriteLine("{0:X4}: {1}", address, BitConverter.ToString(bytes).Replace('-', ' '));
        }
    }
}
