using System.Collections.Generic;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Per-query state used while filters render SQL. It resolves table and field names with or
    /// without aliases. AddParameter records a value and returns the text that stands for it in the
    /// SQL string, and Parameters exposes the collected name/value pairs.
    /// </summary>
    public interface IDataQueryContext
    {
        string GetTableName( JoinedTableTreeNode jtn, bool use_alias );

        string GetFieldName( JTTFieldIdent field_ident, bool use_alias );
        string GetFieldName( FieldDefIdent fdi, bool use_alias );
        string GetFieldName( FieldDef field_def, bool use_alias );

        string TransformName( string name );

        string AddParameter( object value );

        IEnumerable<KeyValuePair<string, object>> Parameters { get; }

        IDataProvider Provider { get; }
        Query Query { get; }
    }
}
