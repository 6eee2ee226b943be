/*
 * Identifies data coming from a PSCOM source by its port name. Two idents are equal when both are
 * PSCOM idents whose sources share a PortName, and the hash code and text use that same name.
 */
using System;

using PS3Intrf;
using PSServerIntrf;

namespace PSCOMSource
{
    public sealed class PSCOMChannelIdent : PSChannelIdent
    {
        public new PSCOM Source
        {
            get
            {
                return (PSCOM)base.Source;
            }
        }


        public PSCOMChannelIdent(PSCOM source)
            : base(source, null)
        {
        }


        public override bool Equals(PSChannelIdent other)
        {
            if (other is PSCOMChannelIdent)
                return (Source.PortName.Equals(((PSCOMChannelIdent)other).Source.PortName));

            return false;
        }

        public override int GetHashCode()
        {
            return Source.PortName.GetHashCode();
        }

        public override string ToString()
        {
            return Source.PortName;
        }
    }
}
