/*
 * Converts the text of one XML Property element into bytes of the shared table dlgMain.byteArray,
 * indexed as byteArray[field][line] with field positions taken from Globals. GetXmlData calls the
 * converters in a fixed order for each line, and SendData later copies that line of all ten fields
 * into one ten-byte buffer. Empty or unrecognized text becomes 0xff, and number parse failures
 * throw to GetXmlData's catch. Byte 8 packs the line address in bits 3 to 6, the group address in
 * bits 0 to 2 and an error flag in bit 7. The line address assigns the byte while the group
 * address and error flag OR into it, so the line address must be written first.
 */
using System;

namespace TORDEVIA
{
    class GetData
    {
        ///
        /// note : [0] = DPT(code).type (MSB); [1] = DPT(code).type (LSB); [2] = DP direction;
        /// [3] = PCO(Variable Index)(MSB); [4] = PCO(Variable Index)(LSB); etc.
        ///
        internal void GetDataPointTypeCode(string dptc, int line)
        {
            if(dptc == "" )
            {
                dlgMain.byteArray[Globals.DPTC__ARRAY_INDEX_MSB][line] = 0xff;
                dlgMain.byteArray[Globals.DPTC__ARRAY_INDEX_LSB][line] = 0xff;
                return;
            }
            // The code is split at its first dot: "9.001" gives MSB 9 and LSB 1. Text with no dot
            // gives index -1, and Substring throws.
            int index = dptc.IndexOf(".");
            string MsbPart = dptc.Substring(0,index);
            string LsbPart = dptc.Substring(index+1);
            uint res1 = UInt32.Parse(MsbPart);
            uint res2 = UInt32.Parse(LsbPart);
            dlgMain.byteArray[Globals.DPTC__ARRAY_INDEX_MSB][line] = (byte)res1;
            dlgMain.byteArray[Globals.DPTC__ARRAY_INDEX_LSB][line] = (byte)res2;
        }
        internal void GetDataPointDirection(string dpd, int line)
        {
            if(dpd == "" )
            {
                //
                // no data, device will then ignore this entry (therefore no address for the line + Group/device)
                //
                dlgMain.byteArray[Globals.DPD__ARRAY_INDEX][line] = 0xff;
                return;
            }
            // Matching is exact and case-sensitive, so "in" falls to the 0xff branch.
            if(dpd == "IN")
            {
                dlgMain.byteArray[Globals.DPD__ARRAY_INDEX][line] = 0;
            }
            else if(dpd == "OUT")
            {
                dlgMain.byteArray[Globals.DPD__ARRAY_INDEX][line] = 1;
            }
            else if(dpd == "IN/OUT")
            {
                dlgMain.byteArray[Globals.DPD__ARRAY_INDEX][line] = 2;
            }
            else
            {
                //
                // no data, device will then ignore this entry (therefore no address for the line + Group/device)
                //
                dlgMain.byteArray[Globals.DPD__ARRAY_INDEX][line] = 0xff;
            }
        }
        internal void GetPCOVariableIndex(string pvi, int line)
        {
            if(pvi == "" )
            {
                dlgMain.byteArray[Globals.PCO_VI__ARRAY_INDEX_MSB][line] = 0xff;
                dlgMain.byteArray[Globals.PCO_VI__ARRAY_INDEX_LSB][line] = 0xff;
                return;
            }
            uint res = UInt32.Parse(pvi);
            //
            // machine providing information is big-endian : LSB, then MSB
            //
            if(res < 256)
            {
                dlgMain.byteArray[Globals.PCO_VI__ARRAY_INDEX_MSB][line] = 0x00;
                dlgMain.byteArray[Globals.PCO_VI__ARRAY_INDEX_LSB][line] = (byte)res;                
            }
            else
            {
                // The quotient is the high byte and the remainder the low byte: 300 gives q = 1
                // and a low byte of 300 - 256 = 44, so the bytes are 0x01 and 0x2C.
                uint q = res / 256;
                dlgMain.byteArray[Globals.PCO_VI__ARRAY_INDEX_MSB][line] = (byte)q;
                dlgMain.byteArray[Globals.PCO_VI__ARRAY_INDEX_LSB][line] = (byte)(res - 256*q);
            }
        }
        internal void GetPCOVariableType(string pdt, int line)
        {
            if(pdt == "" )
            {
                dlgMain.byteArray[Globals.PCO_VT__ARRAY_INDEX][line] = 0xff;
                return;
            }
            // Only REG and COIL are recognized, stored as 0 and 2; anything else, lowercase
            // included, becomes 0xff.
            if(pdt == "REG")
            {
                dlgMain.byteArray[Globals.PCO_VT__ARRAY_INDEX][line] = 0;
            }
            else if(pdt == "COIL")
            {
                dlgMain.byteArray[Globals.PCO_VT__ARRAY_INDEX][line] = 2;
            }
            else
            {
                dlgMain.byteArray[Globals.PCO_VT__ARRAY_INDEX][line] = 0xff;
            }
        }
        internal void GetPCOConversionRule(string pcr, int line)
        {
            if(pcr == "" )
            {
                dlgMain.byteArray[Globals.PCO_CR__ARRAY_INDEX][line] = 0xff;
                return;
            }
            // Each operator symbol gets a code from 0 to 3, and the comparison is against the
            // exact one-character string.
            if(pcr == "*" )
            {
                dlgMain.byteArray[Globals.PCO_CR__ARRAY_INDEX][line] = 0;
            }
            else if(pcr == "/" )
            {
                dlgMain.byteArray[Globals.PCO_CR__ARRAY_INDEX][line] = 1;
            }
            else if(pcr == "+" )
            {
                dlgMain.byteArray[Globals.PCO_CR__ARRAY_INDEX][line] = 2;
            }
            else if(pcr == "-" )
            {
                dlgMain.byteArray[Globals.PCO_CR__ARRAY_INDEX][line] = 3;
            }
            else
            {
                dlgMain.byteArray[Globals.PCO_CR__ARRAY_INDEX][line] = 0xff;
            }
        }
        internal void GetPCOConversionScale(string pcs, int line)
        {
            if(pcs == "" )
            {
                dlgMain.byteArray[Globals.PCO_CS__ARRAY_INDEX][line] = 0xff;
                return;
            }
            // byte.Parse accepts only 0 to 255; a larger value throws OverflowException, which
            // GetXmlData's catch handles.
            byte res = byte.Parse(pcs);
            dlgMain.byteArray[Globals.PCO_CS__ARRAY_INDEX][line] = res;
       }
        internal void GetKnxDataPointLineAddress(string kdpla, int line)
        {
            byte res;
            // The line address assigns the whole of byte 8, wiping any earlier group or error bits
            // for this line.
            if(kdpla == "" )
            {
                //
                // error forces the bad case scenario
                //
                dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] = Globals.KNX_DPLA_POS;
                // An empty or too-large line address fills bits 3 to 6 with ones (KNX_DPLA_POS,
                // 120) and sets the error flag.
                SetKdpError(line);    // error
                return;
            }
            res = byte.Parse(kdpla);
            //
            // line address is : 0, 1, 2... 15; then LSB must be shifted 3 bits to the LEFT
            //
            if(res <= Globals.KNX_DP_LA_MAX)
            {
                dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] = (byte)(res<<3);
            }
            else
            {
                //
                // error forces the bad case scenario
                dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] = Globals.KNX_DPLA_POS;
                SetKdpError(line);    // error
            }
        }
        internal void GetKnxDatapointGroupAddress(string kdpga, int line)
        {
            if (kdpga == "")
            {
                //
                // error forces the bad case scenario
                //
                dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] |= Globals.KNX_DPGA_POS;
                SetKdpError(line);    // error
                return;
            }
            byte res = byte.Parse(kdpga);
            if (res <= Globals.KNX_DP_GA_MAX)
            {
                // The group value is ORed under the line bits: line byte 0x20 with group 6 gives
                // 0x26.
                dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] |= res;
            }
            else
            {
                //
                // error forces the bad case scenario
                //
                dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] |= Globals.KNX_DPGA_POS;
                SetKdpError(line);    // error
            }
        }
        internal void GetKnxDatapointZFieldAddress(string kdpzfa, int line)
        {
            if(kdpzfa == "" )
            {
                dlgMain.byteArray[Globals.KNX_DPZFA__ARRAY_INDEX][line] = 0xff;
                SetKdpError(line);    // error
                return;
            }
            // The value is parsed as ushort, so 256 to 65535 reach the range check instead of
            // throwing; they become 0xff and set the error flag in byte 8, not byte 9.
            ushort res = ushort.Parse(kdpzfa);
            if (res <= Globals.KNX_DP_ZFA_MAX)
            {
                dlgMain.byteArray[Globals.KNX_DPZFA__ARRAY_INDEX][line] = (byte)res;
            }
            else
            {
                //
                // error forces the bad case scenario
                //
                dlgMain.byteArray[Globals.KNX_DPZFA__ARRAY_INDEX][line] = 0xff;
                SetKdpError(line);    // error
            }
        }
        /// <summary>
        /// Called by all three KNX address converters, so a bad Z-field address also marks byte 8
        /// of the same line.
        /// </summary>
        internal void SetKdpError(int line)
        {
            //
            // OR the MSB bit with 1000 0000
            //
            // Sets bit 7 of byte [8] and keeps the line and group bits: 0x2B becomes 0xAB.
            dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] |= Globals.KNX_DPER_POS;
        }
        /// <summary>
        /// Zeroes both address bytes of the line, which clears the error flag together with the
        /// line, group and Z-field values.
        /// </summary>
        private void ResetKdpError(int line)
        {
            dlgMain.byteArray[Globals.KNX_DPLAGA__ARRAY_INDEX][line] = 0;
            dlgMain.byteArray[Globals.KNX_DPZFA__ARRAY_INDEX][line] = 0;
        }
    }
}
