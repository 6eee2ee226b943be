/*
 * Builds query post-processors for entity tables according to their record type. Oper tables get a
 * processor that restricts queries to records not marked hidden. Tables of other PSDBIntRecord
 * subclasses get a generic processor that adds no filter, and any other table yields null. Each
 * processor accepts every record in FilterRecord, so any narrowing happens only through the query
 * filter.
 */
using System;
using System.Linq.Expressions;

using TORDENO.DataModel;
using PSSDB;

namespace PSClient2
{
    static class SelectRefProcessors
    {
        #region Inner Classes

        class Processor<TRecord> : IQueryPostProcessor<TRecord>, IQueryPostProcessor
            where TRecord : PSDBIntRecord
        {
            #region Public Properties

            public EntityTable<TRecord> Table { get; private set; }

            #endregion

            #region Constructor

            public Processor(EntityTable<TRecord> table)
            {
                Table = table;
            }

            #endregion

            #region IQueryPostProcessor<TRecord> Members

            public virtual bool FilterRecord(TRecord record)
            {
                return true;
            }

            #endregion

            #region IQueryPostProcessor Members

            /// <summary>
            /// Joins the new filter to any existing one with And, so earlier conditions are kept.
            /// When CreateFilter returns null, the query is left unchanged.
            /// </summary>
            public virtual void PostProcessQuery(Query query)
            {
                var old_filter = query.Filter;
                var new_filter = CreateFilter();
                if (new_filter != null)
                {
                    if (old_filter != null)
                    {
                        query.Filter = new DataFilters.And(old_filter, new_filter);
                    }
                    else
                    {
                        query.Filter = new_filter;
                    }
                }
            }

            protected virtual IDataFilter CreateFilter()
            {
                return null;
            }

            public void Refresh()
            {
            }
            #endregion
        }

        class OperProcessor : Processor<PSDBOper>
        {
            public OperProcessor(EntityTable<PSDBOper> table)
                : base(table)
            {
            }

            #region Protected Methods

            /// <summary>
            /// Produces the hidden-record exclusion that PostProcessQuery then joins to the query.
            /// </summary>
            protected override IDataFilter CreateFilter()
            {
                return Table.Filter(( PSDBOper i ) => i.IsHidden == false );
            }

            #endregion
        }

        #endregion

        #region Public Methods

        public static IQueryPostProcessor GetPostProcessor(Table table)
        {
            if (!(table is BaseEntityTable)) return null;
            BaseEntityTable entity_table = (table as BaseEntityTable);
            Type record_type = entity_table.RecordType;
            if (record_type == typeof(PSDBOper))
            {
                return new OperProcessor((EntityTable<PSDBOper>)entity_table);
            }
            else if (record_type.IsSubclassOf(typeof(PSDBIntRecord)))
            {
                // Reflection closes Processor over the runtime record type. The table must be an
                // EntityTable of that type for the constructor to match; otherwise CreateInstance
                // throws.
                return (IQueryPostProcessor)Activator.CreateInstance(typeof(Processor<>).MakeGenericType(record_type), entity_table);
            }
            return null;
        }

        #endregion
    }
}
