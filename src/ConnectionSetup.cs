/*
 * Opens and closes the bus link used to program one device, keeping every COM object in the
 * ConnectionPtrs singleton so the dialog's download code can reach it. MemAccessOpen builds a
 * memory-access object and a custom connection and switches the connection to programming mode. It
 * then asks OpenFalconConnectionManager for the connection parameters and interface GUID, opens
 * the link to the address held in oConnectionIA, and attaches the link to the memory-access
 * object. The dialog calls MemAccessOpen on load and CloseAllConnections on closing, and
 * oConnectionIA must already hold the device's individual address.
 */
using System;
using System.Windows.Forms;
//
using EIBA.Interop.Falcon;

namespace TORDEVIA
{
    class ConnectionSetup
    {
        #region Datos Falcon
        /// <summary>
        /// Both fields are filled only by OpenFalconConnectionManager and consumed by Open2 in
        /// MemAccessOpen, so the manager call has to succeed first.
        /// </summary>
        private Guid m_guidEdi;
        private string sConnectionParameter;
        #endregion
        #region CTOR
        internal ConnectionSetup()
        {
        }
        #endregion
        #region Methods
        /*********************
         *                    * 
         *   METHODS          * 
         *                    *  
         *********************/
        /*
         * Falcon Connection Manager
         * 
         * */
        internal bool OpenFalconConnectionManager(bool bUseDefault)
        {
            IConnectionManager ptrConnectionManager = null;
            bool bRes;
            try
            {
                ptrConnectionManager = new ConnectionManagerClass();
                bRes = false;
                if (bUseDefault)
                {
                    ConnectionPtrs.Instance().pfcConnection = ptrConnectionManager.GetDefaultConnection();
                }
                // With no default connection the result is null, and the explicit request below
                // is made instead.
                if (ConnectionPtrs.Instance().pfcConnection == null || !bUseDefault)
                {
                    ConnectionPtrs.Instance().pfcConnection = ptrConnectionManager.GetConnection("", 1);
                }
                // A connection whose Parameters is null or empty yields false and leaves both
                // fields as they were; a null connection throws here, and the catch also returns
                // false.
                if (ConnectionPtrs.Instance().pfcConnection.Parameters != null && ConnectionPtrs.Instance().pfcConnection.Parameters != "")
                {
                    sConnectionParameter = ConnectionPtrs.Instance().pfcConnection.Parameters;
                    m_guidEdi = ConnectionPtrs.Instance().pfcConnection.guidEdi;
                    bRes = true;
                }
                return bRes;
            }
            catch (Exception )
            {
                 ptrConnectionManager = null;
                 return false;
            }
        }
        /*
         * close all connections
         * 
         * */
        internal void CloseAllConnections()
        {
            // A null pointer means nothing is open, so a second call, such as OnClosing after a
            // failed load, does nothing.
            if (ConnectionPtrs.Instance().ptrMemoryAccess != null)
            {
                // The connection is switched to Closed through the memory-access object before
                // that object is released and cleared.
                ConnectionPtrs.Instance().ptrMemoryAccess.Connection.Mode = ConnectionMode.Closed;
                // Releasing the runtime callable wrapper frees the COM object now rather than at
                // garbage collection; an object that is no COM object has none.
                if (System.Runtime.InteropServices.Marshal.IsComObject(ConnectionPtrs.Instance().ptrMemoryAccess))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ConnectionPtrs.Instance().ptrMemoryAccess);
                ConnectionPtrs.Instance().ptrMemoryAccess = null;
            }
        }
        /*
         * Open in Programming Mode
         * 
         * */
        internal bool MemAccessOpen()
        {
            //
            // we need establish connection to the device, this how we will set/clear its parameters
            //
            try
            {
                //
                // Auxiliary Object to access to the bus
                //
                ConnectionPtrs.Instance().ptrMemoryAccess = new MemoryAccessClass();
                if (ConnectionPtrs.Instance().ptrMemoryAccess == null)
                {
                    return false;
                }
                //
                // ask for a custom connection, which will enable to change M.A.G (not varies with initialization)
                //
                IConnectionCustom conn = new ConnectionObjectClass();
                if (conn.Equals(null))
                {
                    return false;
                }
                // A COM object without IConnectionCustom3 makes this cast throw, which the catch
                // turns into false.
                ConnectionPtrs.Instance().ptrConnection3 = (IConnectionCustom3)conn;
                ConnectionPtrs.Instance().ptrConnection3.Mode = ConnectionMode.ProgrammingMode;
                // Passing true tries the default connection first.
                if (false == OpenFalconConnectionManager(true))
                {
                    // Only the memory-access pointer is cleared on failure; ptrConnection3 keeps
                    // the half-set-up object.
                    ConnectionPtrs.Instance().ptrMemoryAccess = null;
                    return false;
                }
                // StartForThisDevice stores the device's IndividualAddress in oConnectionIA before
                // ShowDialog, so it is set by the time OnLoad reaches this call.
                ConnectionPtrs.Instance().ptrConnection3.TargetAddress = ConnectionPtrs.Instance().oConnectionIA;
                object oParams = sConnectionParameter;
                DeviceOpenError oResult = ConnectionPtrs.Instance().ptrConnection3.Open2(m_guidEdi, oParams);
                if (oResult != DeviceOpenError.DEVOPENERR_NONE)
                {
                    ConnectionPtrs.Instance().ptrMemoryAccess = null;
                    return false;
                }
                // Later Write calls on the memory-access object travel over this opened
                // connection.
                ConnectionPtrs.Instance().ptrMemoryAccess.Connection = (IConnection)ConnectionPtrs.Instance().ptrConnection3;
                if (ConnectionPtrs.Instance().ptrMemoryAccess.Connection.Equals(null))
                {
                    ConnectionPtrs.Instance().ptrMemoryAccess = null;
                    return false;
                }
 
                return true;
            }
            catch (Exception)
            {
                ConnectionPtrs.Instance().ptrMemoryAccess = null;
                return false;
            }
        }
        #endregion
    }
}
