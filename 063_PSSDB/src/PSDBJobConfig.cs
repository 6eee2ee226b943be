/*
 * Stores a named job configuration whose settings are kept as XML text in Source, with flags for
 * active and default. XMLSource parses that text again on each read, so edits to a returned
 * XDocument reach Source only when written back. SetConfigProperty does that write-back by editing
 * one element and serializing the root again.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB {
	[DMRecord("job_config", "Конфигурации настроек")]
	public class PSDBJobConfig : PSDBGUIDRecord {
		/// <summary>
		/// Схема
		/// </summary>
		[DMDataField("shema", "Схема", length: 32)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String Shema { get; set; }

		/// <summary>
		/// Название задачи
		/// </summary>
		[DMDataField("name", "Название задачи", length: 32)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String Name { get; set; }
		/// <summary>
		/// Файл содержаший данные сонфигурации
		/// </summary>
		[DMDataField("source", "Файл данных", allow_nulls: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public String Source { get; set; }

		public XDocument XMLSource {
			get {
				// Null, empty or malformed Source all give null, because every parse exception is
				// caught.
				try {
					return XDocument.Parse(Source);
				}
				catch {
					return null;
				}
			}
			set {
				Source = value == null ? null : value.ToString();
			}
		}

		/// <summary>
		/// флаг активности конфигурации
		/// </summary>
		[DMDataField("is_active", "Активна")]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public Boolean IsActive { get; set; }

		/// <summary>
		/// Флаг конфигурации по-умолчанию
		/// </summary>
		[DMDataField("is_def", "Исходная")]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public Boolean IsDefault { get; set; }

		public PSDBJobConfig(EntityRecord<PSDBJobConfig> wrapper)
			: base(wrapper) {
		}

		/// <summary>
		/// устанавливает значение настроек конфигурации
		/// </summary>
		/// <param name="name">имя настройки</param>
		/// <param name="val">значение</param>
		public void SetConfigProperty(String name, String val) {

			XElement root = this.XMLSource.Root;

			// Only elements that have xid, name and par_type attributes count as settings. The
			// match is on the element's tag name, not its name attribute, and when nothing
			// matches, Source is left unchanged.
			XElement el =  root.Descendants()
				.Where(a => a.Attribute("xid") != null && a.Attribute("name") !=null && a.Attribute("par_type") != null)
				.FirstOrDefault(i=> i.Name == name);

			if (el != null) {
				el.Value = val;
				Source = root.ToString();
			}
		}

		public override String ToString() {
			return Name;
		}
	}
}
