/*
 * Extends Query with a list of sort fields and a longer Prepare: it joins the steps of the root
 * definition's join ways, runs the base preparation, then joins the tables that non-root sort
 * fields need.
 */
using System.Collections.Generic;
using System.Linq;

namespace TORDENO.DataModel
{
    public class SelectQuery : Query
    {
        public List<SortFieldIdentInfo> SortFields { get; private set; }

        public SelectQuery(Table table, TableDef source = null)
            : base(table, source)
        {
            SortFields = new List<SortFieldIdentInfo>();
        }

        public override void Prepare()
        {
            // Checked here as well, so a second Prepare throws before AddKnownJoiners changes the
            // join tree again.
            CheckNotPrepared();
            AddKnownJoiners();
            base.Prepare();
            // Sorting may go by fields of joined tables: they are joined as the filter's are.
            TableDefIdent[] missed;
            if (!Source.TryJoinRange(SortFields.Select(i => i.FieldDefIdent.TableDefIdent).Where(i => !i.IsRoot).ToArray(), out missed))
                Database.Defination.JTM.AutoGenerateJoins(Source, missed);
        }

        private void AddKnownJoiners()
        {
            // Every step of a way except its last is joined, so a way of three steps joins only
            // its first two, each with JoinType.Auto.
            foreach (var way in Table.Defination.GetJoinWays())
                foreach (var join in way.Take(way.Length - 1))
                    Source.Join(join, JoinType.Auto);
        }
    }
}
