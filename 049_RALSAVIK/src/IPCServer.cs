using System;
using System.Net.Sockets;

namespace RALSAVIK
{
    /// <summary>
    /// Служит для поиска вызовов на основе команд.
    /// </summary>
    public class IPCServer : IPCSocket
    {
        /// <summary>
        /// 0x3FD800 is 4,184,064 bytes.
        /// </summary>
        public const int BUFFER_SIZE = 0x3FD800; //3.990234375 Мбайт

        /// <summary>
        /// Reads requests from this process's stdin and writes replies to stdout, the child side of
        /// IPCClient.
        /// </summary>
        public IPCServer()
            : base(
                Console.OpenStandardInput(BUFFER_SIZE),
                Console.OpenStandardOutput(BUFFER_SIZE)
            )
        {
        }

        /// <summary>
        /// Запускает поиск вызовов.
        /// </summary>
        public void Run()
        {
            RunReceiver();
        }
    }
}
