/*
 * Defines the user record: the attributes map it to the "user" table with a unique index on login,
 * a role reference, and a role name read through that reference. It also implements IPSNamedItem,
 * whose Name is the login, FriendlyName is the display name, and Description is read-only and
 * empty.
 */
using System;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
  /// <summary>
  /// Пользователь
  /// </summary>
  [DMRecord("user", "Пользователи", null)]
  [DMIndex("login", true, null, null, null)]
  public class PSDBUser : PSDBGUIDRecord, IPSNamedItem
  {
    /// <summary>
    /// Идентификатор системного пользователя
    /// </summary>
    public static readonly Guid SYSTEM_UUID = Guid.Parse("FBD570DA-5946-48D1-9CC9-34AF0A5BD3BC");

    /// <summary>
    /// Код доступа к системе
    /// </summary>
    [DMDataField("login", "Логин", null, 255, false, false, false, false, true, false)]
    [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
    public string Login { get; set; }

    /// <summary>
    /// Авто вход
    /// </summary>
    [DMDataField("auto_login", "Авто вход", null, 0, false, false, false, false, false, false)]
    [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
    public bool AutoLogin { get; set; }

    /// <summary>
    /// Имя пользователя
    /// </summary>
    [DMDataField("name", "Имя", null, 512, false, false, false, false, false, false)]
    [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
    public string Name { get; set; }

    /// <summary>
    /// Роль пользователя
    /// </summary>
    [DMMasterReference("role", "role", "Код роли", null, 0, false, false, false, false, false)]
    [DMColumn(null, null, DMVisualizationLevel.Administration, null, null, null)]
    public EntityMasterReference<Int32, PSDBRole> Role { get; private set; }

    /// <summary>
    /// Имя роли пользователя
    /// </summary>
    [DMLookup("role->name", "role_name", "Наименование роли", null)]
    [DMColumn(null, null, DMVisualizationLevel.Standart, null, null, null)]
    public string RoleName { get; private set; }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="wrapper">экземпляр обертки</param>
    public PSDBUser(EntityRecord<PSDBUser> wrapper)
      : base(wrapper)
    {
      // A new record gets a default display name but no login, so ToString returns an empty string
      // until Login is set.
      Name = "Новый пользователь";
    }

    /// <summary>
    /// Строковое представление
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // With no login the result is empty whatever Name holds.
      if (string.IsNullOrEmpty(Login))
        return "";

      // Falls back to the login when there is no separate display name. For example, Login "admin"
      // with Name "admin" or an empty Name gives "admin", while Name "Operator" gives "Operator".
      if (string.IsNullOrEmpty(Name) || Login == Name)
        return Login;

      return Name;
    }

    #region IPSNamedItem Members

    /// <summary>
    /// This explicit implementation maps the interface Name to Login, not to the class's own Name
    /// property. Code holding an IPSNamedItem therefore reads and writes the login.
    /// </summary>
    string IPSNamedItem.Name
    {
      get
      {
        return Login;
      }
      set
      {
        Login = value;
      }
    }

    /// <summary>
    /// Отображаемое имя
    /// </summary>
    public string FriendlyName
    {
      get
      {
        return Name;
      }
      set
      {
        Name = value;
      }
    }

    /// <summary>
    /// Описание
    /// </summary>
    public string Description
    {
      get
      {
        // Description is not stored, so the getter yields null.
        return null;
      }
      set
      {
        // Assigning a description through the interface fails at runtime.
        throw new NotSupportedException();
      }
    }
    #endregion IPSNamedItem members

  }
}
