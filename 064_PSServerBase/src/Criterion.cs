namespace PSServerBase
{
    /// <summary>
    /// Критерий скриншота (Criterions.xml): код, имя, активность и канал (камера) с его именем.
    /// </summary>
    public class Criterion
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Код камеры; 0 - канал не задан.
        /// </summary>
        public int ChannelNum { get; set; }
        public string ChannelName { get; set; }
    }
}
