namespace DalnoTo
{
    using System;

    /// <summary>
    /// Класс, описывающий ошибку DirectShow.
    /// </summary>
    public class EDShow : Exception
    {
        /// <summary>
        /// Возвращает код ошибки DirectShow.
        /// </summary>
        public Int32 HR { get; private set; }

        /// <summary>
        /// Создает экземпляр класса, описывающего ошибку DirectShow, по заданному коду ошибки.
        /// </summary>
        /// <param name="hr">Код ошибки DirectShow.</param>
        public EDShow(Int32 hr) : base(String.Format("Ошибка DirectShow: HRESULT={0}.", hr))
        {
            // HR is set only here; the message constructors leave it at 0, so 0 means the error
            // came without a code. Failure codes have the high bit set, so the message shows them
            // as negative decimal numbers.
            this.HR = hr;
        }

        /// <summary>
        /// Создает экземпляр класса, описывающего ошибку DirectShow, по заданному сообщению об ошибке.
        /// </summary>
        /// <param name="msg">Сообщение об ошибке.</param>
        public EDShow(String msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Создает экземпляр класса, описывающего ошибку DirectShow, по заданному формату сообщения об ошибке и аргументам.
        /// </summary>
        /// <param name="format">Формат сообщения об ошибке.</param>
        /// <param name="args">Аргументы для подстановки в формат сообщения об ошибке.</param>
        public EDShow(String format, params Object[] args)
            : base(String.Format(format, args))
        {
        }
    }
}
