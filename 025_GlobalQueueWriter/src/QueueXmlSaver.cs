/*
 * Keeps, for each object ID, the queue counts received since the last write and the time of its
 * latest update. On Update it writes them to an XML file once at least the interval has passed
 * since the previous write. Each write replaces an active object's samples with their average,
 * which then carries into the next period. Objects not updated for more than ten minutes are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GlobalQueueWriter
{
	public class QueueXmlSaver
	{
		/// <summary>
		/// Minutes without an update after which Save drops an object.
		/// </summary>
		private const int CONST_NOACTIVE_MAX = 10;

		private Dictionary<string, List<double>> f_dic = new Dictionary<string, List<double>>();
		private Dictionary<string, DateTime> f_dic_dates = new Dictionary<string, DateTime>();

		private int f_interval = 0;
		private string f_file_path = "";
		/// <summary>
		/// Starts at construction, so the first write can come no sooner than one interval after
		/// the saver is created.
		/// </summary>
		private DateTime f_last_update = DateTime.Now;

		public bool FileUpdated { get; private set; }

		public QueueXmlSaver(int min_interval, string save_path)
		{
			f_interval = min_interval;
			f_file_path = save_path;
		}

		public void Update(string sap, int queue_cnt)
		{
			// Reset on each call so the flag describes only this call.
			FileUpdated = false;

			if (!f_dic_dates.ContainsKey(sap))
				f_dic_dates.Add(sap, DateTime.Now);
			else
				f_dic_dates[sap] = DateTime.Now;

			if (!f_dic.ContainsKey(sap))
				f_dic.Add(sap, new List<double> { queue_cnt });
			else
				f_dic[sap].Add(queue_cnt);

			if ((DateTime.Now - f_last_update).TotalSeconds >= f_interval)
			{
				try
				{
					Save();
				}
				catch (Exception e)
				{
					throw e;
				}
				finally
				{
					// The timer resets even when Save throws, so a failed write is not retried
					// until a full interval has passed.
					f_last_update = DateTime.Now;
				}
			}
		}

		private void Save()
		{
			XElement xelement = new XElement("Venues", new XAttribute("timestamp", UnixTimeStampUTC()));
			double avg = 0;
			foreach (var item in f_dic_dates.ToArray())
			{
				var sap = item.Key;
				// The array copy lets entries be removed while looping.
				if ((DateTime.Now - item.Value).TotalMinutes > CONST_NOACTIVE_MAX)
				{
					f_dic.Remove(sap);
					f_dic_dates.Remove(sap);
					continue;
				}

				// For example, samples 4 and 6 average to 5 and the list becomes [5]; adding 8
				// later gives 6.5 at the next write.
				avg = f_dic[sap].Average();
				f_dic[sap].Clear();
				f_dic[sap].Add(avg);

				XElement xitem = new XElement("venue",
					new XAttribute("id", sap),
					new XElement("queue", avg.ToString("F1")));

				xelement.Add(xitem);
			}

			XDocument xdoc = new XDocument(xelement);
			xdoc.Save(f_file_path);
			FileUpdated = true;
		}

		private int UnixTimeStampUTC()
		{
			DateTime currentTime = DateTime.Now;
			DateTime zuluTime = currentTime.ToUniversalTime();
			DateTime unixEpoch = new DateTime(1970, 1, 1);
			// Seconds since 1970-01-01 in UTC, truncated to an Int32.
			return (Int32)(zuluTime.Subtract(unixEpoch)).TotalSeconds;
		}
	}
}
