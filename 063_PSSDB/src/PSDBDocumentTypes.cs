using System.Windows;
using TORDENO.DataModel;

namespace PSSDB
{
  // ================================================================================
	public class PSDBDocumentTypes : PSDBEnumNames<PSDBDocumentType>
  {
		/// <summary>
		/// The 16 passed to the base matches the sixteen names assigned below; a new document type
		/// needs both the count and a name added here.
		/// </summary>
		public PSDBDocumentTypes() : 
      base(16)
    {
      this[PSDBDocumentType.Unknown] = "Неопределен";
			this[PSDBDocumentType.Open] = "Открытие смены";
			this[PSDBDocumentType.Sale] = "Кассовый чек (продажи)";
			this[PSDBDocumentType.Return] = "Возвратный чек";
			this[PSDBDocumentType.CashMemo] = "Товарный чек";
			this[PSDBDocumentType.XReport] = "Отчет без гашения";
			this[PSDBDocumentType.ZReport] = "Отчет с гашением";
			this[PSDBDocumentType.CashIncome] = "Внесение (кассовый фонд)";
			this[PSDBDocumentType.CashOutcome] = "Инкассация";
			this[PSDBDocumentType.Scale] = "Взвешивание";
			// The enum member names Bufer, ARQ and R are kept exactly as they are declared.
			this[PSDBDocumentType.Bufer] = "Буфер";
			this[PSDBDocumentType.ARQ] = "Акт разногласий";
			this[PSDBDocumentType.R] = "Акт приема на склад";
			this[PSDBDocumentType.EncashmentByOperator] = "Инкассация (оператором)";
			this[PSDBDocumentType.DepCard] = "Регистрация карты";
			this[PSDBDocumentType.WrdCard] = "Разрегистрация карты";
			this[PSDBDocumentType.Operator] = "Авторизация оператора";
		}
  }
}
