/*
 * Turns the last error code of the native CHCNetSDK and PlayCtrl libraries into exceptions. Each
 * GetLastError reads the code and wraps it in a message, or on code zero returns null unless
 * throw_no_error asks for a generic "cannot get description" exception. Each CheckLastError calls
 * it and throws any result.
 */
using System;
using System.Runtime.Serialization;

namespace PSNVDVeldedor
{
    // Исключения
    [Serializable()]
    public class HikException : System.Exception
    {
        /// <summary>
        /// Needed so the [Serializable] exception can be rebuilt from SerializationInfo.
        /// </summary>
        protected HikException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public HikException(string message) : base(message) { }

        // Возвращает последнюю ошибку CHCNetSDK
        public static HikException GetLastError(bool throw_no_error)
        {
            // Zero means the SDK reports no error.
            int err = (int)CHCNetSDK.NET_DVR_GetLastError();
            string err_msg = string.Format(
                "Ошибка CHCNetSDK: {0}.", err);
            // For example, code 7 yields the message "Ошибка CHCNetSDK: 7.".
            if (err != 0) {
                return new HikException(err_msg);
            }
            else if (throw_no_error) {
                return new HikException(
                    "Veldedor: Невозможно получить описание ошибки.");
            }
            // A null here makes CheckLastError return without throwing.
            return null;
        }
        // Проверяет завершение работы CHCNetSDK с ошибкой
        public static void CheckLastError(bool throw_no_error)
        {
            HikException ex = GetLastError(throw_no_error);
            if (ex != null) {
                throw ex;
            }
        }
    }
    // Исключения воспроизведения
    [Serializable()]
    public class HikPlayException : System.Exception
    {
        public HikPlayException(string message) : base(message) { }

        // Возвращает последнюю ошибку PlayCtrl
        public static HikPlayException GetLastError(int port, bool throw_no_error)
        {
            // The code is read for the given playback port, so pass the port the failed call used.
            uint err = PlayCtrl.PlayM4_GetLastError(port);
            if (err != 0) {
                return new HikPlayException(
                    string.Format("Ошибка PLAYM4: {0}.", err));
            }
            else if (throw_no_error) {
                return new HikPlayException(
                    "PLAYM4: Невозможно получить описание ошибки.");
            }
            // Zero code and throw_no_error false: nothing to report.
            return null;
        }
        // Проверяет завершение работы PlayCtrl с ошибкой
        public static void CheckLastError(int port, bool throw_no_error)
        {
            HikPlayException ex = GetLastError(port, throw_no_error);
            if (ex != null) {
                throw ex;
            }
        }
    }
}
