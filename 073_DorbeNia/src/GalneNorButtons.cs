using System;

namespace DorbeNia
{
    /// <summary>
    /// Кнопки управления
    /// </summary>
    [Flags]
    public enum GalneNorButtons
    {
        /// <summary>
        /// Воспроизвести/пауза
        /// </summary>
        PlayPause = 0x1,
        /// <summary>
        /// Скачать AVI
        /// </summary>
        AVI = 0x2,
        /// <summary>
        /// скорость 1/2
        /// </summary>
        S2 = 0x4,
        /// <summary>
        /// Slow-speed flags S4 to S16 match the buttons tagged -4, -8 and -16.
        /// </summary>
        S4 = 0x8,
        S8 = 0x10,
        S16 = 0x20,
        /// <summary>
        /// F1 to F16 match the forward-speed buttons tagged 1 to 16; each flag is one bit, so they
        /// can be combined with |.
        /// </summary>
        F1 = 0x40,
        F2 = 0x80,
        F4 = 0x100,
        F8 = 0x200,
        F16 = 0x400
    }

    /// <summary>
    /// Состояние Slider
    /// </summary>
    public enum TimelineMode
    {
        /// <summary>
        /// Один час
        /// </summary>
        Hour,
        /// <summary>
        /// 6 часов
        /// </summary>
        Hours6,
        /// <summary>
        /// 24 часа
        /// </summary>
        Hours24
    }
    /// <summary>
    /// события контрола
    /// </summary>
    public partial class TimeLineControl
    {
        /// <summary>
        /// Обработчик события
        /// </summary>
        /// <param name="sender">Вызывающий объект.</param>
        /// <param name="args">Параметры изменения.</param>
        public delegate void PositionChangedHandler(object sender, PositionChangedArgs args);
        /// <summary>
        /// Обработчик события
        /// </summary>
        /// <param name="Sender">Вызывающий объект.</param>
        /// <param name="args">Параметры изменения.</param>
        public delegate void GalneNorPositionChangedHandler(object Sender, GalneNorPositionChangedArgs args);
        /// <summary>
        /// Обработчик события таймлайна
        /// </summary>
        /// <param name="Sender">Вызывающий объект.</param>
        /// <param name="args">Параметры изменения.</param>
        public delegate void GalneNorActionHandler(object Sender, GalneNorActionArgs args);
        /// <summary>
        /// Обработчик события экспорта
        /// </summary>
        /// <param name="Sender">Вызывающий объект.</param>
        /// <param name="args">Параметры изменения.</param>
        public delegate void GalneNorExportAVIHandler(object Sender, GalneNorExportAVIArgs args);
    }
    /// <summary>
    /// Действия с управлением таймлайном
    /// </summary>
    public enum GalneNorControlAction
    {
        /// <summary>
        /// Воспроизвести/остановить
        /// </summary>
        PlayPause = 0,
        /// <summary>
        /// Изменить скорость
        /// </summary>
        Speed = 1,
        /// <summary>
        /// Позиция курсора
        /// </summary>
        PreTimePos = 2
    }
    /// <summary>
    /// Параметры выполненного действия
    /// </summary>
    public class GalneNorActionArgs : EventArgs
    {
        /// <summary>
        /// выполненное действие
        /// </summary>
        public GalneNorControlAction Action { get; private set; }
        /// <summary>
        /// Скорость
        /// </summary>
        public int Speed { get; private set; }
        /// <summary>
        /// Дата
        /// </summary>
        public DateTime? Date { get; private set; }
        /// <summary>
        /// Коструктор
        /// </summary>
        public GalneNorActionArgs(GalneNorControlAction action, int speed, DateTime? date = null)
        {
            // Speed is 0 for PreTimePos; Date is set only for that action.
            this.Action = action;
            this.Speed = speed;
            this.Date = date;
        }
    }
    /// <summary>
    /// Параметры изменения позиции
    /// </summary>
    public class GalneNorPositionChangedArgs : EventArgs
    {
        ///<summary>position</summary>
        public DateTime Position { get; private set; }
        ///<summary>ctor</summary>
        public GalneNorPositionChangedArgs(DateTime pos)
        {
            this.Position = pos;
        }
    }
    /// <summary>
    /// Параметры события экспорта AVI
    /// </summary>
    public class GalneNorExportAVIArgs : EventArgs
    {
        /// <summary>
        /// Начало
        /// </summary>
        public DateTime StartDate { get; private set; }
        /// <summary>
        /// Конец
        /// </summary>
        public DateTime EndDate { get; private set; }
        /// <summary>
        /// Центр
        /// </summary>
        public DateTime Date { get; private set; }
        /// <summary>
        /// Коструктор
        /// </summary>
        public GalneNorExportAVIArgs(DateTime start_date, DateTime end_date, DateTime date)
        {
            // The dates are stored as given; the control passes start 10 seconds before Date and
            // end 50 seconds after it.
            this.StartDate = start_date;
            this.EndDate = end_date;
            this.Date = date;
        }
    }
}
