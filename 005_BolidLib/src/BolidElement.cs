using System;

namespace BolidLib
{
    // Класс оборудования Болид (прибор, шлейф, выход)
    public class BolidElement
    {
        // Номер оборудования в конфигурации от 1 до 253
        public int ID;
        // ID прибора, к которому принадлежит
        public int OwnerID;
        // Адрес в протоколе Modbus (соотв. полю регистра R12 в ПО Конфигуратор)
        public int ModbusID;
        // Имя оборудования
        public string Name;
        // Тип (прибор или шлейф)
        public BolidElementType ElType;
        // Является ядром?
        public bool IsMain;
        // Путь, идентифицирующий оборудование. Пример: 1.0 - ид 1 в системной, 2.1 - ид2 в ид1
        public string Path { get { return String.Format("{0}.{1}", ID, OwnerID); } }
        /// <summary>
        /// Shown in lists as "[ID] Name"; owner and type are left out, so a device and a loop with
        /// the same ID print alike.
        /// </summary>
        public override string ToString()
        {
            return String.Format("[{0}] {1}", ID, Name);
        }
    }
}
