/*
 * Holds one sort key for a query: the required field identifier, a SortOrder value, and an
 * optional join way that defaults to null.
 */
using System;
using System.Data.SqlClient;

namespace TORDENO.DataModel
{
    public sealed class SortFieldIdentInfo
    {
        public FieldDefIdent FieldDefIdent { get; private set; }
        public SortOrder Order { get; private set; }
        public JoinWay Way { get; private set; }

        public SortFieldIdentInfo(FieldDefIdent field_def_ident, SortOrder order, JoinWay way = null)
        {
            #region Защита
            if (field_def_ident == null) throw new ArgumentNullException("field_def_ident");
            #endregion
            FieldDefIdent = field_def_ident;
            Order = order;
            Way = way;
        }
    }
}
