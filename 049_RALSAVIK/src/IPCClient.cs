using System;
using System.Diagnostics;
using System.Threading;

namespace RALSAVIK
{
    /// <summary>
    /// Служит для осуществления запуска другого процесса и работы с ним.
    /// Перенаправляет стандартный ввод/вывод.
    /// </summary>
    public class IPCClient: IPCSocket
    {
        private Thread f_receiver_thread;

        /// <summary>
        /// Имя хоста/сервиса.
        /// </summary>
        public string Host { get; private set; }
        /// <summary>
        /// Запущенный процесс.
        /// </summary>
        public Process Process { get; private set; }

        /// <summary>
        /// Создает процесс клиента по указанной команде.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="args"></param>
        public IPCClient(string host, string args = "")
        {
            if (host == null)
                throw new ArgumentNullException("host");

            this.Host = host;

            // Host is the program to launch and args is its command line. Shell execute is off
            // because stream redirection needs it.
            var pinfo = new ProcessStartInfo(host, args);
            pinfo.UseShellExecute = false;
            pinfo.RedirectStandardInput = true;
            pinfo.RedirectStandardOutput = true;
            Process = Process.Start(pinfo);
            if (this.Process == null)
                throw new Exception("IPCClient: Не удалось запустить процесс.");

            // The streams are crossed: this side reads the child's stdout and writes to the
            // child's stdin.
            f_in_stream = this.Process.StandardOutput.BaseStream;
            f_out_stream = this.Process.StandardInput.BaseStream;

            f_receiver_thread = new Thread(RunReceiver);
            f_receiver_thread.Name = "IPCClient";
            // Background, so a receiver blocked on the child's output does not keep this process
            // alive.
            f_receiver_thread.IsBackground = true;
            f_receiver_thread.Start();
        }

        protected override void CloseReceiver()
        {
            lock (f_sender_lock)
            {
                base.CloseReceiver();
                f_receiver_thread = null;
            }
        }
    }
}
