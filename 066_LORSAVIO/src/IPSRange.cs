namespace LORSAVIO {
    /// <summary>
    /// Интерфейс, описывающий непрерывный диапазон, который может быть задан полностью или частично.
    /// Позволяет упростить работу с диапазоном (например в свойствах).
    /// </summary>
    public interface IPSRange {
        /// <summary>
        /// Левая граница диапазона.
        /// </summary>
        object From { get; set; }
        /// <summary>
        /// Правая граница диапазона.
        /// </summary>
        object Till { get; set; }
        /// <summary>
        /// Без ограничений.
        /// </summary>
        bool IsEmpty { get; }
        /// <summary>
        /// Полностью определен - с двух сторон заданы значения.
        /// </summary>
        bool IsFixed { get; }
    }
}
