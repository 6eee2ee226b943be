using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SOLLERO
{
	/// <summary>
	/// Класс пользователя.
	/// </summary>
	[Serializable()]
	public sealed class PSACUser
	{
		/// <summary>
		/// Поле RoleManager.
		/// </summary>
		[NonSerialized()]
		private PSACRoleManager f_role_manager = null;
		/// <summary>
		/// Поле ID.
		/// </summary>
		private Guid f_id;
		/// <summary>
		/// Поле RoleID. Для сериализации.
		/// </summary>
		private int f_role_id = -1;
		/// <summary>
		/// Поле Name.
		/// </summary>
		private string f_name;
		/// <summary>
		/// Поле FullName.
		/// </summary>
		private string f_full_name;
		/// <summary>
		/// Поле Hash.
		/// </summary>
		private byte[] f_hash;
		/// <summary>
		/// Поле AutoLogin.
		/// </summary>
		private bool f_auto_login;

		/// <summary>
		/// Менеджер ролей для получения объекта-роли по идентификатору.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException">Заданный менеджер ролей не содержит роль данного пользователя.</exception>
		public PSACRoleManager RoleManager
		{
			get { return f_role_manager; }
			set
			{
				if (f_role_manager == value) return;
				// A role ID of -1 means no role, so any manager is accepted then, and null is
				// always accepted. There is no CheckWritable here, so a read-only or deserialized
				// user can be reattached.
				if (f_role_id > 0 && value != null && !value.Contains(f_role_id))
					throw new ArgumentOutOfRangeException("value", "Заданный менеджер ролей не содержит роль данного пользователя.");
				f_role_manager = value;
			} // set
		} // RoleManager

		/// <summary>
		/// Менеджер пользователя. null, если менеджер отсутствует.
		/// </summary>
		public PSACUserManager UserManager { get; internal set; }

		/// <summary>
		/// Может ли пользователь быть изменен.
		/// </summary>
		public bool IsWritable { get { return f_writable; } }

		/// <summary>
		/// Роль пользователя.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Ошибка получения. Поле RoleManager было равно null. Ошибка записи. Пользователь доступен только для чтения.</exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">Менеджер ролей не содержит такой роли.</exception>
		public PSACRole Role
		{
			get
			{
				// -1 gives null rather than an exception. Otherwise the role is looked up by ID on
				// every read, so it follows whatever the manager holds under that ID.
				if (f_role_id <= 0) return null;
				if (f_role_manager == null) throw new InvalidOperationException("Невозможно получить объект роли, если не задан менеджер ролей.");
				if (!f_role_manager.Contains(f_role_id)) throw new KeyNotFoundException("Менеджер ролей не содержит такой роли.");
				return f_role_manager[f_role_id];
			} // get
			set
			{
				CheckWritable();
				if (value != null)
				{
					// Only the ID and the role's current manager are kept. If the role has no
					// manager, the getter throws until RoleManager is set.
					f_role_id = value.ID;
					f_role_manager = value.RoleManager;
				} // if
				else
				{
					f_role_id = -1;
					f_role_manager = null;
				} // else
			} // set
		} // Role

		/// <summary>
		/// Идентификатор роли.
		/// </summary>
		public int RoleID
		{
			get { return f_role_id; }
		} // RoleID
		
		/// <summary>
		/// Возможность автоматической авторизации при старте приложения.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Пользователь доступен только для чтения.</exception>
		public bool AutoLogin
		{
			get { return f_auto_login; }
			set
			{
				CheckWritable();
				if (f_auto_login == value) return;
				f_auto_login = value;
			} // set
		} // AutoLogin

		/// <summary>
		/// Уникальный идентификатор пользователя.
		/// </summary>
		public Guid ID { get { return f_id; } }

		/// <summary>
		/// Имя пользователя. Обязательное поле.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// Пустая строка.
		/// Пользователь доступен только для чтения.
		/// В менеджере пользователей уже существует пользователь с таким именем.
		/// </exception>
		public string Name
		{
			get { return f_name; }
			set
			{
				CheckWritable();
				if (f_name == value) return;
				// Blank names throw InvalidOperationException here, while PSACRole throws
				// ArgumentOutOfRangeException for the same case.
				if (string.IsNullOrWhiteSpace(value)) throw new InvalidOperationException("PSACUser: Неверное имя.");
				var old_value = f_name;
				// Stored before CheckItem, which reads this.Name. It is restored if the user
				// manager reports a duplicate name.
				f_name = value;
				if (this.UserManager != null)
				{
					try { this.UserManager.CheckItem(this); }
					catch { f_name = old_value; throw; }
				} // if
			} // set
		} // Name
		
		/// <summary>
		/// Полное имя пользователя. Необязательное поле.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Пользователь доступен только для чтения.</exception>
		public string FullName
		{
			get { return f_full_name; } 
			set
			{
				CheckWritable();
				f_full_name = value;
			} // set
		} // FullName

		/// <summary>
		/// Массив байт - зашифрованного некоторым алгоритмом пароля. Необязательное поле.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Пользователь доступен только для чтения.</exception>
		public byte[] Hash
		{
			get { return f_hash; }
			set
			{
				CheckWritable();
				f_hash = value;
			} // set
		} // Hash

		/// <summary>
		/// Пользователь может быть изменен.
		/// </summary>
		[NonSerialized()]
		private bool f_writable = true;

		/// <summary>
		/// Создает изменяемого пользователя. Обычно используется для инициализации шаблонов пользователей.
		/// </summary>
		/// <param name="id">Идентификатор пользователя.</param>
		/// <param name="role">Роль пользователя.</param>
		/// <param name="name">Имя пользователя.</param>
		/// <exception cref="System.ArgumentNullException">role = null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">id = Guid.Empty</exception>
		public PSACUser(Guid id, PSACRole role, string name)
		{
			if (role == null) throw new ArgumentNullException("role");
			if (id == Guid.Empty) throw new ArgumentOutOfRangeException("id");
			f_id = id;
			f_role_id = role.ID;
			// The role may have no manager; in that case Role throws until RoleManager is
			// assigned.
			f_role_manager = role.RoleManager;
			// Set through the setter, so a blank name throws. UserManager is still null here, so
			// no uniqueness check runs.
			this.Name = name;
		} // PSACUser

		/// <summary>
		/// Зашифровывает пароль с последующей установкой его в поле Hash.
		/// </summary>
		/// <param name="pwd">Внутренний формат строки в UTF-8. Если null, пароль сбрасывается на пустой пароль.</param>
		/// <exception cref="System.InvalidOperationException">Пользователь доступен только для чтения.</exception>
		public void SetPassword(string pwd)
		{
			CheckWritable();
			// A null password hashes the same as "", so SetPassword(null) and SetPassword("")
			// store identical hashes.
			if (pwd == null) pwd = "";
			var md5 = MD5.Create();
			// Stores the 16-byte MD5 digest of the UTF-8 bytes. CheckPassword matches only callers
			// that hash the same way.
			f_hash = md5.ComputeHash(Encoding.UTF8.GetBytes(pwd));
		} // SetPassword
		/// <summary>
		/// Проверяет соответствие пароля, передаваемого в зашифрованном виде с сохраненным в объекте.
		/// </summary>
		/// <param name="hash">Зашифрованный пароль, передаваемый для сравнения.</param>
		/// <returns>Возвращает true, если пароли совпадают. Иначе возвращает false.</returns>
		public bool CheckPassword(byte[] hash)
		{
			// A user without a stored hash matches only a null argument.
			if (hash == null) return f_hash == null;
			if (f_hash == null) return false;
			return hash.SequenceEqual(f_hash);
		} // CheckPassword

		/// <summary>
		/// Создает и возвращает копию пользователя для изменения. Обычно используется в конфигураторе.
		/// </summary>
		/// <returns>Копия пользователя для изменения.</returns>
		public PSACUser MakeWritableCopy()
		{
			// Role is read through its getter, so this needs a role that resolves through the
			// manager. The copy holds the same hash array and has no UserManager.
			return new PSACUser(ID, Role, Name) { f_full_name = this.f_full_name, f_hash = this.f_hash, f_writable = true, f_auto_login = f_auto_login };
		} // MakeWritableCopy
		/// <summary>
		/// Создает и возвращает глубокую защищенную копию пользователя для работы в многопоточном режиме.
		/// </summary>
		/// <returns>Глубокая защищенную копия пользователя для работы в многопоточном режиме.</returns>
		public PSACUser MakeSafeCopy()
		{
			// The initializer runs after the constructor, so the Name setter still sees a writable
			// object before f_writable becomes false. The hash is dropped, so the copy cannot
			// verify passwords, and its role is a detached read-only copy.
			return new PSACUser(ID, Role.MakeSafeCopy(), Name) { f_full_name = this.f_full_name, f_hash = null, f_writable = false , f_auto_login = f_auto_login};
		} // MakeSafeCopy
		/// <summary>
		/// Возвращает хэш-код.
		/// </summary>
		/// <returns>Хэш-код.</returns>
		public override int GetHashCode() { return this.f_id.GetHashCode(); }
		/// <summary>
		/// Проверяет данный пользователь на равенство с проверяемым объектом.
		/// </summary>
		/// <param name="obj">Проверяемый объект.</param>
		/// <returns>Равен ли данный пользователь проверяемому объекту.</returns>
		public override bool Equals(object obj) { if (obj is PSACUser) { var other = (PSACUser)obj; return f_id.Equals(other.f_id); } else return false; }
		/// <summary>
		/// Возвращает строку, представляющую пользователя.
		/// </summary>
		/// <returns>Строка, представляющая пользователя.</returns>
		public override string ToString() { if (string.IsNullOrWhiteSpace(this.FullName)) return this.Name; else return this.FullName; }
		/// <summary>
		/// Устанавливает доступность пользователя только для чтения. После выполнения свойства данного пользователя нельзя будет менять ни в какой форме.
		/// </summary>
		public void MakeReadOnly() { f_writable = false; }
		/// <summary>
		/// Выполняет проверку на запись. Если свойство IsWritable = true, метод не выполняет действий. Иначе выбрасывает исключение.
		/// </summary>
		public void CheckWritable()
		{
			// f_writable is not serialized, so a deserialized user comes back with false and is
			// read-only.
			if (!IsWritable) throw new InvalidOperationException("PSACUser: Защищено перед записью.");
		} // CheckWritable
	} // PSACUser
} // SOLLERO
