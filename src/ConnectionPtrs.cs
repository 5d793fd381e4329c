//
using EIBA.Interop.Falcon;

namespace TORDEVIA
{
    /* Descripción de la Clase:
     * 
     * Esta clase almacena las conexiones realizadas con el dispositivo.
     * Tiene como objetivo generar una unica instancia de la conexión
     * para toda la aplicación.
     * */
    public class ConnectionPtrs
    {
        #region Singleton
        /// <summary>
        /// Created lazily and never reset, so every dialog opened in this process shares the same
        /// connection fields. Creation is not thread-safe.
        /// </summary>
        private static ConnectionPtrs m_instance;
        #endregion
        #region Attributes
        /*********************
         *                    * 
         *   ATTRIBUTES       * 
         *                    *  
         *********************/
        private object m_ConnectionIA;
        private FalconConnection m_pfcConnection;
        private IConnectionCustom3 m_ptrCustomConnection3;
        /// <summary>
        /// Set by MemAccessOpen and cleared by CloseAllConnections or on a failed open. The
        /// download writes through it, so it must be non-null before sending.
        /// </summary>
        private IMemoryAccess m_ptrMemoryAccess;
        /// <summary>
        /// Holds the target individual address; StartForThisDevice must set it before MemAccessOpen
        /// reads it.
        /// </summary>
        internal object oConnectionIA { get { return m_ConnectionIA; } set { m_ConnectionIA = value; } }
        internal FalconConnection pfcConnection { get { return m_pfcConnection; } set { m_pfcConnection = value; } }
        internal IConnectionCustom3 ptrConnection3 { get { return m_ptrCustomConnection3; } set { m_ptrCustomConnection3 = value; } }
        internal IMemoryAccess ptrMemoryAccess { get { return m_ptrMemoryAccess; } set { m_ptrMemoryAccess = value; } }
        #endregion
        #region Methods
        /*********************
         *                    * 
         *   METHODS          * 
         *                    *  
         *********************/
        //CTOR
        private ConnectionPtrs()
        {
        }
        //Crear Instancia ( primera vez )
        public static ConnectionPtrs Instance()
        {
            if (m_instance == null)
            {
                m_instance = new ConnectionPtrs();
            }
            return m_instance;
        }
        #endregion
    }
}
