using System;
using System.Globalization;
using System.IO.Ports;
using System.Media;

namespace SELRABEX
{
    /// <summary>
    /// Sound alarms: a sound file played on this computer, or a command sent to a sound player (an audio
    /// announcement device) over UDP or TCP.
    /// </summary>
    public static class PlaySoundUtils
    {
        /// <summary>
        /// Plays a WAV file on this computer; the call returns at once.
        /// </summary>
        public static void PlayWindowPlayer(string file)
        {
            new SoundPlayer(file).Play();
        }

        /// <summary>
        /// Reads "Key=Value;..." with the keys of SoundCommandParameters (case ignored), e.g.
        /// "Mode=UDP;Host=127.0.0.1;Port=3030;Command=play 1;CodePage=1251" or
        /// "Mode=COM;PortName=COM1;BaudRate=9600;Parity=None;DataBits=8;StopBits=One;Command=play 1".
        /// A mode not given or not known is Unknown; the serial port defaults to 9600 8N1, the code page to 1251.
        /// </summary>
        public static SoundCommandParameters StringToCommandParameters(string command)
        {
            var res = new SoundCommandParameters { Mode = SoundAlertMode.Unknown, CodePage = 1251, BaudRate = 9600, Parity = Parity.None, DataBits = 8, StopBits = StopBits.One };
            if (string.IsNullOrEmpty(command))
                return res;
            foreach (var pair in command.Split(';'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0)
                    continue;
                string key = pair.Substring(0, eq).Trim(), value = pair.Substring(eq + 1);
                switch (key.ToLowerInvariant())
                {
                    case "mode":
                        SoundAlertMode mode;
                        res.Mode = Enum.TryParse(value.Trim(), true, out mode) && Enum.IsDefined(typeof(SoundAlertMode), mode) ? mode : SoundAlertMode.Unknown;
                        break;
                    case "host": res.Host = value.Trim(); break;
                    case "port": res.Port = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "command": res.Command = value; break;
                    case "codepage": res.CodePage = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "portname": res.PortName = value.Trim(); break;
                    case "baudrate": res.BaudRate = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "parity": res.Parity = (Parity)Enum.Parse(typeof(Parity), value.Trim(), true); break;
                    case "databits": res.DataBits = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "stopbits": res.StopBits = (StopBits)Enum.Parse(typeof(StopBits), value.Trim(), true); break;
                }
            }
            return res;
        }

        public static void PlayCommandPlayerUDP(string host, int port, string command, int code_page)
        {
            SendersClass.UDPSender.Send(host, port, command, code_page);
        }

        public static void PlayCommandPlayerTCP(string host, int port, string command, int code_page)
        {
            SendersClass.TCPSender.Send(host, port, command, code_page);
        }
    }
}
