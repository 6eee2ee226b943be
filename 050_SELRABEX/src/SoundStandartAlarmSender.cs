/*
 * Describes how a sound alert command is delivered: Mode selects UDP, TCP or a serial port, and
 * the struct carries network and serial settings.
 */
using System.IO.Ports;
using System.Net.Sockets;

namespace SELRABEX
{
    public enum SoundAlertMode
    {
        /// <summary>
        /// Unknown is 0, which is the Mode value of a default-initialised SoundCommandParameters.
        /// </summary>
        Unknown = 0,
        UDP = 1,
        TCP = 2,
        COM = 3
    }

    public struct SoundCommandParameters
    {
        public SoundAlertMode Mode;

        //UDP|TCP
        public string Host;
        public int Port;
        public string Command;

        public int CodePage;
        //COM
        public string PortName;
        public int BaudRate;
        public Parity Parity;
        public int DataBits;
        public StopBits StopBits;
    }
}
