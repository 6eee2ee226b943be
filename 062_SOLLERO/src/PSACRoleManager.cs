using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLLERO
{
	/// <summary>
	/// Менеджер ролей пользователей.
	/// </summary>
	[Serializable()]
	public sealed class PSACRoleManager : KeyedCollection<int, PSACRole>
	{
		/// <summary>
		/// Создает менеджер ролей пользователей.
		/// </summary>
		public PSACRoleManager()
		{ }
		/// <summary>
		/// Создает менеджер ролей пользователей. Заполняет его добавляемыми ролями.
		/// </summary>
		/// <param name="roles">Роли для добавления в менеджер.</param>
		/// <exception cref="System.ArgumentNullException">roles = null.</exception>
		public PSACRoleManager(IEnumerable<PSACRole> roles)
		{
			if (roles == null) throw new ArgumentNullException("roles");
			foreach (var r in roles) this.Add(r);
		} // PSACRoleManager

		/// <summary>
		/// Создает и возвращает массив безопасных ролей, соотнесённых имеющихся.
		/// </summary>
		/// <returns>Массив безопасных ролей, соотнесённых имеющихся.</returns>
		public PSACRole[] GetSafeRoles()
		{
			return (from i in this select i.MakeSafeCopy()).ToArray();
		} // GetSafeRoles
		/// <summary>
		/// Создает и добавляет в данный менеджер стандартные роли. Может быть выполнен только в случае пустого менеджера.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">Менеджер не является пустым.</exception>
		public void CreateStdRoles()
		{
			if (this.Count != 0) throw new InvalidOperationException("Нельзя создать стандартные роли в непустом менеджере.");
			foreach (var role in PSACRole.CreateStdRoles()) this.Add(role);
		} // CreateStdRoles

		/// <summary>
		/// Получает ключ уникального свойства объектов данной коллекции.
		/// </summary>
		/// <param name="item">Объект коллекции, у которого необходимо получить ключ свойства.</param>
		/// <returns>Ключ свойства объекта данной коллекции.</returns>
		protected override int GetKeyForItem(PSACRole item) { return item.ID; }
		/// <summary>
		/// Удаляет все элементы из коллекции.
		/// </summary>
		protected override void ClearItems()
		{
			foreach (var i in this) i.RoleManager = null;
			base.ClearItems();
		} // ClearItems
		/// <summary>
		/// Вставляет элемент в коллекцию по указанному идексу.
		/// </summary>
		/// <param name="index">Индекс, по которому в коллекции следует вставить элемент.</param>
		/// <param name="item">Добавляемый объект.</param>
		/// <exception cref="System.ArgumentNullException">item = null.</exception>
		/// <exception cref="System.InvalidOperationException">
		/// item определён для другого менеджера ролей.
		/// Менеджер содержит некоторую иную роль с таким же идентификатором.
		/// Менеджер содержит некоторую иную роль уже с таким же именем.
		/// </exception>
		protected override void InsertItem(int index, PSACRole item)
		{
			CheckItem(item);
			base.InsertItem(index, item);
			item.RoleManager = this;
		} // InsertItem
		/// <summary>
		/// Удаляет объект по указанному индексу.
		/// </summary>
		/// <param name="index">Индекс, по которому в коллекции следует удалить элемент.</param>
		protected override void RemoveItem(int index)
		{
			((Collection<PSACRole>)this)[index].RoleManager = null;
			base.RemoveItem(index);
		} // RemoveItem
		/// <summary>
		/// Заменяет элемент в указанной позиции в коллекции на новый.
		/// </summary>
		/// <param name="index">Индекс, по которому в коллекции следует удалить элемент.</param>
		/// <param name="item">Новый объект для вставки по заданному индексу.</param>
		/// <exception cref="System.ArgumentNullException">item = null.</exception>
		/// <exception cref="System.InvalidOperationException">
		/// item определён для другого менеджера ролей.
		/// Менеджер содержит некоторую иную роль с таким же идентификатором.
		/// Менеджер содержит некоторую иную роль уже с таким же именем.
		/// </exception>
		protected override void SetItem(int index, PSACRole item)
		{
			CheckItem(item, ((Collection<PSACRole>)this)[index]);
			base.SetItem(index, item);
			item.RoleManager = this;
		} // SetItem
		/// <summary>
		/// Меняет ключ роли item в словаре менеджера на new_id (при смене PSACRole.ID).
		/// </summary>
		internal new void ChangeItemKey(PSACRole item, int new_id) { base.ChangeItemKey(item, new_id); }
		/// <summary>
		/// Проверяет объект на соответствие правилам добавления в данный менеджер.
		/// </summary>
		/// <param name="item">Объект, добавление которого необходимо проверить.</param>
		/// <param name="replaced">The role that item replaces (SetItem), or null.</param>
		/// <exception cref="System.ArgumentNullException">item = null.</exception>
		/// <exception cref="System.InvalidOperationException">
		/// Роль определена для другого менеджера ролей.
		/// Менеджер содержит некоторую иную роль с таким же идентификатором.
		/// Менеджер содержит некоторую иную роль уже с таким же именем.
		/// </exception>
		internal void CheckItem(PSACRole item, PSACRole replaced = null)
		{
			if (item == null) throw new ArgumentNullException("item");
			if (item.RoleManager != null && item.RoleManager != this) throw new InvalidOperationException("Роль уже принадлежит другому менеджеру.");
			if (this.Contains(item.ID) && this[item.ID] != item && this[item.ID] != replaced) throw new InvalidOperationException("Идентификатор роли должен быть уникален.");
			if (this.Any(i => i != item && i != replaced && i.Name.Equals(item.Name, StringComparison.InvariantCultureIgnoreCase))) throw new InvalidOperationException("Наименование роли должно быть уникальным.");
		} // CheckItem
	} // PSACRoleManager
} // SOLLERO
