using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace SELRABEX {
	/// <summary>
	/// Параметры события, связанного
	/// с работой видеодрайвера.
	/// </summary>
	public class PSVEventArgs : EventArgs {
		private PSVDriver f_driver;
		private Control f_ctrl;
		private object f_camera;
		private object f_archive;

		/// <summary>
		/// Драйвер видеоконтрола.
		/// </summary>
		public PSVDriver Driver { get { return f_driver; } }
		/// <summary>
		/// Контрол, для которого определено событие.
		/// </summary>
		public Control Control { get { return f_ctrl; } }
		/// <summary>
		/// Камера, для которой определено событие.
		/// </summary>
		public object Camera { get { return f_camera; } }
		/// <summary>
		/// Архив, для которого определено событие.
		/// </summary>
		public object Archive { get { return f_archive; } }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="ctrl">Контрол видеодрайвераl</param>
		/// <param name="camera">Камера видеодрайвера (T:GKArchive.GKCamera).</param>
		/// <param name="archive">Архив видеодрайвера (T:GKArchive.GKArchive).</param>
		public PSVEventArgs(PSVDriver driver, Control ctrl, object camera, object archive) {
			f_driver = driver;
			f_ctrl = ctrl;
			f_camera = camera;
			f_archive = archive;
		}
	};

	/// <summary>
	/// Параметры события, связанного с изменением
	/// времени архивного видеодрайвера.
	/// </summary>
	public class PSVPositionEventArgs : PSVEventArgs {
		private DateTime f_pos;

		/// <summary>
		/// Текущая позиция архива.
		/// </summary>
		public DateTime Position { get { return f_pos; } }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="ctrl">Контрол видеодрайвераl</param>
		/// <param name="camera">Камера видеодрайвера (T:GKArchive.GKCamera).</param>
		/// <param name="archive">Архив видеодрайвера (T:GKArchive.GKArchive).</param>
		/// <param name="pos">Текущая позиция видеоархива.</param>
		public PSVPositionEventArgs(PSVDriver driver, Control ctrl, object camera, object archive, DateTime pos)
			: base(driver, ctrl, camera, archive) {
			f_pos = pos;
		}
	}

	/// <summary>
	/// Тип события в видеодрайвере.
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void PSVEventHandler(object sender, PSVEventArgs args);
	public delegate void PSVPositionHandler(object sender, PSVPositionEventArgs args);

	/// <summary>
	/// Базовый видеодрайвер.
	/// </summary>
	public abstract class PSVDriver {

		/// <summary>
		/// Создать новый видеоконтрол.
		/// </summary>
		/// <returns></returns>
		public abstract Control CreateControl();

		#region Перечисление камер и видеоархивов.

		/// <summary>
		/// Список камер.
		/// </summary>
		public abstract IEnumerable<object> Cameras { get; }
		/// <summary>
		/// Список видеоархивов.
		/// </summary>
		public abstract IEnumerable<object> Archives { get; }

		#endregion

		#region Фабрика видеодрайверов.

		/// <summary>
		/// Shared by all drivers in the process. The two maps are read and written only while
		/// holding this lock.
		/// </summary>
		private static object f_driver_lock_obj = new object();
		private static Dictionary<string, DriverEntry> f_driver_dll_map = new Dictionary<string, DriverEntry>();
		private static Dictionary<Guid, DriverEntry> f_driver_id_map = new Dictionary<Guid, DriverEntry>();

		/// <summary>
		/// One record per loaded library. Either driver field may be null, but not both once the
		/// entry is cached.
		/// </summary>
		private class DriverEntry {
			public string f_dll_name;
			public PSVLiveVideo f_live_drv;
			public PSVArchiveVideo f_archive_drv;
			public Guid f_drv_id = Guid.Empty;
		}

		/// <summary>
		/// Загрузка видеодрайвера из сборки.
		/// </summary>
		/// <param name="ass">Сборка, из которой выполняется загрузка.</param>
		/// <param name="lv_driver">Выделенный из сборки видеодрайвер видеоконтрола.</param>
		/// <param name="av_driver">Выделенный из сборки видеодрайвер видеоархива.</param>
		/// <returns>true - в сборке имеется видеодрайвер хотя бы одного типа.</returns>
		public static bool LoadFromAssembly(Assembly ass, out PSVLiveVideo lv_driver, out PSVArchiveVideo av_driver) {
			lv_driver = null;
			av_driver = null;
			Type[] all_types = null;
			try {
				// GetTypes throws if any type in the library fails to load. The loader messages
				// are collected one per line so the thrown message says which dependency failed.
				all_types = ass.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				StringWriter sw = new StringWriter();
				foreach (Exception le in e.LoaderExceptions) {
					sw.WriteLine("{0}: {1}", le.GetType(), le.Message);
				}
				// A plain Exception is thrown here, not EPSV, so callers catching only EPSV will
				// not see load failures.
				throw new Exception(sw.ToString());
			}
			foreach (Type drv_cls in all_types) {
				// IsSubclassOf is false for the base class itself, so only derived types count.
				// Abstract subclasses are included, and Activator.CreateInstance then throws on
				// them. Each concrete subclass needs a public parameterless constructor.
				if (drv_cls.IsSubclassOf(typeof(PSVLiveVideo))) {
					// At most one subclass of each kind is allowed per library, because the cache
					// holds exactly one live and one archive driver per DLL.
					if (lv_driver != null) {
						throw new EPSV("В сборке имеется более одного потомка VMVLiveVideo!");
					}
					lv_driver = (PSVLiveVideo)Activator.CreateInstance(drv_cls);
				}
				// A type is checked against both bases independently, so a type deriving from both
				// would fill both slots.
				if (drv_cls.IsSubclassOf(typeof(PSVArchiveVideo))) {
					if (av_driver != null) {
						throw new EPSV("В сборке имеется более одного потомка VMVArchiveVideo!");
					}
					av_driver = (PSVArchiveVideo)Activator.CreateInstance(drv_cls);
				}
			}
			// Returns true if at least one kind was found. The out parameter for a missing kind
			// stays null.
			return (lv_driver != null) || (av_driver != null);
		}

		/// <summary>
		/// Загрузка видеодрайвера из библиотеки.
		/// </summary>
		/// <param name="path">Полный путь к библиотеке видеодрайвера.</param>
		/// <param name="lv_driver">Выделенный из сборки видеодрайвер видеоконтрола.</param>
		/// <param name="av_driver">Выделенный из сборки видеодрайвер видеоархива.</param>
		/// <returns>true - в сборке имеется видеодрайвер хотя бы одного типа.</returns>
		public static bool LoadFromAssembly(string path, out PSVLiveVideo lv_driver, out PSVArchiveVideo av_driver) {
			// Assembly.LoadFile loads by exact path. Passing the same relative path from a
			// different current directory resolves to a different file.
			return LoadFromAssembly(Assembly.LoadFile(Path.GetFullPath(path)), out lv_driver, out av_driver);
		}

		/// <summary>
		/// Получить активный видеодрайвер из DLL видеодрайвера и типа.
		/// </summary>
		/// <param name="dll_name">Библиотека видеодрайвера.</param>
		/// <param name="src_type">Запрашиваемый тип видеодрайвера.</param>
		/// <returns>Загруженный видеодрайвер.</returns>
		public static PSVDriver GetDriver(string dll_name, PSVSourceType src_type) {
			// This throws NullReferenceException on a null name.
			dll_name = dll_name.ToUpper();
			DriverEntry entry;
			PSVDriver drv = null;
			// One static lock guards both maps, so loading a slow library blocks every other
			// GetDriver call until it finishes.
			lock (f_driver_lock_obj) {
				// The cache key is the upper-cased name as passed, so "a.dll" and "A.DLL" share
				// one entry, but a relative and a full path to the same file load it twice.
				if (!f_driver_dll_map.TryGetValue(dll_name, out entry)) {
					entry = new DriverEntry();
					// The DLL is loaded only on a cache miss. If loading throws, nothing is
					// stored, so the next call with the same name tries the load again.
					if (!LoadFromAssembly(dll_name, out entry.f_live_drv, out entry.f_archive_drv)) {
						throw new EPSV("В сборке {0} не обнаружено классов видеодрайвера!", dll_name);
					}
					// When a library has both driver kinds, they must report the same DriverID.
					// Otherwise the id map could not point one Guid at both.
					if ((entry.f_live_drv != null) && (entry.f_archive_drv != null)
							&& (entry.f_live_drv.DriverID != entry.f_archive_drv.DriverID)) {
						throw new EPSV("В сборке {0} различные идентификаторы разных типов видеодрайверов!", dll_name);
					}
					entry.f_dll_name = dll_name;
					// The archive driver's id takes precedence. This is only a choice when one
					// kind is null, because the check above already forced the two ids to match.
					entry.f_drv_id = (entry.f_archive_drv != null) ? entry.f_archive_drv.DriverID : entry.f_live_drv.DriverID;
					f_driver_dll_map[dll_name] = entry;
					// A second library reporting an existing id overwrites the id map entry. The
					// old entry is still reachable through its DLL name.
					f_driver_id_map[entry.f_drv_id] = entry;
				}
				switch (src_type) {
					case PSVSourceType.LiveVideo:
						drv = entry.f_live_drv;
						break;
					case PSVSourceType.Archive:
						drv = entry.f_archive_drv;
						break;
					default:
						throw new EPSV("Неизвестный тип видеодрайвера {0}!", src_type);
				}
			}
			// This check runs outside the lock because drv is a local. A cached entry that lacks
			// the requested kind throws here on every call, and it is never reloaded.
			if (drv == null) {
				throw new EPSV("Не найден видеодрайвер типа {0}.", src_type);
			}
			return drv;
		}

		/// <summary>
		/// Получить активный видеодрайвер из идентификатора и типа.
		/// </summary>
		/// <param name="id">Идентификатор активного видеодрайвера.</param>
		/// <param name="src_type">Запрашиваемый тип видеодрайвера.</param>
		/// <returns>Загруженный видеодрайвер.</returns>
		public static PSVDriver GetDriver(Guid id, PSVSourceType src_type) {
			PSVDriver drv = null;
			lock (f_driver_lock_obj) {
				DriverEntry entry;
				// An unknown id is not an error inside the lock. It falls through with drv null
				// and is reported as "not found" below, so only cached ids are found here and
				// nothing is loaded.
				if (f_driver_id_map.TryGetValue(id, out entry)) {
					switch (src_type) {
						case PSVSourceType.LiveVideo:
							drv = entry.f_live_drv;
							break;
						case PSVSourceType.Archive:
							drv = entry.f_archive_drv;
							break;
						default:
							throw new EPSV("Неизвестный тип видеодрайвера {0}!", src_type);
					}
				}
			}
			if (drv == null) {
				throw new EPSV("Не найден видеодрайвер {0}[{1}]", id, src_type);
			}
			return drv;
		}

		/// <summary>
		/// Видеодрайвер видеоконтролов из DLL видеодрайвера.
		/// </summary>
		/// <param name="dll_name">Библиотека видеодрайвера.</param>
		/// <returns>Загруженный видеодрайвер.</returns>
		public static PSVLiveVideo GetLiveVideoDriver(string dll_name) {
			// The cast holds only if the live slot contains a PSVLiveVideo, which LoadFromAssembly
			// guarantees.
			return (PSVLiveVideo)GetDriver(dll_name, PSVSourceType.LiveVideo);
		}

		/// <summary>
		/// Видеодрайвер видеоархивов из DLL видеодрайвера.
		/// </summary>
		/// <param name="dll_name">Библиотека видеодрайвера.</param>
		/// <returns>Загруженный видеодрайвер.</returns>
		public static PSVArchiveVideo GetArchiveVideoDriver(string dll_name) {
			return (PSVArchiveVideo)GetDriver(dll_name, PSVSourceType.Archive);
		}

		#endregion

		#region Обработчики событий подключения и отключения.

		/// <summary>
		/// [Событие] Драйвер подключил его.
		/// </summary>
		public event PSVEventHandler OnConnect;
		/// <summary>
		/// [Событие] Драйвер отключил его.
		/// </summary>
		public event PSVEventHandler OnDisconnect;

		/// <summary>
		/// Обёртка для подключения СОБЫТИЯ.
		/// Если драйвер переопределяет ее, то
		/// отправить событие нужно вручную в
		/// положении, определяемом драйвером.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="camera"></param>
		/// <param name="archive"></param>
		protected virtual void RaiseOnConnect(Control c, object camera, object archive) {
			// Checking the field and then invoking it is not atomic. A handler removed on another
			// thread between the two steps can make this call null.
			if (OnConnect != null) {
				OnConnect(this, new PSVEventArgs(this, c, camera, archive));
			}
		}
		/// <summary>
		/// Обёртка для отключения СОБЫТИЯ.
		/// Если драйвер переопределяет ее, то
		/// отправить событие нужно вручную в
		/// положении, определяемом драйвером.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="camera"></param>
		/// <param name="archive"></param>
		protected virtual void RaiseOnDisconnect(Control c, object camera, object archive) {
			if (OnDisconnect != null) {
				OnDisconnect(this, new PSVEventArgs(this, c, camera, archive));
			}
		}
		/// <summary>
		/// Сообщить драйверу, что размонтирование видеоконтрола будет вызвано
		/// вручную или локным программным образом.
		/// </summary>
		/// <param name="c">Контрол.</param>
		public virtual void BeforeControlClose(Control c) {
		}
		#endregion

		/// <summary>
		/// Идентификатор драйвера.
		/// </summary>
		public Guid DriverID { get { return f_driver_id; } }
		/// <summary>
		/// Имя драйвера.
		/// </summary>
		public string DriverName { get { return f_driver_name; } }
		/// <summary>
		/// Тип драйвера.
		/// </summary>
		public abstract PSVSourceType SourceType { get; }
		/// <summary>
		/// Драйвер реализует наложение элементов управления на видеокартинку.
		/// </summary>
		public virtual bool HasVideoControls { get { return false; } }

		private Guid f_driver_id;
		private string f_driver_name;

		/// <summary>
		/// Главный конструктор.
		/// </summary>
		/// <param name="driver_id">Идентификатор драйвера.</param>
		/// <param name="driver_name">Имя драйвера.</param>
		public PSVDriver(Guid driver_id, string driver_name) {
			f_driver_id = driver_id;
			f_driver_name = driver_name;
		}
	}

	/// <summary>
	/// Ошибка, генерируемая ветками SELRABEX.
	/// </summary>
	public class EPSVDriver : EPSV {
		private PSVDriver f_driver;
		private Exception f_source_exception;

		/// <summary>
		/// Драйвер SELRABEX.
		/// </summary>
		public PSVDriver Driver { get { return f_driver; } }
		/// <summary>
		/// Исходная ошибка.
		/// </summary>
		public bool HasSourceException { get { return f_source_exception != null; } }
		/// <summary>
		/// Исходная ошибка.
		/// </summary>
		public Exception SourceException { get { return f_source_exception; } }

		/// <summary>
		/// Создать ошибку системы SELRABEX.
		/// </summary>
		/// <param name="format">Сообщение об ошибке.</param>
		/// <param name="args">Параметры форматирования.</param>
		public EPSVDriver(PSVDriver driver, string format, params object[] args)
			: base(string.Format(format, args)) {
			f_driver = driver;
		}

		/// <summary>
		/// Создать ошибку системы SELRABEX.
		/// </summary>
		/// <param name="se">Исключение, приведшее к генерации этого исключения.</param>
		public EPSVDriver(PSVDriver driver, Exception se)
			: base(string.Format("Ошибка: {0}.", se.Message)) {
			f_driver = driver;
			f_source_exception = se;
		}

		/// <summary>
		/// Создать ошибку системы SELRABEX.
		/// </summary>
		/// <param name="format">Сообщение об ошибке.</param>
		/// <param name="args">Параметры форматирования.</param>
		/// <param name="se">Исключение, приведшее к генерации этого исключения.</param>
		public EPSVDriver(PSVDriver driver, Exception se, string format, params object[] args)
			: base(string.Format(format, args)) {
			f_driver = driver;
			f_source_exception = se;
		}
	}

	/// <summary>
	/// Драйвер использует возможность вывода
	/// накладываемого объекта на видеоконтрол.
	/// </summary>
	public interface IOverlaySupport {
		/// <summary>
		/// Доступна возможность работы с наложениями.
		/// </summary>
		bool IsOverlaySupported { get; }
		/// <summary>
		/// Получение размеров наложения.
		/// </summary>
		/// <param name="control">Контрол, для которого запрашивается размер наложения.</param>
		/// <returns>Максимальный размер наложения.</returns>
		Size GetOverlayMaxSize(Control control);
		/// <summary>
		/// Установка растра накладывания.
		/// </summary>
		/// <param name="location">Положение наложения на контроле.</param>
		/// <param name="overlay">Битовая карта наложения.</param>
		void SetOverLay(Control control, Point location, Image overlay);
		/// <summary>
		/// Убрать наложение с поверхности вывода.
		/// </summary>
		void ClearOverlay(Control control);
	}

	/// <summary>
	/// Драйвер реализует сохранение и загрузку состояния видеоконтрола.
	/// </summary>
	public interface IVideoState {
		/// <summary>
		/// Сохранить текущее состояние видеоконтролов.
		/// </summary>
		void SaveVideoState();
		/// <summary>
		/// Загрузить предыдущее состояние видеоконторлов.
		/// </summary>
		void LoadVideoState();
	}

	/// <summary>
	/// Тип данных, с которым работает видеодрайвер.
	/// </summary>
	public enum PSVSourceType {
		/// <summary>
		/// LiveVideo.
		/// </summary>
		LiveVideo = 0,
		/// <summary>
		/// Archive.
		/// </summary>
		Archive = 1,
	}
}
