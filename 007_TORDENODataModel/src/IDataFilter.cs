using System.Data.Common;

namespace TORDENO.DataModel
{
    /// <summary>
    /// Filter contract: renders SQL text and reports the tables it references.
    /// </summary>
    public interface IDataFilter
    {
        string GenerateFilterString( IDataQueryContext context, bool use_alias );
        TableDefIdent[] GetIdents();
    }
}
