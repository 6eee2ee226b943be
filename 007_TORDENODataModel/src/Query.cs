/*
 * Describes a query on one table before it runs: a join tree of source tables, an optional filter,
 * a list of instructions and an optional post-processor. Prepare may run only once. It lets the
 * post-processor adjust the query, joins in the tables the filter refers to, adds default
 * instructions and validates the list, then marks the query prepared. After that the
 * post-processor can no longer be replaced. AggregateQuery adds an aggregate function name and the
 * field it applies to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace TORDENO.DataModel
{
    public abstract class Query
    {
        public Table Table { get; private set; }
        public JoinedTableTree Source { get; protected set; }
        public Database Database { get { return Table.Database; } }
        public IDataFilter Filter { get; set; }
        public bool IsPrepared { get; protected set; }
        public List<QueryInstruction> Instructions { get; private set; }
        public bool IncludeDefaultInstructions { get; set; }

        private IQueryPostProcessor f_post_processor;
        public IQueryPostProcessor PostProcessor
        {
            get { return f_post_processor; }
            set
            {
                #region Защита
                if (IsPrepared) throw new InvalidOperationException("Query: невозможно установить обработчик.");
                #endregion
                f_post_processor = value;
            }
        }

        protected Query(Table table, TableDef source = null)
        {
            #region Защита
            if (table == null) throw new ArgumentNullException("table");
            #endregion
            Instructions = new List<QueryInstruction>();
            IncludeDefaultInstructions = true;
            Table = table;
            // The join tree starts from the explicit source when one is given. Otherwise a
            // GroupTable starts from its base table's definition and any other table from its own.
            if (source != null) Source = new JoinedTableTree(source);
            else
            {
                if (table is GroupTable) Source = new JoinedTableTree((table as GroupTable).BaseTable.Defination);
                else Source = new JoinedTableTree(table.Defination);
            }
        }

        public virtual void Prepare()
        {
            CheckNotPrepared();
            // The post-processor runs first, so filter or instruction changes it makes are seen by
            // the join detection and the checks that follow.
            if (PostProcessor != null) PostProcessor.PostProcessQuery(this);
            if (Filter != null) DetectFilterJoins();
            // Defaults are added after any instructions already set. SetInstruction skips a unique
            // instruction whose type is present, so a Top(100) set earlier keeps DefaultTop out.
            if (IncludeDefaultInstructions) DoIncludeDefaultInstractions();
            CheckInstructions();
            IsPrepared = true;
        }

        private void DoIncludeDefaultInstractions()
        {
            // DISTINCT is left out when any field of the table is of the Xml type.
            if (!Table.Defination.FieldDefs.Any((i) => i.Type == SqlTypes.Xml)) SetInstruction(QueryInstruction.Distinct);
            SetInstruction(QueryInstruction.DefaultTop);
            SetInstruction(QueryInstruction.IsolationLevel(Table.Defination.DefaultIsolationLevel));
        }

        public void CheckInstructions()
        {
            #region Защита
            // Catches entries added straight to the public Instructions list, which bypass
            // SetInstruction: a null entry, or two unique instructions of the same runtime type.
            if (Instructions.Any((i) => i == null)) throw new InvalidOperationException("Query.CheckInstruction: Инструкция не может быть null.");
            if (Instructions.Where((i) => i.IsOnly).GroupBy((i) => i.GetType()).Any((i) => i.Count() > 1)) 
                throw new InvalidOperationException("Query.CheckInstruction: Уникальная инструкция дублирована.");
            #endregion
        }
        
        public void SetInstruction(QueryInstruction instruction)
        {
            #region Защита
            if (instruction == null) throw new ArgumentNullException("instraction");
            #endregion
            // A non-unique instruction is always added. A unique one is added only if no
            // instruction of the same runtime type is present; otherwise it is silently dropped
            // and the first one wins.
            if ((instruction.IsOnly && !Instructions.Any((i) => i.GetType() == instruction.GetType())) || !instruction.IsOnly)
                Instructions.Add(instruction);
        }

        protected virtual void DetectFilterJoins()
        {
            if (Filter == null) return;
            var idents = Filter.GetIdents();
            TableDefIdent[] missed;
            // Identifiers the join tree cannot join come back in missed and are handed to
            // JTM.AutoGenerateJoins on the database definition.
            if (!Source.TryJoinRange(idents, out missed))
                Database.Defination.JTM.AutoGenerateJoins(Source, missed);
        }
        
        protected void CheckNotPrepared()
        {
            if (IsPrepared) throw new DataModelException("Запрос уже подготовлен.");
        }
    }

    public class AggregateQuery : Query
    {
        public FieldDef FieldDef { get; private set; }
        public string Function { get; private set; }

        public AggregateQuery(string function, Table table, FieldDef field_def)
            : base(table, null)
        {
            #region Защита
            if (function == null) throw new ArgumentNullException("function");
            if (field_def == null) throw new ArgumentNullException("field_def");
            // The field must belong to this table's own definition; table was already null-checked
            // by the base constructor.
            if (table.Defination != field_def.ActiveTableDef) throw new ArgumentOutOfRangeException("field_def");
            #endregion
            FieldDef = field_def;
            Function = function;
        }
    }
}
