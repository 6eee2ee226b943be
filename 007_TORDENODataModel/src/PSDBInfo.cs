/*
 * Holds per-table report settings for one database, keyed by table name, merges them into a
 * DatabaseDef and moves them to and from XML. Each Save overload converts the collection to its
 * nested Storage form, which converts every PSTableInfo to PSTableInfo.Storage, and hands that to
 * an XmlSerializer. Each Load overload deserializes a Storage and converts it back, adding the
 * tables one by one. Apply walks the definition's tables and writes into their fields only what
 * the matching PSTableInfo and PSFieldInfo entries supply, merging values with the SS and SN
 * helpers.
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
   /// PSDBInfo -- информация о БД SELRABEX.
   /// </summary>
   public sealed class PSDBInfo : KeyedCollection<string, PSTableInfo>
   {
      #region Storage
      [DataContract]
      [XmlRoot("PSSDBInfo")]
      [XmlType("PSSDBInfo")]
      public sealed class Storage
      {
         [DataMember]
         public string Description;

         [DataMember]
         public bool Regenerate;

         [DataMember]
         public PSTableInfo.Storage[] Tables;


         /// <summary>
         /// Rebuilds the keyed collection from a deserialized Storage, and a null storage gives
         /// null. Regenerate is copied as stored, so XML without that element loads as false even
         /// though a new PSDBInfo starts with true.
         /// </summary>
         public static implicit operator PSDBInfo (Storage storage)
         {
            if (storage == null)
               return null;
            else
            {
               var db_info = new PSDBInfo
               {
                  Description = storage.Description,
                  Regenerate = storage.Regenerate,
               };

               if (storage.Tables != null)
               foreach (var tbl_info in storage.Tables)
               {
                  // Each table goes through PSTableInfo's own Storage conversion, which parses
                  // AllowedCodes and RefItems; a repeated table name makes Add throw
                  // ArgumentException.
                  PSTableInfo i = tbl_info;
                  db_info.Add(i);
               }

               return db_info;
            }
         }
      }
      #endregion //< Storage


      /// <summary>
      /// Описание БД.
      /// </summary>
      public string Description { get; set; }

      /// <summary>
      /// Указывает, нужно перегенерировать список таблиц для запроса/очтета.
      /// </summary>
      public bool Regenerate { get; set; } = true;


      /// <summary>
      /// Создание информации о БД.
      /// </summary>
      public PSDBInfo()
      {
      }

      /// <summary>
      /// Создание информации о БД.
      /// </summary>
      public PSDBInfo(params PSTableInfo [] tables)
      {
         // A null array is rejected, but an empty one yields an empty collection.
         if (tables == null)
            throw new ArgumentNullException("tables");

         foreach (var item in tables)
            this.Add(item);
      }


      /// <summary>
      /// Changes db_def in place. Tables of db_def with no entry here are left untouched.
      /// </summary>
      public void Apply(DatabaseDef db_def)
      {
         if (db_def == null)
            throw new ArgumentNullException("db_def");

         foreach (var tbl in db_def.TableDefs)
         {
            PSTableInfo pst_info = null;

            if (this.Contains(tbl.Name))
               pst_info = this[tbl.Name];

            if (pst_info != null)
            {
               // A null AllowedCodes clears any keys the table already had rather than leaving
               // them.
               tbl.AllowedKeys = (pst_info.AllowedCodes != null) ? new HashSet<object>(pst_info.AllowedCodes.OfType<object>()) : null;

               // An entry with no fields leaves every field of the table as it was, including
               // fields whose IsUsed is still null.
               if (pst_info.Count > 0)
               {
                  foreach (var fld in tbl.FieldDefs)
                  {
                     // Fields that this entry does not list and whose IsUsed is still null are set
                     // to false, so listing any field switches off the unlisted, undecided ones.
                     if (pst_info.Contains(fld.Name))
                     {
                        PSFieldInfo field_info = pst_info[fld.Name];

                        // SS keeps a value both sides agree on or the only non-null one, and gives
                        // null on conflict: null with "Code" gives "Code", "A" with "B" gives
                        // null.
                        fld.FriendlyName = PSFieldInfo.SS(fld.FriendlyName, field_info.FriendlyName);
                        fld.Description = PSFieldInfo.SS(fld.Description, field_info.Comment);
                        // An explicit false on the definition is never overridden; otherwise SN
                        // merges, so null with true gives true, but true with false gives null.
                        if (fld.IsUsed != false)
                           fld.IsUsed = PSTableInfo.SN(fld.IsUsed, field_info.IsUsed);
                        fld.IncludeToFilters = PSTableInfo.SN(fld.IncludeToFilters, field_info.IncludeToFilters);
                        fld.IncludeToContainFilters = PSTableInfo.SN(fld.IncludeToContainFilters, field_info.IncludeToContainFilters);
                        fld.IncludeToGrouping = PSTableInfo.SN(fld.IncludeToGrouping, field_info.IncludeToGrouping);
                        fld.IncludeToAggregate = PSTableInfo.SN(fld.IncludeToAggregate, field_info.IncludeToAggregate);
                        fld.IncludeToColumns = PSTableInfo.SN(fld.IncludeToColumns, field_info.IncludeToColumns);
                        fld.FilterName = PSFieldInfo.SS(fld.FilterName, field_info.FilterName);
                        fld.ColumnName = PSFieldInfo.SS(fld.ColumnName, field_info.ColumnName);
                     }
                     else if (fld.IsUsed == null)
                        fld.IsUsed = false;
                  }
               }
            }
         }
      }


      public void Save(XmlWriter writer)
      {
         var xs = new XmlSerializer(typeof(Storage));
         xs.Serialize(writer, (Storage) this);
      }

      public void Save(TextWriter writer)
      {
         var xs = new XmlSerializer(typeof(Storage));
         xs.Serialize(writer, (Storage) this);
      }

      /// <summary>
      /// Defaults to UTF-8; leaveOpen keeps the caller's stream open, while disposing the
      /// StreamWriter still flushes the text into it.
      /// </summary>
      public void Save(Stream stream, Encoding encoding = null)
      {
         if (encoding == null)
            encoding = Encoding.UTF8;

         using (var writer = new StreamWriter(stream, encoding, 512, leaveOpen: true))
            this.Save(writer);
      }

      /// <summary>
      /// Creates or overwrites the file with indented UTF-8 XML.
      /// </summary>
      public void Save(string file_name)
      {
         var xws = new XmlWriterSettings();
         xws.Encoding = Encoding.UTF8;
         xws.Indent = true;

         using (var writer = XmlWriter.Create(file_name, xws))
            Save(writer);
      }

      /// <summary>
      /// Because the XML goes into a StringWriter, its declaration names UTF-16 rather than UTF-8;
      /// Flush runs before the buffer is read so no text is left in the writer.
      /// </summary>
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
      /// Malformed XML surfaces as InvalidOperationException from XmlSerializer; otherwise the
      /// Storage operator builds the collection.
      /// </summary>
      public static PSDBInfo Load(XmlReader reader)
      {
         var xs = new XmlSerializer(typeof(Storage));
         return (Storage) xs.Deserialize(reader);
      }

      public static PSDBInfo Load(TextReader reader)
      {
         var xs = new XmlSerializer(typeof(Storage));
         return (Storage) xs.Deserialize(reader);
      }

      public static PSDBInfo Load(Stream stream)
      {
         var xs = new XmlSerializer(typeof(Storage));
         return (Storage) xs.Deserialize(stream);
      }

      public static PSDBInfo Load(string file_name)
      {
         using (var stream = new FileStream(file_name, FileMode.Open, FileAccess.Read, FileShare.Read))
            return Load(stream);
      }

      public static PSDBInfo FromXmlString(string src)
      {
         return Load(new StringReader(src));
      }


      /// <summary>
      /// Table is set only in PSTableInfo's constructor, so a key cannot change after the table is
      /// inserted.
      /// </summary>
      protected override string GetKeyForItem(PSTableInfo item)
      {
         return item.Table;
      }


      /// <summary>
      /// Неявное преобразование объекта в хранимую форму.
      /// </summary>
      public static implicit operator Storage(PSDBInfo db_info)
      {
         // A null collection converts to null; otherwise each table is converted in collection
         // order, and an empty collection gives an empty array.
         if (db_info == null)
            return null;
         else
            return new Storage
            {
               Description = db_info.Description,
               Regenerate = db_info.Regenerate,
               Tables = db_info.Select(i => (PSTableInfo.Storage) i).ToArray(),
            };
      }
   }
}
