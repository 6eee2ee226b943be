using System;

namespace DiagnosticUtils
{
    /// <summary>
    /// Результат одной проверки: что проверялось, сведения, ошибка (null - проверка прошла) и рекомендация.
    /// </summary>
    public class ResultDiagnostic
    {
        public ResultDiagnostic(string element_name, string test_name)
        {
            ElementName = element_name;
            TestName = test_name;
        }

        public string ElementName { get; private set; }
        public string TestName { get; private set; }
        public string Information { get; set; }
        public string Error { get; set; }
        public string Recomendation { get; set; }

        /// <summary>
        /// Выполняет проверку: её текст становится сведениями, исключение - ошибкой (так сообщают о себе и
        /// источники, которых на этой машине нет: реестр, WMI, службы, журнал событий).
        /// </summary>
        internal static ResultDiagnostic Run(string element_name, string test_name, Func<ResultDiagnostic, string> check)
        {
            var rd = new ResultDiagnostic(element_name, test_name);
            try
            {
                rd.Information = check(rd);
            }
            catch (Exception e)
            {
                rd.Error = e.Message;
            }
            return rd;
        }
    }

    /// <summary>
    /// Тип установки: сервер без рабочего места, сервер с рабочим местом, рабочее место.
    /// </summary>
    public enum VMType
    {
        SuperServer,
        Server,
        WorkPlace
    }
}
