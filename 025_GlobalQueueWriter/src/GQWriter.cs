/*
 * Receives byte arrays, deserializes each into a queue alarm or a queue status, and writes it to
 * the database with insert-or-update. Status records also feed a QueueXmlSaver, which keeps
 * per-object queue averages and writes them to an XML file at intervals. When an upload URL is
 * set, each freshly written file is sent by HTTP PUT as multipart form data. One lock covers all
 * of ProcessData, so the saver, the object filter list and the upload are only used by one call at
 * a time. FilterStart must run before data arrives, because it opens the database that ProcessData
 * writes to.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using PS3Intrf;
using PSBase;
using PSServerIntrf;
using PSServerBase;
using PSSDB;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GlobalQueueWriter
{
	/// <summary>
	/// Summary description for GlobalQueueWriter filter.
	/// </summary>
	public class GQWriter : PSTransformFilter
	{
		/// <summary>
		/// Opened in FilterStart; ProcessData dereferences it with no null check.
		/// </summary>
		private SELRABEXDatabase f_db = null;

		[PSObjectConfigField(false)]
		public string SaveXmlPath { get; set; }
		/// <summary>
		/// Minimum number of seconds between XML writes, handed to QueueXmlSaver; 0 allows a write
		/// on every status.
		/// </summary>
		[PSObjectConfigField(false)]
		public int UpdateXmlInterval { get; set; }

		/// <summary>
		/// Object IDs let into the XML, separated by commas or semicolons with spaces stripped;
		/// empty lets every object in.
		/// </summary>
		[PSObjectConfigField(false)]
		public string SaveXmlSap { get; set; }
		/// <summary>
		/// Parsed in UploadQueueXml as url+login+password after spaces are removed; empty disables
		/// the upload.
		/// </summary>
		[PSObjectConfigField(false)]
		public string UploadXmlURL { get; set; }

		/// <summary>
		/// Built lazily on the first status when SaveXmlPath is set, so later changes to the
		/// interval or path don't reach it.
		/// </summary>
		private QueueXmlSaver f_xml_saver = null;
		private object obj = new object();
		/// <summary>
		/// Filled only once, when the saver is built, from SaveXmlSap.
		/// </summary>
		private List<string> f_lst_saps = new List<string>();

		public GQWriter() : base("GQWriter")
        {
		}

		/// <summary>
		/// Processes incoming data on input
		/// </summary>
		/// <returns></returns>
		protected override bool ProcessData(PSData input)
		{
			lock (obj)
			{
				if (!(input.Data is byte[]))
					throw new InvalidOperationException("Входными данными должны быть byte[].");

				using (MemoryStream ms = new MemoryStream((byte[])input.Data))
				{
					BinaryFormatter f = new BinaryFormatter();
					// Types other than the two handled below are dropped without error, and the
					// call still returns true.
					Object o = f.Deserialize(ms);

					if (o is PSDBQueueAlarm)
					{
						PSDBQueueAlarm a = o as PSDBQueueAlarm;
						// Fields are copied into a fresh record from f_db so the write goes
						// through this filter's database.
						PSDBQueueAlarm qa = f_db.QueueAlarms.CreateEntityRecord();

						qa.ID = a.ID;
						qa.Date = a.Date;
						qa.IDObject = a.IDObject;
						qa.NameObject = a.NameObject;
						qa.Region = a.Region;
						qa.Division = a.Division;
						qa.MaxCount = a.MaxCount;
						qa.TimeWait = a.TimeWait;
						qa.CashNo = a.CashNo;
						qa.IsResolved = a.IsResolved;
						qa.ActiveCashesCount = a.ActiveCashesCount;
						qa.WorkCashesCount = a.WorkCashesCount;
						qa.CashesCount = a.CashesCount;
						qa.IsPlayNotification = a.IsPlayNotification;

						qa.InsertOrUpdate();
					}
					else if (o is PSDBQueueStatus)
					{
						PSDBQueueStatus s = o as PSDBQueueStatus;
						// Runs before the database write; its errors are logged inside and
						// swallowed, so the status row is saved even when the XML step fails.
						UpdateQueueXml(s);

						PSDBQueueStatus qs = f_db.QueueStatus.CreateEntityRecord();

						qs.ID = s.ID;
						qs.Date = s.Date;
						qs.IDObject = s.IDObject;
						qs.NameObject = s.NameObject;
						qs.Region = s.Region;
						qs.Division = s.Division;
						qs.CashCount = s.CashCount;
						qs.QueueCount = s.QueueCount;
						qs.CashNo = s.CashNo;
						qs.IsActive = s.IsActive;

						qs.InsertOrUpdate();
					}
				}
				return true;
			}
		}

		private void UpdateQueueXml(PSDBQueueStatus db_queue_status)
		{
			try
			{
				if (string.IsNullOrEmpty(SaveXmlPath))
					return;

				if (f_xml_saver == null)
				{
					// The target directory is created once, just before the saver is built.
					var dir = Path.GetDirectoryName(SaveXmlPath);
					if (!Directory.Exists(dir))
						Directory.CreateDirectory(dir);

					if (!string.IsNullOrEmpty(SaveXmlSap))
						f_lst_saps.AddRange(SaveXmlSap.Replace(" ", "").Split(',', ';'));

					f_xml_saver = new QueueXmlSaver(UpdateXmlInterval, SaveXmlPath);
				}

				// With no filter list every object is tracked; otherwise only the listed IDs are.
				if (f_lst_saps.Count == 0 || f_lst_saps.Contains(db_queue_status.IDObject))
					f_xml_saver.Update(db_queue_status.IDObject, db_queue_status.QueueCount);

				// FileUpdated is true only when Update wrote the file during this call, so each
				// write leads to at most one upload.
				if (!string.IsNullOrEmpty(UploadXmlURL) && f_xml_saver.FileUpdated && File.Exists(SaveXmlPath))
					UploadQueueXml();
			} catch (Exception e)
			{
				LogError("UpdateStatusXml : " + e.Message);
			}
		}

		private void UploadQueueXml()
		{
			try
			{
				if (string.IsNullOrEmpty(UploadXmlURL))
					return;

				//Server upload URL
				string url = "";
				string login = "";
				string pass = "";

				// For example "U + L + P" becomes U, L and P. Parts after the third are ignored,
				// and a single part means no credentials.
				string[] login_param = UploadXmlURL.Replace(" ", "").Split('+');
				int i = 0;
				foreach (var param in login_param)
				{
					switch (i)
					{
						case 0:
							url = login_param[i];
							break;
						case 1:
							login = login_param[i];
							break;
						case 2:
							pass = login_param[i];
							break;
						default:
							break;
					}
					i++;
				}

				// Basic authentication is sent when either the login or the password is non-empty.
				bool use_auth = (!string.IsNullOrEmpty(login) || !string.IsNullOrEmpty(pass));

				var bytes = File.ReadAllBytes(SaveXmlPath);
				string fileName = Path.GetFileName(SaveXmlPath);

				// This setting is process-wide and applies to every later connection, not just
				// this upload.
				System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

				// Generate post objects
				string boundary = "------------------------" + DateTime.Now.Ticks.ToString("x");
					// A new client is created and disposed on each upload.
					using (HttpClient client = new HttpClient())
					{
						using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod("PUT"), url))
						{
							if (use_auth)
							{
								//Authorization: Basic base64(username:password)
								var authenticationBytes = System.Text.Encoding.ASCII.GetBytes(string.Format("{0}:{1}", login, pass));

								var headerValue = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(authenticationBytes));
								client.DefaultRequestHeaders.Authorization = headerValue;
							}

							client.DefaultRequestHeaders.Add("Connection", "Keep-Alive");

							MultipartFormDataContent form = new MultipartFormDataContent(boundary);
							// The default Content-Type is removed and rebuilt as
							// multipart/form-data carrying the same boundary.
							form.Headers.Remove("Content-Type");
							form.Headers.Add("Content-Type",
								"multipart/form-data; boundary=" + boundary);

							var fileContent = new ByteArrayContent(bytes);
							// The default headers are cleared so the part carries only this
							// disposition and an octet-stream type.
							fileContent.Headers.Clear();
							fileContent.Headers.Add("Content-Disposition", "form-data; name=\"file\"; " +
								"filename=\"" + fileName + "\"");
							fileContent.Headers.Add("Content-Type", "application/octet-stream");
							form.Add(fileContent, "file", fileName);

							req.Content = form;

							// Blocks until the reply arrives; network errors surface wrapped in an
							// AggregateException and are caught below.
							HttpResponseMessage response = client.SendAsync(req).Result;

							// A failed status is only logged; nothing is retried until the next
							// write.
							if (!response.IsSuccessStatusCode)
							{
								LogError(string.Format("UploadQueueXml : Код ответа сервера '{0}'", response.StatusCode));
							}
						}
					}
			}
			catch (AggregateException ex)
			{
				// Each inner exception is logged on its own line.
				foreach (var inner in ex.InnerExceptions)
				{
					LogError("UploadQueueXml aex: " + inner.Message);
				}
			}
			catch (Exception ex)
			{
				LogError("UploadQueueXml ex: " + ex.Message);
			}
		}

		/// <summary>
		/// Filter loop termination request notification.
		/// </summary>
		protected override void FilterAskStop()
		{
		}

		/// <summary>
		/// Filter execution start notification.
		/// </summary>
		/// <returns></returns>
		protected override void FilterStart()
		{
			// The database is opened at the start: the server makes its graph's filters before it has a data provider.
			if (f_db == null) f_db = PSStatic.GetDatabase(false);
		}

		/// <summary>
		/// Filter execution termination notification.
		/// </summary>
		protected override void FilterStop()
		{
		}
	}
}
