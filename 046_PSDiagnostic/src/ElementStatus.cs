using PSSDB;

namespace PSDiagnostic
{
    /// <summary>
    /// Состояние элемента, найденное диагностикой (элемент из списка CrashElements). Структура:
    /// FirstOrDefault по пустому списку даёт значение с ElementName == null.
    /// </summary>
    public struct ElementStatus
    {
        public string ElementID;
        public string ElementName;
        public ElementType ElementType;
        public string OwnerID;
        public string ExtraInfo;
        public string Comment;
        public int Status;
    }
}
