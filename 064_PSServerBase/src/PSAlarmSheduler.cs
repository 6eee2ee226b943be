using System;

using PSServerIntrf;

namespace PSServerBase
{
	public sealed class PSAlarmSheduler : IPSSheduler
	{
		/// <summary>
		/// гарантированный период срабатывания
		/// </summary>
		public static readonly TimeSpan CHECK_PERIOD = TimeSpan.FromMinutes(1);

		/// <summary>
		/// Время в рамках суток, в это время должен сработать обработчик.
		/// По умолчанию - начало.
		/// </summary>
		public TimeSpan Time { get; set; }  

		/// <summary>
		///  Создание шедуллера сработавшего в начале указанного дня
		/// </summary>
		public PSAlarmSheduler() { }

		/// <summary>
		/// Время в рамках суток, в это время должен сработать обработчик.
		/// отсчет от начала суток.
		/// </summary>
		/// <param name="time"></param>
		public PSAlarmSheduler(TimeSpan time)
		{
			// Negative offsets are rejected; values of a day or more are not, and move the window
			// past dt's day.
			if(time < TimeSpan.Zero)
				throw new ArgumentOutOfRangeException("time");

			Time = time;
		}

		/// <summary>
		/// Проверка на необходимость запуска.
		///    Cработает почти асинхронным таймером.
		///    таймер нужен потому что нет гарантий, что о 
		///    системных изменениях в часовом поясе 
		///    будет обработано включением этого флага для запуска/обновления джоба планировщика
		/// 
		/// Последнее выполнение НЕ учитывается. Если время наступило - джоб запустившийся последним
		///  раньше этого времени не успел выполнится из за дедлока - он выпонится сейчас!
		/// </summary>
		/// <returns></returns>
		public bool CheckInTime(DateTime dt, DateTime last_job_start, DateTime last_job_finished)
		{
			// Window is [start, start + CHECK_PERIOD], e.g. Time 02:30 gives 02:30 to 02:31 of
			// dt's day.
			DateTime start = dt.Date + Time;
			DateTime finish = start + CHECK_PERIOD;

			if(dt < start || dt > finish)
				return false;

			// A job already started inside today's window blocks a second run; only the start time
			// counts, the finish time is not checked.
			if(last_job_start >= start && last_job_start <= finish)
				return false;

			return dt >= start && dt <= finish;
		}
	}
}
