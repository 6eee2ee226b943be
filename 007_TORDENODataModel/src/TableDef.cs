/*
 * Describes one database table in the schema model. It owns a collection of field definitions and
 * a collection of index definitions, and its owner must be a DatabaseDef. Four special fields are
 * cached: primary key, code, name and date. The add hooks fill these caches, a clear of the fields
 * resets them, and a child change re-validates the table and rescans the fields. Checks before an
 * add reject entries that are not fields, duplicate names and a second special field. The class
 * also resolves "->" field paths through reference fields into a FieldDef plus a JoinWay, and it
 * picks a default sort order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Property setters call CheckWritable before storing a value, so a change is refused whenever
    /// the base object is not writable.
    /// </summary>
    public class TableDef : DBDefObject
    {
        // Конструкторы
        public TableDef( string name )
            : base( name )
        {
            // Both collections are built with this table. The hooks below compare their collection
            // argument against these exact instances by reference, which is why the setters stay
            // private and the instances are never replaced.
            FieldDefs = new DbNamedObjectCollection<FieldDef>( this );
            IndexDefs = new DbNamedObjectCollection<IndexDef>( this );

            // A null PrimaryKey means "no key yet". CheckFieldDefAdd relies on this to allow the
            // first primary-key field.
            PrimaryKey = null;
        }
        // Поля
        ISet<object> f_allowed_keys;
        /// <summary>
        /// New tables default to ReadCommitted until DefaultIsolationLevel is set.
        /// </summary>
        IsolationLevel f_default_isolation_level = IsolationLevel.ReadCommitted;
        bool f_show_contained_filter = true;
        // Свойства
        public DbNamedObjectCollection<FieldDef> FieldDefs { get; private set; }
        public DbNamedObjectCollection<IndexDef> IndexDefs { get; private set; }
        public FieldDef PrimaryKey { get; private set; }
        public FieldDef NameField { get; private set; }
        public FieldDef CodeField { get; private set; }
        public FieldDef DateField { get; private set; }
        /// <summary>
        /// The cast of a null Owner yields null, so this is null while the table is detached.
        /// SetOwner below allows only DatabaseDef or null as the owner.
        /// </summary>
        public DatabaseDef DatabaseDef { get { return (DatabaseDef)Owner; } }

        public bool ShowContainedFilter
        {
            get { return f_show_contained_filter; }
            set
            {
                // If CheckWritable throws, the stored value stays unchanged.
                CheckWritable();
                f_show_contained_filter = value;
            }
        }

        public IsolationLevel DefaultIsolationLevel
        {
            get
            {
                return f_default_isolation_level;
            }
            set
            {
                CheckWritable();
                f_default_isolation_level = value;
            }
        }

        /// <summary>
        /// This is null by default, and the assigned set is stored by reference.
        /// </summary>
        public ISet<object> AllowedKeys
        {
            get
            {
                return f_allowed_keys;
            }
            set
            {
                CheckWritable();
                f_allowed_keys = value;
            }
        }
        // Методы
        
        public override void SetOwner( DBObject owner )
        {
            // A null owner is allowed, so a table can be detached. Any owner other than a
            // DatabaseDef throws before the base class stores it.
            if ( owner != null && !( owner is DatabaseDef ) )
            {
                throw new DBObjectEception( this, "Хозяин может быть только DatabaseDef." );
            }

            base.SetOwner( owner );
        }

        /// <summary>
        /// Возвращает массив объектов JTTFieldIdent, которые соответствуют всем полям этой таблицы.
        /// </summary>
        /// <param name="source">JoinedTable будущего запроса.</param>
        /// <returns>Массив JTTFieldIdent.</returns>
        public virtual JTTFieldIdent[] GetSelectionFields( JoinedTableTree source )
        {
            // Every field is mapped in FieldDefs.OrderedList order through source.ChooseIdent, so
            // the result has one entry per field and keeps that order.
            return (
                from i in FieldDefs.OrderedList
                select source.ChooseIdent( i )
            ).ToArray();
        }

        public virtual JoinWay[] GetJoinWays()
        {
            // This default returns an empty array. Subclasses can override it to supply join ways.
            return new JoinWay[] { };
        }

        // Слежение за изменениями
        public override void NotifyChildChanged( DBObject obj )
        {
            base.NotifyChildChanged( obj );
            // Validate runs before the SingleOrDefault rescans. That way, a second flagged field
            // raises the descriptive DBObjectEception instead of SingleOrDefault's
            // InvalidOperationException.
            Validate();

            PrimaryKey = FieldDefs.SingleOrDefault( i => i.IsPrimaryKey );
            CodeField = FieldDefs.SingleOrDefault( i => i.IsCodeField );
            NameField = FieldDefs.SingleOrDefault( i => i.IsNameField );
            DateField = FieldDefs.SingleOrDefault( i => i.IsDateField );
        }

        public override void BeforeCollectionAdd( object collection, DBObject obj )
        {
            base.BeforeCollectionAdd( collection, obj );

            // An object that is not a DBNamedObject becomes null here. The check below then
            // rejects it with ArgumentNullException("obj"), even though the original argument was
            // not null.
            DBNamedObject nraw_object = obj as DBNamedObject;
            CheckCollectionNotifyArgs( collection, nraw_object );

            // Only additions to FieldDefs get the type, name and special-field checks. Additions
            // to IndexDefs pass only the null checks.
            if ( collection == FieldDefs )
            {
                CheckIsFieldDef( nraw_object );
                // This cast cannot fail, because CheckIsFieldDef has just thrown for anything that
                // is not a FieldDef.
                CheckFieldDefAdd( (FieldDef)obj );
            }
        }

        public override void NotifyCollectionAdd( object collection, DBObject obj )
        {
            base.NotifyCollectionAdd( collection, obj );

            if ( collection == FieldDefs )
            {
                FieldDef fd = (FieldDef)obj;

                // BeforeCollectionAdd already refused a second flagged field, so these assignments
                // only fill empty caches.
                if ( fd.IsPrimaryKey )   PrimaryKey = fd;
                if ( fd.IsCodeField )    CodeField = fd;
                if ( fd.IsNameField )    NameField = fd;
                if ( fd.IsDateField )    DateField = fd;

                // Index is set to the position of the last slot, which assumes the new field is
                // appended. For example, the third field added gets Index 2. Validate's
                // Skip(fd.Index + 1) depends on this numbering.
                fd.Index = FieldDefs.Count - 1;
            }
        }

        public override void NotifyCollectionCleared( object collection )
        {
            base.NotifyCollectionCleared( collection );

            // Clearing IndexDefs leaves the caches alone. Only clearing the fields resets them.
            if ( collection == FieldDefs )
            {
                // PrimaryKey, CodeField, NameField and DateField are all reset here.
                PrimaryKey = null;
                CodeField = null;
                NameField = null;
                DateField = null;
            }
        }

        public TableDefIdent CreateIdent()
        {
            // Builds a table identity for this definition, passing null as the second constructor
            // argument.
            return new TableDefIdent( this, null );
        }

        private void Validate()
        {
            // primary key - не более одного
            if ( FieldDefs.Count( fd => fd.IsPrimaryKey ) > 1 )
            {
                throw new DBObjectEception
                (
                    this,
                    string.Format( "{0} может иметь только один первичный ключ.", this )
                );
            }

            // code field - не более одного
            if ( FieldDefs.Count( fd => fd.IsCodeField ) > 1 )
            {
                throw new DBObjectEception
                (
                    this,
                    string.Format( "{0} может иметь только один CodeField.", this )
                );
            }

            // name field - не более одного
            if ( FieldDefs.Count( fd => fd.IsNameField ) > 1 )
            {
                throw new DBObjectEception
                (
                    this,
                    string.Format( "{0} может иметь только один NameField.", this )
                );
            }

            // date field - не более одного
            if ( FieldDefs.Count( fd => fd.IsDateField ) > 1 )
            {
                throw new DBObjectEception
                (
                    this,
                    string.Format( "{0} может иметь только один DateField.", this )
                );
            }

            // auto_inc - не более одного
            if ( FieldDefs.Count( fd => fd.IsAutoInc ) > 1 )
            {
                throw new DBObjectEception
                (
                    this,
                    string.Format( "{0} может иметь только одно AutoInc поле.", this )
                );
            }

            // ссылочные поля
            foreach ( FieldDef fd in FieldDefs.Where( i => i.IsReference ) )
            {
                if ( FieldDefs.Skip( fd.Index + 1 ).Any
                (
                    i => i.MasterTableDef == fd.MasterTableDef
                         &&
                         i.Name == fd.Name
                ) )
                {
                    throw new DBObjectEception
                    (
                        this,
                        string.Format( "Имеется более 1 ссылки на таблицу {0}.", fd.MasterTableDef )
                    );
                }
            }
        }

        private void CheckIsFieldDef( DBNamedObject obj )
        {
            // Only FieldDef instances may enter FieldDefs; any other named object throws
            // DBObjectInvalidChildException.
            if ( !( obj is FieldDef ) )
            {
                throw new DBObjectInvalidChildException
                (
                    this,
                    obj,
                    string.Format( "Невозможно добавить {0} к {1}.Fields.", obj, this )
                );
            }
        }

        private void CheckFieldDefAdd( FieldDef fd )
        {
            // Duplicate detection uses the collection's own name lookup, so the name comparison
            // follows whatever rules ContainsKey applies.
            if ( FieldDefs.ContainsKey( fd.Name ) )
            {
                throw new DBObjectDublicatedException( fd );
            }

            // These checks read the cached properties, so they are correct only while the caches
            // match the collection. The add, clear and child-change hooks keep them in step.
            if ( PrimaryKey != null && fd.IsPrimaryKey )
            {
                throw new DBObjectInvalidChildException
                (
                    this,
                    fd,
                    string.Format( "{0} уже содержит первичный ключ {1}.", this, PrimaryKey )
                );
            }

            if ( CodeField != null && fd.IsCodeField )
            {
                throw new DBObjectInvalidChildException
                (
                    this,
                    fd,
                    string.Format( "{0} уже содержит CodeField {1}.", this, CodeField )
                );
            }

            if ( NameField != null && fd.IsNameField )
            {
                throw new DBObjectInvalidChildException
                (
                    this,
                    fd,
                    string.Format( "{0} уже содержит NameField {1}.", this, NameField )
                );
            }

            if ( DateField != null && fd.IsDateField )
            {
                throw new DBObjectInvalidChildException
                (
                    this,
                    fd,
                    string.Format( "{0} уже содержит DateField {1}.", this, DateField )
                );
            }
        }

        private static void CheckCollectionNotifyArgs( object collection, DBNamedObject obj )
        {
            // Both arguments are required. A null collection or object throws before any type
            // check.
            if ( collection == null )
            {
                throw new ArgumentNullException( "collection" );
            }

            if ( obj == null )
            {
                throw new ArgumentNullException( "obj" );
            }
        }

        // полезности
        public virtual SortFieldIdentInfo[] GetAutoSorters()
        {
            // The capacity is set to the field count, because the list can never hold more entries
            // than there are fields.
            var list = new List<SortFieldIdentInfo>( FieldDefs.Count );

            // The fallback chain stops at the first step that yields anything: date fields first,
            // then name fields, then code fields, then the primary key. Every sorter is ascending.
            // Example: a table with no date field but a name field Title gets one ascending sorter
            // on Title.
            list.AddRange
            (
                FieldDefs.OrderedList.Where( i => i.IsDateField ).Select( i =>
                    new SortFieldIdentInfo( i.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending ) )
            );

            if ( list.Count == 0 )
            {
                list.AddRange
                (
                    FieldDefs.OrderedList.Where( i => i.IsNameField ).Select( i =>
                        new SortFieldIdentInfo( i.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending ) )
                );

                if ( list.Count == 0 )
                {
                    list.AddRange
                    (
                        FieldDefs.OrderedList.Where( i => i.IsCodeField ).Select( i =>
                            new SortFieldIdentInfo( i.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending ) )
                    );

                    // This step is reached only when no field carries the date, name or code flag.
                    // If there is no primary key either, the result is an empty array.
                    if ( list.Count == 0 && PrimaryKey != null )
                    {
                        list.Add( new SortFieldIdentInfo( PrimaryKey.CreateIdent(), System.Data.SqlClient.SortOrder.Ascending ) );
                    }
                }
            }

            return list.ToArray();
        }

        public bool TryParseFieldPath( string path, out FieldDef fd, out JoinWay way )
        {
            if ( path == null )
                throw new ArgumentNullException( "path" );

            fd = null;
            way = null;

            // The path is split on "->". A single segment is a direct lookup in this table's
            // fields, and way stays null in that case.
            string[] pas = path.Split( new string[] { "->" }, StringSplitOptions.None );
            
            if ( pas.Length == 0 )
            {
                return false;
            }
            else if ( pas.Length == 1 )
            {
                // On success fd is the field and way stays null, because no join is needed.
                return FieldDefs.TryGetValue( pas[0], out fd );
            }
            else
            {
                // Example: "Customer->City->Name" requires Customer and City to be reference
                // fields. The join way receives two TableDefIdents, and Name is then looked up in
                // City's master table.
                JoinWay jw = new JoinWay();

                TableDef table_def = this;

                foreach ( string p in pas.Take( pas.Length - 1 ) )
                {
                    FieldDef fd_m;

                    // Each segment before the last must name a reference field; otherwise the walk
                    // stops and returns false with fd and way still null.
                    if ( !table_def.FieldDefs.TryGetValue( p, out fd_m ) || !fd_m.IsReference )
                    {
                        return false;
                    }

                    TableDefIdent tdi = new TableDefIdent( fd_m );

                    jw.Add( tdi );

                    // The walk moves to the referenced table, so the next segment is looked up
                    // there.
                    table_def = fd_m.MasterTableDef;
                }

                if ( !table_def.FieldDefs.TryGetValue( pas[ pas.Length - 1 ], out fd ) )
                {
                    return false;
                }

                // way is assigned only on success, so a caller never receives a partial join
                // chain.
                way = jw;
                return true;
            }
        }

        public void ParseFieldPath( string path, out FieldDef fd, out JoinWay way )
        {
            // This wrapper has the same outputs as TryParseFieldPath but throws FormatException
            // with the offending path instead of returning false.
            if ( !TryParseFieldPath( path, out fd, out way ) )
            {
                throw new FormatException( string.Format( "Неверный путь к полю: {0}.", path ) );
            }
        }
    }
}
