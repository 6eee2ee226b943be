using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace SOLLERO
{
	/// <summary>
	/// Структура информации о стандартной роли.
	/// </summary>
	public struct PSACStdRoleInfo
	{
		/// <summary>
		/// Стандартная роль.
		/// </summary>
		public PSACStdRole Role;
		/// <summary>
		/// Идентификатор роли.
		/// </summary>
		public int ID;
		/// <summary>
		/// Наименование роли.
		/// </summary>
		public string Name;

		/// <summary>
		/// Создает структуру информацию о стандартной роли.
		/// </summary>
		/// <param name="role">Стандартная роль.</param>
		/// <param name="id">Идентификатор роли.</param>
		/// <param name="name">Наименование роли</param>
		public PSACStdRoleInfo(PSACStdRole role, int id, string name)
		{
			this.Role = role;
			this.ID = id;
			this.Name = name;
		} // PSACStdRoleInfo
	} // PSACStdRoleInfo

	/// <summary>
	/// Класс роли пользователя.
	/// </summary>
	[Serializable()]
	public sealed class PSACRole : IEnumerable<PSACRight>
	{
		/// <summary>
		/// Словарь связей стандартных ролей и информации о них.
		/// </summary>
		private static Dictionary<PSACStdRole, PSACStdRoleInfo> f_std_roles_info;

		/// <summary>
		/// Список прав роли.
		/// </summary>
		private List<PSACRight> f_rights;
		/// <summary>
		/// Поле ID.
		/// </summary>
		private int f_id;
		/// <summary>
		/// Поле Name.
		/// </summary>
		private string f_name;

		/// <summary>
		/// Инициализация статической части.
		/// </summary>
		static PSACRole()
		{
			f_std_roles_info = new Dictionary<PSACStdRole, PSACStdRoleInfo>();
			f_std_roles_info[PSACStdRole.Administrator] = new PSACStdRoleInfo(PSACStdRole.Administrator, 1, "Администратор");
			f_std_roles_info[PSACStdRole.Analitik] = new PSACStdRoleInfo(PSACStdRole.Analitik, 2, "Аналитик");
			f_std_roles_info[PSACStdRole.Operator] = new PSACStdRoleInfo(PSACStdRole.Operator, 3, "Оператор");
		} // static PSACRole

		/// <summary>
		/// Менеджер ролей, к которому принадлежит роль. null, если менеджер отсутствует.
		/// </summary>
		public PSACRoleManager RoleManager { get; internal set; }

		/// <summary>
		/// Уникальный идентификатор роли.
		/// </summary>
		public int ID
		{
			get { return f_id; }
			set
			{
				CheckWritable();
				if (f_id == value) return;
				if (value <= 0) throw new ArgumentOutOfRangeException("value", "Идентификатор должен быть положительным числом.");
				var old_value = f_id;
				f_id = value;
				if (this.RoleManager != null)
				{
					try { this.RoleManager.CheckItem(this); }
					catch { f_id = old_value; throw; }
					// Ключ в словаре менеджера переводится со старого идентификатора на новый.
					f_id = old_value;
					this.RoleManager.ChangeItemKey(this, value);
					f_id = value;
				} // if
			} // set
		} // ID
		/// <summary>
		/// Наименование роли.
		/// </summary>
		public string Name
		{
			get { return f_name; }
			set
			{
				CheckWritable();
				if (f_name == value) return;
				if (string.IsNullOrWhiteSpace(value)) throw new ArgumentOutOfRangeException("value", "Наименование роли не может быть пустой строкой.");
				var old_value = f_name;
				f_name = value;
				if (this.RoleManager != null)
				{
					try { this.RoleManager.CheckItem(this); }
					catch { f_name = old_value; throw; }
				} // if
			} // set
		} // Name

		/// <summary>
		/// Свойство "Показывать вкладку \"Видео\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Видео\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		[PSACRightStd(PSACStdRole.Operator)]
		public PSACShownRight ShowVideoTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Поиск чеков\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Поиск чеков\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		[PSACRightStd(PSACStdRole.Operator)]
		public PSACShownRight ShowSearchTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Статистика\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Статистика\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		[PSACRightStd(PSACStdRole.Operator)]
		public PSACShownRight ShowStatTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Нарушения\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Нарушения\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		[PSACRightStd(PSACStdRole.Operator)]
		public PSACShownRight ShowViolationTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Отчеты\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Отчеты\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		public PSACShownRight ShowReportsTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Аналитика\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Аналитика\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		public PSACShownRight ShowAnaliticsTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Мониторинг\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Мониторинг\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		public PSACShownRight ShowMonitoringTab { get; private set; }
		/// <summary>
		/// Свойство "Показывать вкладку \"Администрирование\"" роли пользователя.
		/// </summary>
		[PSACRight("Показывать вкладку \"Администрирование\"")]
		[PSACRightStd(PSACStdRole.Administrator)]
		public PSACShownRight ShowAdministrationTab { get; private set; }

		/// <summary>
		/// Свойство "Форма фильтра в поиске чеков" роли пользователя.
		/// </summary>
		[PSACRight("Формы фильтров в поиске чеков")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]		
		[PSACRightStd(PSACStdRole.Operator, PSACRightTypes.Read | PSACRightTypes.Execute)]
		public PSACFilterFormRight SearchFilterForm { get; private set; }
		/// <summary>
		/// Свойство "Форма фильтра в статистике" роли пользователя.
		/// </summary>
		[PSACRight("Формы фильтров в статистике")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik)]
		[PSACRightStd(PSACStdRole.Operator, PSACRightTypes.Read | PSACRightTypes.Execute)]
		public PSACFilterFormRight StatFilterForm { get; private set; }

		/// <summary>
		/// Свойство "Нарушения" роли пользователя.
		/// </summary>
		[PSACRight("Нарушения")]
		[PSACRightStd(PSACStdRole.Administrator)]
		[PSACRightStd(PSACStdRole.Analitik, PSACRightTypes.Read | PSACRightTypes.Write | PSACRightTypes.Create | PSACRightTypes.Approve)]
		[PSACRightStd(PSACStdRole.Operator, PSACRightTypes.Read | PSACRightTypes.Create | PSACRightTypes.Approve)]
		public PSACViolationRight Violation { get; private set; }

		/// <summary>
		/// Свойство "Анализ лога действий пользователя" роли пользователя.
		/// </summary>
		[PSACRight("Анализ лога действий пользователя")]
		[PSACRightStd(PSACStdRole.Administrator)]
		public PSACExecuteRight SearchActivityLog { get; private set; }

		/// <summary>
		/// Свойство "Действия с раскладками" роли пользователя.
		/// </summary>
		[PSACRight("Декйствия с раскладками")]
		[PSACRightStd(PSACStdRole.Administrator)]
		public PSACLayoutRight Layout { get; private set; }

		/// <summary>
		/// Роль может быть изменена.
		/// </summary>
		[NonSerialized()]
		private bool f_wrtable = true;
		/// <summary>
		/// Может ли роль быть изменена.
		/// </summary>
		public bool IsWritable { get { return f_wrtable; } }

		/// <summary>
		/// Создает изменяемую роль. Обычно используется для инициализации шаблонов ролей.
		/// </summary>
		/// <param name="id">Идентификатор роли.</param>
		/// <param name="name">Наименование роли.</param>
		public PSACRole(int id, string name)
		{
			this.ID = id;
			this.Name = name;
			var properties = typeof(PSACRole).GetProperties();
			f_rights = new List<PSACRight>(properties.Length);
			foreach (var i in properties)
			{
				var attr = i.GetCustomAttribute<PSACRightAttribute>();
				if (attr == null) continue;
				var right = (PSACRight)Activator.CreateInstance(i.PropertyType, new object[] { attr.Name, this });
				i.SetValue(this, right);
				f_rights.Add(right);
			} // foreach
		} // PSACRole
		
		/// <summary>
		/// Выполняет перевод роли в режим "Защищена от записи". В этом режиме изменять какие-либо свойства нельзя.
		/// </summary>		
		public void MakeReadOnly()
		{
			f_wrtable = false;
		} // MakeReadOnly

		/// <summary>
		/// Создает изменяемую стандартную роль.		
		/// </summary>
		/// <param name="std_role">Идентификатор стандартной роли.</param>
		/// <returns>Созданна роль пользователя.</returns>
		public static PSACRole CreateStdRole(PSACStdRole std_role)
		{
			PSACStdRoleInfo role_info;
			if (!f_std_roles_info.TryGetValue(std_role, out role_info)) throw new ArgumentOutOfRangeException("std_role");
			var role = new PSACRole(role_info.ID, role_info.Name);
			foreach (var p in typeof(PSACRole).GetProperties())
			{
				if (p.GetCustomAttribute<PSACRightAttribute>() == null) continue;
				var task = (PSACRight)p.GetValue(role);
				foreach (var r in p.GetCustomAttributes<PSACRightStdAttribute>())
					if (r.StdRole == std_role) task.Flags = r.Flags;
			} // foreach .. foreach
			role.MakeReadOnly();
			return role;
		} // CreateStdRole
		/// <summary>
		/// Создает и возвращает массив всех созданных стандартных ролей.
		/// </summary>
		/// <returns>Массив всех созданных стандартных ролей.</returns>
		public static PSACRole[] CreateStdRoles()
		{
			var list = new List<PSACRole>(f_std_roles_info.Count);
			foreach (var std_role in f_std_roles_info.Values.Select(i => i.Role)) list.Add(CreateStdRole(std_role));
			return list.ToArray();
		} // CreateStdRoles

		/// <summary>
		/// Создает и возвращает глубокую защищенную копию роли для работы в многопоточном режиме.
		/// </summary>
		/// <returns>Глубокая защищенную копия роли для работы в многопоточном режиме.</returns>
		public PSACRole MakeSafeCopy()
		{
			var copy = new PSACRole(this.ID, this.Name);
			for (int i = 0; i < f_rights.Count; i++) copy.f_rights[i].Flags = f_rights[i].Flags;
			copy.MakeReadOnly();
			return copy;
		} // MakeSafeCopy

		/// <summary>
		/// Возвращает перечислитель по ссылкам на all права данной роли.
		/// </summary>
		/// <returns>Перечислитель по all правам данной роли.</returns>
		public IEnumerator<PSACRight> GetEnumerator() { return f_rights.GetEnumerator(); }
		/// <summary>
		/// Возвращает перечислитель по ссылкам на all права данной роли.
		/// </summary>
		/// <returns>Перечислитель по all правам данной роли.</returns>
		IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }
		/// <summary>
		/// Возвращает строковое представление роли.
		/// </summary>
		/// <returns>Строковое представление роли.</returns>
		public override string ToString() { return this.Name; }

		/// <summary>
		/// Выполняет проверку на запись. Если свойство IsWritable = true, метод не выполняет действий. Иначе выбрасывает исключение.
		/// </summary>
		public void CheckWritable()
		{
			if (!IsWritable) throw new InvalidOperationException("PSACRole: Защиено от записи.");
		} // CheckWritable
	} // PSACRole
} // SOLLERO
