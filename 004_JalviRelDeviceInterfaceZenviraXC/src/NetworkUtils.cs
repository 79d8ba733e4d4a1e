/*
 * Looks up the MAC address for an IPv4 address using the Windows SendARP call from iphlpapi.dll.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using System.Runtime.InteropServices;

namespace JalviRel.DeviceInterface.ZenviraXCD
{
    public static class NetworkUtils
    {
        [DllImport( "iphlpapi.dll", ExactSpelling = true )]
        private static extern int SendARP( Int32 DestIP, Int32 SrcIP, Byte[] pMacAddr, ref Int32 PhyAddrLen );

        public static PhysicalAddress GetMacAddress( IPAddress ipAddress )
        {
            Int32 nLength = 6;
            Byte[] macBuffer = new Byte[6];
            // Passes 0 as the source address and builds the result from the six-byte buffer as
            // SendARP leaves it.
            SendARP( BitConverter.ToInt32( ipAddress.GetAddressBytes(), 0 ), 0, macBuffer, ref nLength );

            return new PhysicalAddress( macBuffer );
        }
    }
}
