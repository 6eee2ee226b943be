using System;
using System.Diagnostics.CodeAnalysis;
using PS3Intrf;
using LORSAVIO;
using TORDENO.DataModel;

namespace PSSDB
{
	/// <summary>
	/// Абстрактная запись с первичным ключом-цифрой.
	/// </summary>
	[Serializable]
	public abstract class PSDBIntRecord : PSDBRecord
	{
		/// <summary>
		/// Уникальный код записи, он же ID.
		/// </summary>
		[DMDataField("code", "Код", "Уникальный целочисленный первичный ключ записи", is_primary_key: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Code { get; set; }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="wrapper">Враппер записи.</param>
		public PSDBIntRecord(Record wrapper)
			: base(wrapper)
		{
		}
	}

}
