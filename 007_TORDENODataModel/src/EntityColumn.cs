/*
 * Describes a column of an EntityTableDef built from a property. The column can draw on an
 * EntityFieldDef, an EntityLookup and a DMColumnAttribute on that property. The constructor takes
 * the name, friendly name, select name, description, format and visualization level, mostly
 * preferring the attribute, then the field definition, then the lookup. It then registers itself
 * as the field definition's Column. SelectName and IsUsed are computed on each read, falling back
 * to the field definition or to the first step of the lookup's way.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace TORDENO.DataModel
{
    public sealed class EntityColumn : DBDefObject
    {
        /// <summary>
        /// Explicit select name; null means none was given, and the setter never stores an empty
        /// string.
        /// </summary>
        private string f_select_name;

        #region Public Properties

        public PropertyInfo Property { get; private set; }
        public string StringFormat { get; private set; }
        public DMVisualizationLevel VisualizationLevel { get; private set; }
        public EntityFieldDef FieldDef { get; private set; }
        public EntityLookup Lookup { get; private set; }
        /// <summary>
        /// An explicit value wins. Without one, a column with no field definition uses its
        /// FriendlyName, and otherwise the field definition's SelectColumnName.
        /// </summary>
        public string SelectName
        {
            get
            {
                if( f_select_name != null )
                {
                    return f_select_name;
                }
                if( FieldDef == null )
                {
                    return FriendlyName;
                }
                else
                {
                    return FieldDef.SelectColumnName;
                }
            }
            private set
            {
                if( f_select_name != value )
                {
                    // Empty values are stored as null so that the getter falls back to the derived
                    // name.
                    if( !string.IsNullOrEmpty( value ) )
                    {
                        f_select_name = value;
                    }
                    else
                    {
                        f_select_name = null;
                    }
                }
            }
        }
        /// <summary>
        /// The field definition's flag comes first. Then comes the reference field of the lookup's
        /// first step. If neither holds a value, the result is null.
        /// </summary>
        public bool? IsUsed
        {
            get
            {
                if( FieldDef != null && FieldDef.IsUsed != null )
                {
                    return FieldDef.IsUsed;
                }
                else if( Lookup != null && Lookup.Way.Any() )
                {
                    var tdi = Lookup.Way.First();
                    if( tdi.ReferenceFieldDef.IsUsed != null )
                    {
                        return tdi.ReferenceFieldDef.IsUsed;
                    }
                }
                return null;
            }
        }

        public EntityTableDef TableDef
        {
            get
            {
                return (EntityTableDef) Owner;
            }
        }

        /// <summary>
        /// TableDef casts Owner to EntityTableDef, so any other owner is rejected here.
        /// </summary>
        public override void SetOwner( DBObject owner )
        {
            if( !(owner is EntityTableDef) )
            {
                throw new DataModelException( "Владельцем EntityColumn может быть только EntityTableDef." );
            }
            base.SetOwner( owner );
        }

        #endregion Public Properties

        #region Constructors

        public EntityColumn( PropertyInfo property, EntityFieldDef field_def, EntityLookup lookup )
            : base( null )
        {
            if( property == null )
            {
                throw new ArgumentNullException( "property" );
            }

            this.Property = property;
            this.FieldDef = field_def;
            this.Lookup = lookup;

            var attr = property.GetCustomAttribute<DMColumnAttribute>();

            // At least one source of description is required: the attribute, a field definition or
            // a lookup.
            if( attr == null && FieldDef == null && Lookup == null )
            {
                throw new ArgumentOutOfRangeException( "property" );
            }

            // Name priority: a non-blank attribute name, then the field definition's name, then
            // the lookup's name, then the property name.
            if( attr != null && !string.IsNullOrWhiteSpace( attr.Name ) )
            {
                SetName( attr.Name );
            }
            else if( FieldDef != null )
            {
                SetName( FieldDef.Name );
            }
            else if( Lookup != null )
            {
                SetName( Lookup.Name );
            }
            else
            {
                SetName( Property.Name );
            }

            if( FieldDef != null )
            {
                // Taken from ColumnName even when that is null; an attribute friendly name below
                // can still replace it.
                this.FriendlyName = FieldDef.ColumnName;
                if( FieldDef.HasFriendlyName )
                {
                    this.SelectName = FieldDef.FriendlyName;
                }
            }
            else if( Lookup != null && Lookup.HasFriendlyName )
            {
                this.FriendlyName = Lookup.FriendlyName;
                this.SelectName = Lookup.FriendlyName;
            }

            if( attr != null )
            {
                if( !string.IsNullOrWhiteSpace( attr.FriendlyName ) )
                {
                    this.FriendlyName = attr.FriendlyName;
                }
                // A select name from the attribute overrides the one taken from the field or lookup.
                if( attr.SelectName != null )
                {
                    this.SelectName = attr.SelectName;
                }
            }

            // Description priority: a non-blank attribute description, then the field
            // definition's, then the lookup's.
            if( attr != null && !string.IsNullOrWhiteSpace( attr.Description ) )
            {
                Description = attr.Description;
            }
            else if( FieldDef != null )
            {
                Description = FieldDef.Description;
            }
            else if( Lookup != null )
            {
                Description = Lookup.Description;
            }

            if( attr != null )
            {
                StringFormat = attr.StringFormat;
            }

            // Without an attribute the level is the enum's default value.
            VisualizationLevel = attr != null ? attr.VisualizationLevel : default( DMVisualizationLevel );

            if( FieldDef != null )
            {
                // Back-link from the field definition to this column; it replaces any column
                // assigned before.
                FieldDef.Column = this;
            }
        }

        #endregion Constructors
    }
}
