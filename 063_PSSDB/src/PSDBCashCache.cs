/*
 * Keeps PSDBCash records in two dictionaries, one by GUID and one by register code. Both fill
 * lazily from the source table on first lookup, and one lock guards them so they stay in step.
 * GetByCode differs from GetByID: an unknown code makes CreateCash insert a new register under the
 * database's active sales point, where GetByID throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
	public sealed class PSDBCashCache
	{
		private EntityTable<PSDBCash> f_source;

		private Dictionary<Guid, PSDBCash> f_by_id;
		private Dictionary<int, PSDBCash> f_by_code;

		private Object f_lock = new object();

		public PSDBCashCache(EntityTable<PSDBCash> source)
		{
			if (source == null) throw new ArgumentNullException("source");
			f_source = source;
			f_by_id = new Dictionary<Guid, PSDBCash>();
			f_by_code = new Dictionary<int, PSDBCash>();
		}

		public PSDBCash GetByID(Guid id)
		{
			lock (f_lock) {
				PSDBCash result;
				// On a miss the table is queried, and the found record is stored under both its ID
				// and its code, so a later GetByCode also hits the cache.
				if (f_by_id.TryGetValue(id, out result) == false) {
					result = f_source.Select(i => i.ID == id).SingleOrDefault();
					if (result == null) {
						throw new DataModelException(string.Format("Касса {0} отсутствует в БД.", id));
					}
					else {
						f_by_id[id] = result;
						f_by_code[result.Code] = result;
					}
				}
				return result;
			}
		}

		public PSDBCash GetByCode(int code)
		{
			lock (f_lock) {
				PSDBCash result;
				if (f_by_code.TryGetValue(code, out result) == false) {
					PSDBCash[] tmp = f_source.Select(i => i.Code == code).ToArray();
					// No match creates a register and one match is used. Several matches are
					// rejected, because the code alone cannot pick between them.
					if (tmp.Length == 0) {
						result = CreateCash(code);
					}
					else if (tmp.Length == 1) {
						result = tmp[0];
					}
					else {
						throw new DataModelException(
							string.Format("Существует несколько вариантов касс с кодом {0}.", code));
					}

					f_by_code[code] = result;
					f_by_id[result.ID] = result;
				}
				return result;
			}
		}

		private PSDBCash CreateCash(int code) {
			SELRABEXDatabase db = (SELRABEXDatabase)f_source.Database;

			if (db.ActivePOSObject == null) {
				throw new DataModelException(
					"Для автоматического создания кассы необходимо, чтобы был указан POS-объект по-умолчанию."
				);
			}
			PSDBCash cash = db.ActivePOSObject.Cashes.CreateEntityRecord();
			cash.Code = code;
			cash.Name = string.Format("Касса №{0} (авто {1})", code, cash.ID);
			cash.Insert();
			return cash;
		}
	}
}
