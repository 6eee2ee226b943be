using System;
using System.IO.Ports;
using System.Media;

namespace SELRABEX
{
    /// <summary>
    /// Звуковое оповещение: файл через проигрыватель Windows или команда системе оповещения
    /// (UDP, TCP; для COM - параметры порта).
    /// </summary>
    public static class PlaySoundUtils
    {
        public static void PlayWindowPlayer(string file)
        {
            using (var player = new SoundPlayer(file))
                player.Play();
        }

        /// <summary>
        /// Разбирает строку "Имя=Значение;..." (Mode, Host, Port, Command, COM, BaudRate, Parity,
        /// DataBits, StopBits, Encoding); значение может содержать '=' (Command=S=0). Неизвестный
        /// режим - SoundAlertMode.Unknown.
        /// </summary>
        public static SoundCommandParameters StringToCommandParameters(string command)
        {
            var res = new SoundCommandParameters();
            foreach (string part in (command ?? "").Split(';'))
            {
                string[] pair = part.Split(new[] { '=' }, 2);
                if (pair.Length != 2)
                    continue;
                string value = pair[1].Trim();
                switch (pair[0].Trim())
                {
                    case "Mode":
                        SoundAlertMode mode;
                        res.Mode = Enum.TryParse(value, true, out mode) ? mode : SoundAlertMode.Unknown;
                        break;
                    case "Host": res.Host = value; break;
                    case "Port": res.Port = int.Parse(value); break;
                    case "Command": res.Command = value; break;
                    case "COM": res.PortName = "COM" + value; break;
                    case "BaudRate": res.BaudRate = int.Parse(value); break;
                    case "Parity": res.Parity = (Parity)Enum.Parse(typeof(Parity), value, true); break;
                    case "DataBits": res.DataBits = int.Parse(value); break;
                    case "StopBits": res.StopBits = (StopBits)Enum.Parse(typeof(StopBits), value, true); break;
                    case "Encoding": res.CodePage = int.Parse(value); break;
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
