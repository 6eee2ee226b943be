/*
 * Extension that turns an HTTP packet's "BinaryTimestamp" header into a local time.
 */
using System;
using MHttp;
using PSDeviceIntrf;
using PSIUtils;
using PSNVD;
using PSNVD.PeopleCounter;
using DorbeNia;
using PSVideoIntrf;

namespace VMVDMacroscop
{
    static class MacroscopTools
    {
        public static DateTime GetTimestamp(this MHttpPacket packet)
        {
            string timestamp = packet.Header.TryGetHeader("BinaryTimestamp");
            // A missing header gives DateTime.MinValue. A header that is present is parsed as a
            // DateTime binary value and converted to local time.
            return timestamp == null ? DateTime.MinValue : DateTime.FromBinary(long.Parse(timestamp)).ToLocalTime();
        }
    }
}
