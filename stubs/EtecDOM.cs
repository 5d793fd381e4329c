// Stand-in for the engineering tool's device model (EIBA.Interop.EtecDOM): only the members the
// plug-in calls, and one device class that the example and the tests hand to the plug-in.
using System.Collections.Generic;

namespace EIBA.Interop.EtecDOM
{
    public interface IDevice
    {
        object IndividualAddress { get; }
    }

    public interface IDeviceExtData
    {
        object ReadExtData(string name);
        void WriteExtData(string name, object data);
    }

    public struct _RemotableHandle
    {
    }

    public interface IDeviceParameterDialog
    {
        void SetObjects(uint cObjects, ref object ppUnk);
        void ShowModal(ref _RemotableHandle hWndOwner);
    }

    /// <summary>A device with its individual address and ext data kept by name.</summary>
    public class Device : IDevice, IDeviceExtData
    {
        private readonly Dictionary<string, object> extData = new Dictionary<string, object>();

        public Device(string individualAddress)
        {
            IndividualAddress = individualAddress;
        }

        public object IndividualAddress { get; private set; }

        public object ReadExtData(string name)
        {
            object data;
            return extData.TryGetValue(name, out data) ? data : null;
        }

        public void WriteExtData(string name, object data)
        {
            extData[name] = data;
        }
    }
}
