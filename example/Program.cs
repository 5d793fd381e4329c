// Example host: does the engineering tool's part and no more.
using EIBA.Interop.EtecDOM;

namespace TORDEVIA.Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            object device = new Device(args.Length > 0 ? args[0] : "1.1.1");
            UiPlugInAdapter adapter = new UiPlugInAdapter();
            adapter.SetObjects(1, ref device);
            _RemotableHandle handle = new _RemotableHandle();
            adapter.ShowModal(ref handle);
        }
    }
}
