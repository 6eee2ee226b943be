using System;
using System.Text;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using PS3Intrf;
using TORDENO.DataModel;
using LORSAVIO;

namespace PSSDB
{
	/// <summary>
	/// Абстрактная запись с первичным ключом типа GUID.
	/// </summary>
	[Serializable]
	public abstract class PSDBGUIDRecord : PSDBRecord
	{
		/// <summary>
		/// Уникальный идентификатор записи.
		/// </summary>
		[DMDataField("id", "Идентификатор", "Уникальный идентификатор записи", is_primary_key: true)]
		[DMColumn]
		public Guid ID { get; set; }

		/// <param name="wrapper">Враппер записи.</param>
		public PSDBGUIDRecord(Record wrapper)
			: base(wrapper)
		{
			// Each new record receives a fresh key at construction, so the key is set even before
			// the record is stored.
			ID = GetSequentialGuid();
		}
	
		/// <summary>
		/// <para>Сгенерировать последовательный идентификатор GUID.</para>
		/// <para>Данный метод не устраняет проблему уникальности фрагментов MAC-адресов, 
		/// а призван для создания таких уидов, которые последовательны во времени 
		/// (т.е. клиенты одного сервера будут их иметь «кластерами»), что гораздо эффективнее для индексов на них.</para>
		/// </summary>
		/// <returns>Сгенерированный идентификатор.</returns>
		private Guid GetSequentialGuid()
		{
			// Получим 10 байт сгенерированных случайных байтов.
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			// Ten random bytes fill the first part of the key; the other six come from the clock.
			byte[] randomBytes = new byte[10];
			// RNGCryptoServiceProvider fills the whole array, so all ten bytes are random.
			rng.GetBytes(randomBytes);

			// Получим 6 байт, содержащих время в миллисекундах (обновляются каждые 10 мс).
			byte[] timeBytes = BitConverter.GetBytes(DateTime.Now.Ticks / 10000);

			// BitConverter требует определенного порядка в массиве.
			if (BitConverter.IsLittleEndian)
				Array.Reverse(timeBytes);

			// Соединяем массивы байт.
			byte[] guidBytes = new byte[16];
			// The random bytes go in front, so keys from the same moment differ only in these
			// bytes.
			Buffer.BlockCopy(randomBytes, 0, guidBytes, 0, 10);
			// Offset 2 skips the two high-order bytes of the 8-byte big-endian millisecond count;
			// the lower six bytes close the key in most-to-least significant order.
			Buffer.BlockCopy(timeBytes, 2, guidBytes, 10, 6);

			// Guid(byte[]) requires exactly 16 bytes; 10 random plus 6 time bytes fill them.
			return new Guid(guidBytes);
		}
	}
}
