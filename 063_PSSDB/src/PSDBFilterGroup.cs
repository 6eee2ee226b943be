/*
 * Maps a filter_group row: a node in a tree of filter groups, each holding an ordered list of
 * filters and a logic mode that defaults to And. The filter list is loaded lazily into a cached
 * in-memory list, sorted by Sorter, and AddFilter appends to that same cache. Insert and Delete
 * walk the cache, so only filters in it are saved or removed with the group. Update and
 * InsertOrUpdate always throw.
 */
namespace PSSDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Data;
    using System.Security.Cryptography;
    using System.Collections.ObjectModel;
    using System.Text.RegularExpressions;

    using TORDENO.DataModel;
    using PS3Intrf;

    [DMRecord("filter_group", "Группы фильтров")]
    public class PSDBFilterGroup : PSDBGUIDRecord
    {
        /// <summary>
        /// Cached filter list, null until the Filters getter or AddFilter first builds it;
        /// f_filters_readonly wraps the same list.
        /// </summary>
        private List<PSDBFilter> f_filters;
        /// <summary>
        /// A null parent_group marks a top-level group; ChildGroups is the reverse side of this
        /// reference.
        /// </summary>
        [DMMasterReference("filter_group", "parent_group", allow_nulls: true)]
        public EntityMasterReference<Guid, PSDBFilterGroup> ParentGroup { get; private set; }

        /// <summary>
        /// Stored as an int column; the public Logic property casts it to and from PSDBGroupLogic.
        /// </summary>
        [DMDataField("logic")]
        private int _Logic { get; set; }
        public PSDBGroupLogic Logic
        {
            get { return (PSDBGroupLogic)_Logic; }
            set { _Logic = (int)value; }
        }

        [DMNestedTable("filter_group", "parent_group")]
        public EntityTable<PSDBFilterGroup> ChildGroups { get; private set; }

        private ReadOnlyCollection<PSDBFilter> f_filters_readonly;
        public IReadOnlyList<PSDBFilter> Filters
        { 
            get 
            {
                // The first read loads rows from _Filters in ascending Sorter order; every later
                // read returns the same cached list, so rows added to the table afterwards are not
                // seen here.
                if(f_filters == null)
                {
                    f_filters = new List<PSDBFilter>(_Filters.Select(_Filters.Asc(i => i.Sorter)));
                    f_filters_readonly = f_filters.AsReadOnly();
                }
                return f_filters_readonly; 
            }
        }

        [DMNestedTable("filter", "group")]
        public EntityTable<PSDBFilter> _Filters { get; private set; }

        [DMNestedTable("filter_form", "filter_group")]
        private EntityTable<PSDBFilterForm> _ChildForms { get; set; }

        private object f_lock = new object();

        public PSDBFilterGroup(EntityRecord<PSDBFilterGroup> wrapper) : base(wrapper)
        {
            this.Logic = PSDBGroupLogic.And;
        }

        /// <summary>
        /// Adds a filter in memory only; it reaches the database when Insert is called on this
        /// group.
        /// </summary>
        public void AddFilter(PSDBFilter filter)
        {
            if(filter == null)
                throw new ArgumentNullException("filter");

            // Re-points the filter at this group so that its later Insert stores the right group
            // key.
            if(filter.Group.TypedKey != this.ID)
                filter.Group.TypedKey = this.ID;

            lock(f_lock)
            {
                // If AddFilter runs before Filters was ever read, the cache starts empty, and the
                // Filters getter then returns only filters added this way without loading
                // _Filters.
                if(f_filters == null)
                {
                    f_filters = new List<PSDBFilter>();
                    f_filters_readonly = f_filters.AsReadOnly();
                }
                f_filters.Add(filter);
            }
        }

        public override bool Delete()
        {
            // Filters are deleted before the group row they reference.
            foreach(var filter in this.Filters)
                filter.Delete();

            return base.Delete();
        }

        public override object Insert()
        {
            // The group row is written before its filters, so the key they point to already
            // exists.
            var key = base.Insert();

            foreach(var filter in this.Filters)
                filter.Insert();

            return key;
        }

        public override void InsertOrUpdate()
        {
            throw new NotImplementedException("Группа фильтров не может быть изменена.");
        }

        public override bool Update()
        {
            throw new NotImplementedException("Группа фильтров не может быть изменена.");
        }

        public override string ToString()
        {
            // Groups have no name column, so the GUID identifies them in text, for example
            // "FilterGroup_" followed by the ID.
            return "FilterGroup_" + this.ID.ToString();
        }
    }
}
