/*
 * Fixed sizes, field positions and bit masks shared by the parser, the converters and the download
 * loop.
 */
namespace TORDEVIA
{
    class Globals
    {
        #region constants
        internal const byte PROPERTY_LENGTH = 10;
        /// <summary>
        /// Sets the ten field rows in dlgMain.byteArray and the ten bytes per line sent to the
        /// device.
        /// </summary>
        internal const byte BUFFER_LENGTH = 10;
        /// <summary>
        /// Caps the number of lines and sets the length of each row.
        /// </summary>
        internal const byte MAX_PROPERTY = 112;
        internal const byte DPTC__ARRAY_INDEX_MSB = 0;
        internal const byte DPTC__ARRAY_INDEX_LSB = 1;
        internal const byte DPD__ARRAY_INDEX = 2;
        internal const byte PCO_VI__ARRAY_INDEX_MSB = 3;
        internal const byte PCO_VI__ARRAY_INDEX_LSB = 4;
        internal const byte PCO_VT__ARRAY_INDEX = 5;
        internal const byte PCO_CR__ARRAY_INDEX = 6;
        internal const byte PCO_CS__ARRAY_INDEX = 7;
        internal const byte KNX_DPLAGA__ARRAY_INDEX = 8;
        internal const byte KNX_DPZFA__ARRAY_INDEX = 9;
        /// <summary>
        /// These are masks in byte 8: 0x80 is bit 7, 120 is 15 &lt;&lt; 3, and 7 covers bits 0 to
        /// 2.
        /// </summary>
        internal const byte KNX_DPER_POS = 0x80;
        internal const byte KNX_DPLA_POS = 120;
        internal const byte KNX_DPGA_POS = 7;
        internal const byte KNX_DP_LA_MAX = 15;
        internal const byte KNX_DP_GA_MAX = 7;
        internal const byte KNX_DP_ZFA_MAX = 255;
        #endregion
    }
}
