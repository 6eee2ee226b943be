using System;
using System.Text;
using PSSDB;

namespace PSServerBase
{
    /// <summary>
    /// Holds one weighing: net, tare and gross mass in kilograms, the time it was taken, and which
    /// scale module and document it came from.
    /// </summary>
    public class PSScalePacket
    {
        /// <summary>
        /// Дата/время взвешивания.
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// Тип весового модуля или контроллера весов, с которого получен пакет.
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// Номер документа, сгенерировавшего запрос.
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Масса нетто, кг.
        /// </summary>
        public decimal WeightNetto { get; set; }

        /// <summary>
        /// Масса тары, кг.
        /// </summary>
        public decimal WeightTara { get; set; }

        /// <summary>
        /// Масса брутто, кг.
        /// </summary>
        public decimal WeightTotal { get; set; }

        /// <summary>
        /// Создаёт новый пакет о взвешивании.
        /// </summary>
        /// <remarks>Дата/время взвешивания инициализируется значением <see cref="DateTime.Now"/>. Весовые
        /// поля не устанавливаются.
        /// </remarks>
        /// <seealso cref="Date"/>
        /// <seealso cref="Source"/>
        /// <seealso cref="DocumentNumber"/>
        public PSScalePacket()
        {
            Date = DateTime.Now;
            // -1 marks an unknown source; ToString shows the source only when it is above zero, so
            // a packet with -1 and an empty document number prints without the bracketed details.
            Source = -1;
            // An empty string rather than null, so ToString can test it with IsNullOrWhiteSpace
            // and print it without a null check.
            DocumentNumber = "";
        }

        /// <summary>
        /// Заносит информацию о взвешивании в транзакцию.
        /// </summary>
        /// <param name="transaction">Указатель на транзакцию, в которую надо внести информацию о взвешивании.</param>
        /// <remarks>Выставляет в транзакции массы нетто, тары и брутто.
        /// </remarks>
        public virtual void FillTransaction(PSDBTransaction transaction)
        {
            // Only the three masses are copied into the transaction; Date, Source and
            // DocumentNumber are not written. Derived packets can override this to fill in more.
            transaction.WeightNetto = WeightNetto;
            transaction.WeightTara = WeightTara;
            transaction.WeightTotal = WeightTotal;
        }

        /// <summary>
        /// Возвращает краткое описание пакета.
        /// </summary>
        /// <returns>Краткое текстовое описание пакета, сформированное из свойств <see cref="Date"/>, <see cref="Source"/>,
        /// <see cref="DocumentNumber"/> и <see cref="WeightTotal"/>.</returns>
        public override string ToString()
        {
            StringBuilder msg = new StringBuilder();
            msg.AppendFormat("Взвешено {0}: {1} кг", Date.TimeOfDay, WeightTotal);
            // The details are added when either the source or the document is known. For example,
            // Source=0 with DocumentNumber "12" gives "[Источник=0, Документ=12]".
            if ((Source > 0) || !String.IsNullOrWhiteSpace(DocumentNumber))
            {
                msg.AppendFormat(" [Источник={0}, Документ={1}]", Source, DocumentNumber);
            }

            return msg.ToString();
        }
    }
}
