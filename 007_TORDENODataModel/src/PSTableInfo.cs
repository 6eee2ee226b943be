/*
 * Describes one table's report settings: a keyed collection of PSFieldInfo by field name, plus
 * allowed key codes and code-to-name and code-to-value maps. The nested Storage class is the XML
 * form; converting to it flattens AllowedCodes into a comma-separated string and joins RefNames
 * with Values into RefItem records, and converting back parses them again. The + operator merges
 * two descriptions of the same table, uniting field lists, code sets and maps and resolving each
 * single value with SS or SN, where agreeing or lone values survive and conflicts become null.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;

using System.Xml;
using System.Xml.Serialization;

using System.Runtime.Serialization;

namespace TORDENO.DataModel
{
   /// <summary>
   /// PSTableInfo -- информация о таблице на сервере БД SELRABEX.
   /// </summary>
   [Serializable]
   public sealed class PSTableInfo : KeyedCollection<string, PSFieldInfo>
   {
      #region Storage
      [DataContract]
      [XmlRoot("Table")]
      [XmlType("Table")]
      public sealed class Storage
      {
         /// <summary>
         /// One reference code with its display name and optional value; Code and Name are written
         /// as XML attributes and Value as a child element.
         /// </summary>
         [DataContract]
         public struct RefItem
         {
            [XmlAttribute]
            [DataMember]
            public int Code;

            [XmlAttribute]
            [DataMember]
            public string Name;

            [DataMember]
            public string Value;
         };

         [DataMember]
         [XmlAttribute("Name")]
         public string Table;

         [DataMember]
         public string FriendlyName;

         /// <summary>
         /// For example "1,2,3"; an empty string loads as an empty set and a missing one as null.
         /// </summary>
         [DataMember]
         public string AllowedCodes;

         [DataMember]
         public PSFieldInfo[] Fields;

         [DataMember]
         public RefItem[] RefItems;


         public static implicit operator PSTableInfo (Storage storage)
         {
            if (storage == null)
               return null;
            else
            {
               // For AllowedCodes "3,1,2" the SortedSet holds 1,2,3, and Int32.Parse throws
               // FormatException for any non-numeric piece, including the empty one in "1,,2".
               // RefItems fill both RefNames and Values keyed by Code, a null Value still gets an
               // entry, and a repeated Code makes ToDictionary throw ArgumentException.
               var table = new PSTableInfo(storage.Table)
               {
                  FriendlyName = storage.FriendlyName,
                  AllowedCodes = storage.AllowedCodes != null ? (storage.AllowedCodes.Length == 0 ? new SortedSet<Int32>() : new SortedSet<Int32>(storage.AllowedCodes.Split(',').Select(i => Int32.Parse(i)))) : null,
                  RefNames = (storage.RefItems == null) ? null : storage.RefItems.ToDictionary(key => key.Code, el => el.Name),
                  Values = (storage.RefItems == null) ? null : storage.RefItems.ToDictionary(key => key.Code, el => el.Value),
               };

               // Fields are keyed by Name, so a repeated field name makes Add throw
               // ArgumentException.
               if (storage.Fields != null)
               foreach (var fi in storage.Fields)
                  table.Add(fi);

               return table;
            }
         }
      }
      #endregion //< Storage


      /// <summary>
      /// Имя таблицы.
      /// </summary>
      public string Table { get; private set; }

      /// <summary>
      /// Дружественное имя таблицы.
      /// </summary>
      public string FriendlyName { get; set; }

      /// <summary>
      /// Коллекция значений ключевого поля, которые могут использоваться для отчета/выборки.
      /// </summary>
      public ISet<Int32> AllowedCodes { get; set; }

      /// <summary>
      /// Названия значений ссылочного поля.
      /// </summary>
      public IDictionary<Int32, String> RefNames { get; set; }

      /// <summary>
      /// Значения элементов (для тех таблиц, которые должны быть заполнены автоматически).
      /// </summary>
      public IDictionary<Int32, String> Values { get; set; }


      /// <summary>
      /// Создать информацию о таблице.
      /// </summary>
      public PSTableInfo(string table)
      {
         // Table has a private setter and is assigned only here, which keeps the key PSDBInfo uses
         // stable; a null or empty name throws ArgumentOutOfRangeException.
         if (String.IsNullOrEmpty(table))
            throw new ArgumentOutOfRangeException("table");
         else
            this.Table = table;
      }

      /// <summary>
      /// Создать информацию о таблице.
      /// </summary>
      public PSTableInfo(string table, params PSFieldInfo[] fields)
         : this(table)
      {
         if (fields == null)
            throw new ArgumentNullException("fields");

         foreach (var fi in fields)
            this.Add(fi);
      }


      public void Save(XmlTextWriter writer)
      {
         var xs = new XmlSerializer(typeof(Storage));
         xs.Serialize(writer, (Storage) this);
      }

      public void Save(TextWriter writer)
      {
         var xs = new XmlSerializer(typeof(Storage));
         xs.Serialize(writer, (Storage) this);
      }

      public void Save(Stream stream, Encoding encoding = null)
      {
         if (encoding == null)
            encoding = Encoding.UTF8;

         // Defaults to UTF-8; leaveOpen keeps the stream open, while disposing the StreamWriter
         // flushes the XML into it.
         using (var writer = new StreamWriter(stream, encoding, 512, leaveOpen: true))
            this.Save(writer);
      }

      /// <summary>
      /// Creates or overwrites the file as UTF-8, indented unless another Formatting is passed.
      /// </summary>
      public void Save(string file_name, Formatting formatting = Formatting.Indented)
      {
         using (var writer = new XmlTextWriter(file_name, Encoding.UTF8))
         {
            writer.Formatting = formatting;
            this.Save(writer);
         }
      }

      public string ToXmlString()
      {
         var sw = new StringWriter(); 
         using (var writer = new XmlTextWriter(sw))
         {
            writer.Formatting = Formatting.Indented;
            this.Save(writer);
            writer.Flush();
            return sw.ToString();
         }
      }

      /// <summary>
      /// Each Load deserializes a Storage and converts it, so the parsing rules and exceptions of
      /// the Storage operator apply to all of them.
      /// </summary>
      public static PSTableInfo Load(XmlTextReader reader)
      {
         var xs = new XmlSerializer(typeof(Storage));
         return (Storage) xs.Deserialize(reader);
      }

      public static PSTableInfo Load(TextReader reader)
      {
         var xs = new XmlSerializer(typeof(Storage));
         return (Storage) xs.Deserialize(reader);
      }

      public static PSTableInfo Load(Stream stream)
      {
         var xs = new XmlSerializer(typeof(Storage));
         return (Storage) xs.Deserialize(stream);
      }

      public static PSTableInfo FromXmlString(string src)
      {
         return Load(new StringReader(src));
      }


      /// <summary>
      /// Строковое представление объекта.
      /// </summary>
      public override string ToString()
      {
         // For table T with friendly name F and codes 1 and 2 this gives [T("F"),
         // AllowedCodes=(1;2)]; with null AllowedCodes nothing follows the equals sign.
         var sb = new StringBuilder();
         sb.Append('[');
         sb.Append(this.Table);
         if (this.FriendlyName != null)
            sb.Append(String.Format("(\"{0}\")", this.FriendlyName));
         sb.Append(String.Format(", {0}=", "AllowedCodes"));
         if (this.AllowedCodes != null)
            sb.Append(String.Format("({0})", String.Join(";", this.AllowedCodes)));
         sb.Append(']');
         return sb.ToString();
      }

      protected override string GetKeyForItem(PSFieldInfo item)
      {
         return item.Name;
      }

      /// <summary>
      /// Объединяет информацию о таблицах, суммируя ее.
      /// </summary>
      public static PSTableInfo operator +(PSTableInfo a, PSTableInfo b)
      {
         // Both operands have to be non-null and name the same Table; the result is a new object
         // and neither operand is changed.
         if (a == null)
            throw new ArgumentNullException("a");
         else if (b == null)
            throw new ArgumentNullException("b");
         else if (a.Table != b.Table)
            throw new InvalidOperationException(String.Format("PSFieldsInfo: Невозможно объединить разные таблицы ({0}, {1}).", a.Table, b.Table));
         else
         {
            // FriendlyName keeps the agreeing or single value; AllowedCodes are united, so {1,2}
            // with {2,5} gives {1,2,5}, and only two nulls give null.
            var table_info = new PSTableInfo(a.Table)
            {
               FriendlyName = PSFieldInfo.SS(a.FriendlyName, b.FriendlyName),
               AllowedCodes = SA(a.AllowedCodes, b.AllowedCodes)
            };

            // Enumerable.Union lists a's field names first, in order, then the names only b has.
            foreach (var name in a.Select(i => i.Name).Union(b.Select(i => i.Name)))
            {
               PSFieldInfo fi_a = null, fi_b = null;

               if (a.Contains(name))
                  fi_a = a[name];

               if (b.Contains(name))
                  fi_b = b[name];

               // A field on one side only is added as the same PSFieldInfo instance, so the result
               // shares it with that operand; a field on both sides is merged by PSFieldInfo's +
               // into a new object.
               if ((fi_a != null) && (fi_b == null))
                  table_info.Add(fi_a);
               else if ((fi_a == null) && (fi_b != null))
                  table_info.Add(fi_b);

               if ((fi_a != null) && (fi_b != null))
                  table_info.Add(fi_a + fi_b);
            }

            // A map present on one side is copied into a new Dictionary. When both exist, keys are
            // united and each value is resolved by SS, so a {1:"X",2:"Y"} with b {2:"Z",3:"W"}
            // gives {1:"X",3:"W"}.
            if ((a.RefNames != null) && (b.RefNames == null))
               table_info.RefNames = a.RefNames.ToDictionary(key => key.Key, el => el.Value);
            else if ((a.RefNames == null) && (b.RefNames != null))
               table_info.RefNames = b.RefNames.ToDictionary(key => key.Key, el => el.Value);
            else if ((a.RefNames != null) && (b.RefNames != null))
            {
               var copy = new Dictionary<int, string>();
               foreach (var key in a.RefNames.Keys.Union(b.RefNames.Keys))
               {
                  string val_a, val_b;
                  a.RefNames.TryGetValue(key, out val_a);
                  b.RefNames.TryGetValue(key, out val_b);
                  var new_val = PSFieldInfo.SS(val_a, val_b);
                  if (new_val != null)
                     copy.Add(key, new_val);
               }

               // If every key conflicted, RefNames stays null rather than becoming an empty map.
               if (copy.Count > 0)
                  table_info.RefNames = copy;
            }

            // Values are merged by the same rules as RefNames, independently of them.
            if ((a.Values != null) && (b.Values == null))
               table_info.Values = a.Values.ToDictionary(key => key.Key, el => el.Value);
            else if ((a.Values == null) && (b.Values != null))
               table_info.Values = b.Values.ToDictionary(key => key.Key, el => el.Value);
            else if ((a.Values != null) && (b.Values != null))
            {
               var copy = new Dictionary<int, string>();
               foreach (var key in a.Values.Keys.Union(b.Values.Keys))
               {
                  string val_a, val_b;
                  a.Values.TryGetValue(key, out val_a);
                  b.Values.TryGetValue(key, out val_b);
                  var new_val = PSFieldInfo.SS(val_a, val_b);
                  if (new_val != null)
                     copy.Add(key, new_val);
               }

               if (copy.Count > 0)
                  table_info.Values = copy;
            }

            return table_info;
         }
      }

      /// <summary>
      /// Сумма двух коллекций.
      /// </summary>
      private static ISet<T> SA<T> (IEnumerable<T> a, IEnumerable<T> b)
      {
         // Returns null only when both inputs are null; otherwise a new SortedSet holding the
         // union, in which duplicates collapse and elements are kept in sorted order.
         if ((a == null) && (b == null))
            return null;
         else
         {
            ISet<T> ret = new SortedSet<T>();

            if (a != null)
               foreach (var v in a)
                  ret.Add(v);

            if (b != null)
               foreach (var v in b)
                  ret.Add(v);

            return ret;
         }
      }

      /// <summary>
      /// Nullable counterpart of SS: SN(true, null) gives true, SN(null, false) gives false,
      /// SN(true, false) gives null, and two nulls compare equal and give null.
      /// </summary>
      internal static T? SN<T>(T? a, T? b) where T : struct
      {
         if (a.Equals(b))
            return a;
         else if (a.HasValue && !b.HasValue)
            return a;
         else if (!a.HasValue && b.HasValue)
            return b;
         else
            return null;
      }


      /// <summary>
      /// Неявное преобразование объекта в хранимую форму.
      /// </summary>
      public static implicit operator Storage(PSTableInfo fields_info)
      {
         // A null table converts to null. Fields is the collection as an array in insertion order,
         // and AllowedCodes becomes a comma-separated string in the set's order, e.g. "1,2,5".
         if (fields_info == null)
            return null;
         else
         {
            var storage = new Storage
            {
               Table = fields_info.Table,
               Fields = fields_info.ToArray(),
               FriendlyName = fields_info.FriendlyName,
               AllowedCodes = (fields_info.AllowedCodes != null) ? String.Join(",", fields_info.AllowedCodes) : null,
            };

            // RefItems are built only from RefNames, each taking its Value from Values when that
            // key exists and null otherwise. Values keys absent from RefNames, or all Values when
            // RefNames is null, are therefore not written.
            if (fields_info.RefNames != null)
            {
               var items = new List<Storage.RefItem>();
               foreach (var pair in fields_info.RefNames)
               {
                  string value = ((fields_info.Values != null) && fields_info.Values.ContainsKey(pair.Key)) ? fields_info.Values[pair.Key] : null;
                  items.Add(new Storage.RefItem { Code = pair.Key, Name = pair.Value, Value = value });
               }

               storage.RefItems = items.ToArray();
            }

            return storage;
         }
      }
   }
}
