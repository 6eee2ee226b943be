using System;
using System.Collections.Generic;
using System.Linq;

namespace TicketManager
{
	internal class CrashConfirmCounter
	{
		class CrashElement
		{
			#region public

			public String ID;
			public Int32 CrashCnt;

			#endregion
		}

		const Int32 f_active_hours = 5;
		Int32 f_crash_cnt;

		Dictionary<String, List<CrashElement>> dic_crash_counter;
		Dictionary<String, DateTime> dic_srv_updated;

		#region constructor

		public CrashConfirmCounter()
		{
			this.dic_crash_counter = new Dictionary<string, List<CrashElement>>();
			this.dic_srv_updated = new Dictionary<string, DateTime>();
		}

		#endregion

		#region public

		/// <summary>
		/// Обновляет состав элементов-вызывателей сбоя по результатам обработки информации фоновой диагностикой
		/// </summary>
		/// <param name="srv_id">Идентификатор контроллера, по которому получена информация</param>
		/// <param name="crash_cnt">Количество последних дискретных событий "Сбой в работе"</param>
		/// <param name="crash_elements">Состав элементов, вызвавших сбой</param>
		public void Update(String srv_id, Int32 crash_cnt, IEnumerable<PSDiagnostic.ElementStatus> crash_elements)
		{
			// The threshold is global: each call overwrites it, so CheckCreateTicket compares
			// every controller's counts with the value from the latest call, whichever controller
			// sent it.
			this.f_crash_cnt = crash_cnt;

			// Если сбоев по прежним наборам данных не было, то все сбросить
			if (crash_cnt <= 1)
			{
				this.dic_crash_counter.Clear();
				this.dic_srv_updated.Clear();
				return;
			}

			// Если информация о сбое отсутствует
			if (crash_elements.Count() == 0)
			{
				// Удалить из состава контроллеров с зафиксированными сбоями
				this.dic_crash_counter.Remove(srv_id);
				this.dic_srv_updated.Remove(srv_id);
				return;
			}

			// Если контроллер до этого сбоев не фиксировал
			if (!this.dic_crash_counter.ContainsKey(srv_id))
			{
				this.dic_crash_counter.Add(srv_id, new List<CrashElement>());
			}

			// Получить элементы, вызвавшие сбой в указанном контроллере
			var crash_els = this.dic_crash_counter[srv_id];

			// Все ИД элементов, контролируемых диагностикой, полученных обработчиком
			var els_ids = crash_elements.Select(x => String.Join("_", x.ElementID, x.ElementName));

			// Для всех элементов, в которых существует ошибка
			foreach(var cr_el in crash_els.ToArray())
			{
				// Если элемент обработчика включает элемент, вызвавший ошибку
				if (els_ids.Contains(cr_el.ID))
				{
					// Если в прошлом обновлении счетчик элемента меньше количества дискретных ошибок
					if (cr_el.CrashCnt < crash_cnt)
					{
						// Увеличить счетчик на единицу
						cr_el.CrashCnt++;
					}

					// Обновить запись
					var index = crash_els.FindIndex(x => x.ID == cr_el.ID);
					if (index >= 0)
					{
						crash_els[index] = cr_el;
					}

				}
				// Если вызыватель ошибки не задействован процессом фоновой диагностики
				else
				{
					// Удалить вызыватель ошибки
					crash_els.Remove(cr_el);
				}
			}

			// Для всех элементов, в которых обнаружена ошибка
			foreach (var crash_id in els_ids)
			{
				// Если найден элемент, в котором ранее не была зафиксирована ошибка
				if (crash_els.FirstOrDefault(x => x.ID == crash_id) == null)
				{
					// Добавить элемент вызыватель ошибки в список
					crash_els.Add(new CrashElement { ID = crash_id, CrashCnt = 1 });
				}
			}

			// Обновить состав вызывателей ошибки в контроллере
			this.dic_crash_counter[srv_id] = crash_els;

			// Обновить дату обновления данных
			UpdateActiveServers(srv_id);
		}


		#endregion

		#region private

		private void UpdateActiveServers(String srv_id)
		{
			var update_date = DateTime.Now;

			// Обновить дату обновления для контроллера
			if (!this.dic_srv_updated.ContainsKey(srv_id))
			{
				this.dic_srv_updated.Add(srv_id, update_date);
			}
			else
			{
				this.dic_srv_updated[srv_id] = update_date;
			}

			// Для всех контроллеров, ранее получивших данные
			foreach(var srv_con in this.dic_crash_counter.Keys.ToArray())
			{
				// Если контроллера все еще нет
				if (!this.dic_srv_updated.ContainsKey(srv_con))
				{
					// Удалить из учета
					this.dic_crash_counter.Remove(srv_con);
					continue;
				}

				// Если с момента обновления прошло не менее f_active_hours часов
				if (((Int32)(update_date - this.dic_srv_updated[srv_con]).TotalHours) >= f_active_hours)
				{
					// Очистить информацию
					this.dic_srv_updated.Remove(srv_con);
					this.dic_crash_counter.Remove(srv_con);
				}
			}
		}

		#endregion

		#region public MthodsForTesting

		/// <summary>
		/// Returns true to issue the ticket; only CreateOrUpdate tickets for tracked elements below
		/// the threshold are held back.
		/// </summary>
		public bool CheckCreateTicket(PSSDB.PSDBTicket ticket)
		{
			// Если новый заказ не на создание элемента, то всегда создавать и обновлять
			if (ticket.TicketType != PSSDB.TicketType.Automatic) return true;

			// Проверить ID сервера
			var srv_id = ticket.ServerID;
			// Если информации по ID сервера еще не было, то создавать новый заказ
			if (!this.dic_crash_counter.ContainsKey(srv_id)) return true;

			// The key must be built exactly as in Update (ElementID, "_", ElementName) or no
			// tracked element is ever matched and the ticket always passes.
			var el_id = String.Join("_", ticket.ElementCode, ticket.Name);
			var crash_el = this.dic_crash_counter[srv_id].FirstOrDefault(x => x.ID == el_id);

			// Создавать заказ, если вызыватель ошибки не зарегистрирован или сбой подтвержден нужное количество раз
			return crash_el == null ||
				crash_el.CrashCnt >= this.f_crash_cnt;
		}


		#endregion
	}
}
