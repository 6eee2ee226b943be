using System;
using System.Text;

using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace TORDENO.DataModel
{
   /// <summary>
   /// PSFieldInfo -- информация о поле (столбце) таблицы на сервере БД SELRABEX.
   /// </summary>
   [Serializable]
   [DataContract]
   [XmlRoot("Field")]
   [XmlType("Field")]
   public sealed class PSFieldInfo
   {
      /// <summary>
      /// Проверка совместимости значений свйоств.
      /// </summary>
      internal static string SS(string a, string b)
      {
         // Merges two optional strings: equal values pass through, a single non-null value wins
         // over null, and two different non-null values cancel out to null. For example ("A",
         // null) gives "A", while ("A", "B") gives null.
         if (a == b)
            return a;
         else if ((a != null) && (b == null))
            return a;
         else if ((a == null) && (b != null))
            return b;
         else
            return null;
      }

      /// <summary>
      /// Backing field for both Name and the XML attribute. The private parameterless constructor
      /// leaves it null until the serializer sets it.
      /// </summary>
      [DataMember]
      private string f_name;

      /// <summary>
      /// Имя поля.
      /// </summary>
      [XmlAttribute("Name")]
      public string __XS_Name
      {
         get { return this.f_name; }
         // Write-once setter used by XmlSerializer. Assigning a second time, or assigning null,
         // throws, so the name cannot change after construction.
         set
         {
            if (this.f_name != null)
               throw new InvalidOperationException(String.Format("PSFieldInfo: Свойство {0} Можно установить тоько один раз.", "__XS_Name"));
            else if (value == null)
               throw new ArgumentNullException("value");
            else
               this.f_name = value;
         }
      }

      /// <summary>
      /// Имя поля.
      /// </summary>
      [XmlIgnore]
      public string Name
      {
         // Read-only view of the name. It is the key under which PSTableInfo stores this field, so
         // the name must stay fixed while the field is in a table.
         get { return this.f_name; }
      }

      /// <summary>
      /// Дружественное имя поля.
      /// </summary>
      [DataMember]
      public string FriendlyName { get; set; }

      /// <summary>
      /// Описание поля.
      /// </summary>
      [DataMember]
      public string Comment { get; set; }

      /// <summary>
      /// Флаг: поле задействовано для построения отчета/выборки.
      /// </summary>
      [DataMember]
      public bool? IsUsed { get; set; }

      /// <summary>
      /// Флаг: включать поле в набор полей, доступных для построения фильтров.
      /// </summary>
      [DataMember]
      public bool? IncludeToFilters { get; set; }

      /// <summary>
      /// Флаг: включать поле в набор полей, доступных для построения фильтров типа Contain.
      /// </summary>
      [DataMember]
      public bool? IncludeToContainFilters { get; set; }

      /// <summary>
      /// Флаг: включать поле в набор полей, доступных для группировки результатов.
      /// </summary>
      [DataMember]
      public bool? IncludeToGrouping { get; set; }

      /// <summary>
      /// Флаг: возможность агрегировать результаты по полю.
      /// </summary>
      [DataMember]
      public bool? IncludeToAggregate { get; set; }

      /// <summary>
      /// Флаг: включать поле в набор полей, доступных для вывода результатов.
      /// </summary>
      [DataMember]
      public bool? IncludeToColumns { get; set; }

      /// <summary>
      /// Дружественное имя, под которым поле показывается в списках критериев фильтрации.
      /// </summary>
      [DataMember]
      public string FilterName { get; set; }

      /// <summary>
      /// Дружественное имя, под которым поле показывается в списках выводимых другу данных отчета.
      /// </summary>
      [DataMember]
      public string ColumnName { get; set; }

      /// <summary>
      /// Имя поле, под которым оно будет появлятся в выборке данных (SELECT [...] FROM).
      /// </summary>
      [DataMember]
      public string SelectColumnName { get; set; }

      /// <summary>
      /// Создать новую информацию о поле.
      /// </summary>
      /// <exception cref="ArgumentOutOfRangeException">Имя поля пустое.</exception>
      public PSFieldInfo(string name)
      {
         // An empty name is rejected here as well as null, because the name serves as the
         // collection key.
         if (String.IsNullOrEmpty(name))
            throw new ArgumentOutOfRangeException("name");
         else
            this.f_name = name;
      }

      /// <summary>
      /// Служебный конструктор для десериализации.
      /// </summary>
      private PSFieldInfo() { }

      /// <summary>
      /// Строковое представление объекта.
      /// </summary>
      public override string ToString()
      {
         // The output has the form [Name("Friendly"),IsUsed=True,...]. Null flags print as empty
         // and null strings print without quotes, so null and "" can be told apart.
         var sb = new StringBuilder();
         sb.Append('[');
         sb.Append(this.Name);
         if (this.FriendlyName != null)
            sb.Append(String.Format("(\"{0}\")", this.FriendlyName));
         sb.Append(String.Format(",{0}={1}", "IsUsed", this.IsUsed));
         sb.Append(String.Format(",{0}={1}", "IncludeToFilters", this.IncludeToFilters));
         sb.Append(String.Format(",{0}={1}", "IncludeToContainFilters", this.IncludeToContainFilters));
         sb.Append(String.Format(",{0}={1}", "IncludeToGrouping", this.IncludeToGrouping));
         sb.Append(String.Format(",{0}={1}", "IncludeToAggregate", this.IncludeToAggregate));
         sb.Append(String.Format(",{0}={1}", "IncludeToColumns", this.IncludeToColumns));
         sb.Append(String.Format(",{0}={1}", "FilterName", QS(this.FilterName)));
         sb.Append(String.Format(",{0}={1}", "ColumnName", QS(this.ColumnName)));
         sb.Append(String.Format(",{0}={1}", "SelectColumnName", QS(this.SelectColumnName)));
         sb.Append(']');
         return sb.ToString();
      }

      /// <summary>
      /// Объединяет информацию о полях, суммируя ее.
      /// </summary>
      public static PSFieldInfo operator +(PSFieldInfo a, PSFieldInfo b)
      {
         // Only descriptions of the same column can be merged. Each property is combined with the
         // SS/SN rules, so a conflicting value becomes null (unset) instead of one side winning.
         // The result is a new object and neither operand is changed.
         if (a == null)
            throw new ArgumentNullException("a");
         else if (b == null)
            throw new ArgumentNullException("b");
         else if (a.Name != b.Name)
            throw new InvalidOperationException(String.Format("PSFieldInfo: Невозможно объеденить информацию для разных полей ({0}, {1}).", a.Name, b.Name));
         else
            return new PSFieldInfo(a.Name)
            {
               ColumnName = SS(a.ColumnName, b.ColumnName),
               Comment = SS(a.Comment, b.Comment),
               FilterName = SS(a.FilterName, b.FilterName),
               FriendlyName = SS(a.FriendlyName, b.FriendlyName),
               IncludeToAggregate = PSTableInfo.SN(a.IncludeToAggregate, b.IncludeToAggregate),
               IncludeToColumns = PSTableInfo.SN(a.IncludeToColumns, b.IncludeToColumns),
               IncludeToContainFilters = PSTableInfo.SN(a.IncludeToContainFilters, b.IncludeToContainFilters),
               IncludeToFilters = PSTableInfo.SN(a.IncludeToFilters, b.IncludeToFilters),
               IncludeToGrouping = PSTableInfo.SN(a.IncludeToGrouping, b.IncludeToGrouping),
               IsUsed = PSTableInfo.SN(a.IsUsed, b.IsUsed),
               SelectColumnName = SS(a.SelectColumnName, b.SelectColumnName)
            };
      }

      /// <summary>
      /// Wraps a non-null string in double quotes and leaves null as null.
      /// </summary>
      private static string QS(string str)
      {
         if (str == null)
            return null;
         else
            return String.Format("\"{0}\"", str);
      }
   }
}
