using System;
using System.Collections.ObjectModel;
using System.Security;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;

namespace SOLLERO
{
	/// <summary>
	/// Менеджер пользователей.
	/// </summary>
	[Serializable()]
	public sealed class PSACUserManager : KeyedCollection<Guid, PSACUser>
	{
		/// <summary>
		/// Статическое поле-список идентификаторов стандартных пользователей.
		/// </summary>
		private static Dictionary<PSACStdRole, Guid> f_std_users_ids;

		/// <summary>
		/// Инициализация статической части.
		/// </summary>
		static PSACUserManager()
		{
			// Each standard role has a fixed user ID, so standard users get the same Guid in every
			// manager that creates them.
			f_std_users_ids = new Dictionary<PSACStdRole, Guid>();
			f_std_users_ids[PSACStdRole.Administrator] = new Guid("{F3246466-61D8-4DFE-BA7C-9E2E7B08BD07}");
			f_std_users_ids[PSACStdRole.Analitik] = new Guid("{7BF4A60F-7DEC-4DB1-9D89-81DB888B5DB9}");
			f_std_users_ids[PSACStdRole.Operator] = new Guid("{1B97E8E7-AF4D-4A7A-B917-7E7D8690B574}");
		} // static PSACUserManager

		/// <summary>
		/// Создает менеджер пользователя.
		/// </summary>
		public PSACUserManager()
		{ }

		/// <summary>
		/// Создает и добавляет в данный менеджер стандартных пользователей на основе менеджера ролей std_role_manager. Может быть выполнен только в случае пустого менеджера.
		/// </summary>
		/// <param name="std_role_manager">Менеджер стандартных ролей.</param>
		/// <exception cref="System.InvalidOperationException">Менеджер не является пустым.</exception>
		public void CreateStdUsers(PSACRoleManager std_role_manager)
		{
			if (this.Count != 0) throw new InvalidOperationException("Стандартных пользователей можно создать только в пустом менеджере.");
			int counter = 0;
			// std_role_manager must not be null. Every role in it must have an ID that is a
			// PSACStdRole value (1 to 3); any other ID throws KeyNotFoundException from the
			// dictionary lookup.
			foreach (var user in std_role_manager.Select(role =>
			{
				// Each user is named after its role and bound to std_role_manager through that
				// role.
				var std_user = new PSACUser(f_std_users_ids[(PSACStdRole)role.ID], role, role.Name);
				++counter;
				// The initial password depends on counter, so on the role's position in
				// std_role_manager, not on its ID. Select is lazy, so counter advances as each
				// user is added.
				std_user.SetPassword(new string((char)('0' + counter), 3));
				return std_user;
			}))
				this.Add(user);
		} // CreateStdUsers

		/// <summary>
		/// Получает имена всех пользователей данного менеджера.
		/// </summary>
		/// <returns>Имя all пользователей данного менеджера.</returns>
		public string[] GetNames()
		{
			return (from i in this select i.Name).ToArray();
		} // GetNames

		/// <summary>
		/// Выполняет вход пользователя с именем user_name со хэшем пароля pwd_hash.
		/// </summary>
		/// <param name="user_name">Имя пользователя, под которым вход.</param>
		/// <param name="pwd_hash">Криптографический хэш пароля.</param>
		/// <returns>Безопасная копия вошедшего пользователя с возможностью многопоточного доступа.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">Пустая строка или null в имени пользователя.</exception>
		/// <exception cref="System.Security.SecurityException">Пользователь не найден. Неверный пароль.</exception>
		public PSACUser Login(string user_name, byte[] pwd_hash)
		{
			if (string.IsNullOrWhiteSpace(user_name)) throw new ArgumentOutOfRangeException("user_name");
			// CheckItem keeps names unique ignoring case, so at most one user matches and
			// SingleOrDefault does not throw.
			var user = this.SingleOrDefault(i => i.Name.Equals(user_name, StringComparison.InvariantCultureIgnoreCase));
			if (user == null) throw new SecurityException(string.Format("Пользователь {0} не найден.", user_name));
			// A null pwd_hash succeeds only for a user without a stored hash.
			if (!user.CheckPassword(pwd_hash)) throw new SecurityException("Неверный пароль.");
			// The caller gets a read-only copy without the hash, not the stored user.
			return user.MakeSafeCopy();
		} // Login

		/// <summary>
		/// Получает ключ уникального свойства объектов данной коллекции.
		/// </summary>
		/// <param name="item">Объект коллекции, у которого необходимо получить ключ свойства.</param>
		/// <returns>Ключ свойства объекта данной коллекции.</returns>
		protected override Guid GetKeyForItem(PSACUser item) { return item.ID; }
		/// <summary>
		/// Удаляет все элементы из коллекции.
		/// </summary>
		protected override void ClearItems()
		{
			// Detached before base.ClearItems, while the users can still be enumerated.
			foreach (var i in this) i.UserManager = null;
			base.ClearItems();
		} // ClearItems
		/// <summary>
		/// Вставляет элемент в коллекцию по указанному идексу.
		/// </summary>
		/// <param name="index">Индекс, по которому в коллекции следует вставить элемент.</param>
		/// <param name="item">Добавляемый объект.</param>
		/// <exception cref="System.ArgumentNullException">item = null.</exception>
		/// <exception cref="System.InvalidOperationException">
		/// item определён для другого менеджера пользователей.
		/// Менеджер содержит некоторого иного пользователя уже с таким же именем.
		/// </exception>
		protected override void InsertItem(int index, PSACUser item)
		{
			// Validated before insertion, so a failure leaves the collection unchanged. The ID is
			// not checked here, so a duplicate Guid fails in base.InsertItem.
			CheckItem(item);
			base.InsertItem(index, item);
			// Set after the insert, so CheckItem above still sees the previous owner.
			item.UserManager = this;
		} // InsertItem
		/// <summary>
		/// Удаляет объект по указанному индексу.
		/// </summary>
		/// <param name="index">Индекс, по которому в коллекции следует удалить элемент.</param>
		protected override void RemoveItem(int index)
		{
			// With a Guid key, this[index] is the positional indexer, so no cast is needed here.
			this[index].UserManager = null;
			base.RemoveItem(index);
		} // RemoveItem
		/// <summary>
		/// Заменяет элемент в указанной позиции в коллекции на новый.
		/// </summary>
		/// <param name="index">Индекс, по которому в коллекции следует удалить элемент.</param>
		/// <param name="item">Новый объект для вставки по заданному индексу.</param>
		/// <exception cref="System.ArgumentNullException">item = null.</exception>
		/// <exception cref="System.InvalidOperationException">
		/// item определён для другого менеджера пользователей.
		/// Менеджер содержит некоторого иного пользователя уже с таким же именем.
		/// </exception>
		protected override void SetItem(int index, PSACUser item)
		{
			CheckItem(item, this[index]);
			base.SetItem(index, item);
			item.UserManager = this;
		} // SetItem
		/// <summary>
		/// Проверяет объект на соответствие правилам добавления в данный менеджер.
		/// </summary>
		/// <param name="item">Объект, добавление которого необходимо проверить.</param>
		/// <param name="replaced">The user that item replaces (SetItem), or null.</param>
		/// <exception cref="System.ArgumentNullException">item = null.</exception>
		/// <exception cref="System.InvalidOperationException">
		/// Пользователь определён для другого менеджера.
		/// Менеджер содержит некоторого иного пользователя уже с таким же именем.
		/// </exception>
		internal void CheckItem(PSACUser item, PSACUser replaced = null)
		{
			if (item == null) throw new ArgumentNullException("item");
			if (item.UserManager != null && item.UserManager != this) throw new InvalidOperationException("Пользователь уже принадлежит другому менеджеру.");
			// Names compare case-insensitively. The user itself and the one being replaced are
			// excluded, because the Name setter calls this for a user already in the collection.
			if (this.Any(i => i != item && i != replaced && i.Name.Equals(item.Name, StringComparison.InvariantCultureIgnoreCase))) throw new InvalidOperationException("Наименование роли должно быть уникальным.");
		} // CheckItem
	} // PSACUserManager
} // SOLLERO
