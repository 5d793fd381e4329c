/*
 * Implements the host's device parameter dialog interface as a COM class. The host passes exactly
 * one IDevice to SetObjects and then calls ShowModal, which clears the device's "AName" extension
 * data and shows dlgMain modally for that device. The constructor hooks an unhandled-exception
 * handler that shows the first exception it receives and then unhooks itself.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.Falcon;

namespace TORDEVIA
{
    /// <summary>
    /// The fixed GUID is the COM class identity the host creates; ClassInterfaceType.None exposes
    /// only the implemented interface.
    /// </summary>
    [ComVisible(true), Guid("29837C1C-A75C-4801-81BA-CC9D3A1ADEA5"), ClassInterface(ClassInterfaceType.None)]   
    public class UiPlugInAdapter : IDeviceParameterDialog
    {
        /// <summary>
        /// Null until SetObjects succeeds; ShowModal throws InvalidOperationException in that
        /// state.
        /// </summary>
        IDevice _theDevice;

        #region COnstructor/Destructors
        public  UiPlugInAdapter()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }
        #endregion

        #region IDeviceParameterDialog implementation
        public void SetObjects(uint cObjects, ref object theDevice) // for IDeviceParameterDialog
        {
            try
            {
                if (cObjects != 1)
                    throw new ArgumentException("cObjects must be exactly 1", "cObjects");
                if (!(theDevice is IDevice))
                    throw new ArgumentException("the ppUnk object must implement IDevice ", "ppUnk");
                _theDevice = theDevice as IDevice;
            }
            catch (Exception )
            {
                throw;
            }
        }

        public void ShowModal(ref _RemotableHandle hWndOwner) // for IPlugInDialog
        {
            try
            {
                //
                // Create the caro - specific dialog box and show it
                //
                if (null == _theDevice)
                    throw new InvalidOperationException("SetObjects() has not been called! This " +
                                                        "must be done by ETS 3 previous to this call");
                IDeviceExtData extData = _theDevice as IDeviceExtData;
                object val = extData.ReadExtData("AName");
                // A non-empty byte array is overwritten with an empty one, since Unicode.GetBytes
                // of an empty string has zero length; a non-null value that is not a byte array
                // makes the Length access throw.
                if(val != null && val != DBNull.Value && (val as byte[]).Length > 0)
                {
                    string sDataXml = System.Text.Encoding.UTF8.GetString(val as byte[]);
                    extData.WriteExtData("AName",System.Text.Encoding.Unicode.GetBytes(""));
                }
                dlgMain dlg = new dlgMain();
                dlg.StartForThisDevice(_theDevice);
            }
            catch (Exception )
            {
                throw;
            }
        }

        #endregion

        #region behavior on exception
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            System.Windows.Forms.MessageBox.Show(e.ExceptionObject.ToString());
            // Because the handler removes itself here, each adapter instance reports at most one
            // unhandled exception.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;

        }
        #endregion
    }
}
