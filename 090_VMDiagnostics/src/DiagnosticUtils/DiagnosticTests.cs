/*
 * Reports on the video channels stored in the database, read afresh from PSStatic.GetDatabase by
 * each check. VideoChInformation lists each channel with its driver and host, and VideoTest checks
 * for each channel that the driver file exists in the installation folder and that the host
 * accepts a TCP connection, sorting channels into an available list and a failing one.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using PSBase;

namespace DiagnosticUtils
{
    /// <summary>
    /// Видеоканалы (камеры) из БД.
    /// </summary>
    public static class DiagnosticTests
    {
        /// <summary>
        /// Time allowed for each connection; channels are tried one after another, so ten that do
        /// not answer can take about 20 seconds.
        /// </summary>
        private const int CONNECT_TIMEOUT_MS = 2000;

        public static ResultDiagnostic VideoChInformation()
        {
            return ResultDiagnostic.Run("VideoChannels", "Видеоканалы", rd =>
                string.Join(Environment.NewLine, PSStatic.GetDatabase(false).Cameras.SelectWithAutoSort().Select(i =>
                    string.Format("{0}: {1}, драйвер {2}, {3}", i.Code, i.Name, i.Driver, Host(i.Ident)))));
        }

        /// <summary>
        /// Для каждого канала: есть ли файл драйвера в папке установки и отвечает ли узел канала на порт.
        /// </summary>
        public static ResultDiagnostic VideoTest()
        {
            return ResultDiagnostic.Run("VideoChannels", "Анализ видеоканалов", rd =>
            {
                var info = new StringBuilder();
                var errors = new StringBuilder();
                foreach (var camera in PSStatic.GetDatabase(false).Cameras.SelectWithAutoSort())
                {
                    string problem = null;
                    Uri uri;
                    // Checks run in order and the first problem is the one reported: driver file,
                    // then an absolute address with a port, then the connection; a scheme with no
                    // default port and no port given yields -1 and counts as no address.
                    if (string.IsNullOrEmpty(camera.Driver) || !File.Exists(Path.Combine(Utility.GetPath(), camera.Driver)))
                        problem = string.Format("нет файла драйвера {0}", camera.Driver);
                    else if (!Uri.TryCreate(camera.Ident, UriKind.Absolute, out uri) || uri.Port <= 0)
                        problem = "идентификатор не содержит адреса";
                    else
                    {
                        using (var client = new TcpClient())
                        {
                            try
                            {
                                // Wait returns false once the timeout passes; a refused connection
                                // instead throws out of Wait wrapped in AggregateException, hence
                                // GetBaseException below.
                                if (!client.ConnectAsync(uri.Host, uri.Port).Wait(CONNECT_TIMEOUT_MS))
                                    problem = string.Format("{0}:{1} не отвечает", uri.Host, uri.Port);
                            }
                            catch (Exception e)
                            {
                                problem = string.Format("{0}:{1} не отвечает ({2})", uri.Host, uri.Port, e.GetBaseException().Message);
                            }
                        }
                    }
                    (problem == null ? info : errors).AppendFormat("{0}: {1} - {2}{3}", camera.Code, camera.Name, problem ?? "доступен", Environment.NewLine);
                }
                // Information holds only the available channels, even when the test fails.
                rd.Information = info.ToString().TrimEnd();
                // Any problem fails the whole test, and the exception message lists just the
                // failing channels.
                if (errors.Length > 0)
                    throw new InvalidOperationException(errors.ToString().TrimEnd());
                return rd.Information;
            });
        }

        /// <summary>
        /// Узел и порт из строки подключения канала (без имени и пароля).
        /// </summary>
        private static string Host(string ident)
        {
            Uri uri;
            // Only host and port are kept, so a user name or password in the address is not shown;
            // a string that is not an absolute URI is shown as it is.
            return Uri.TryCreate(ident, UriKind.Absolute, out uri) ? string.Format("{0}:{1}", uri.Host, uri.Port) : ident;
        }
    }
}
