/*
 * Defines SQL WHERE-clause filter nodes that can be nested into a tree. Leaf filters (comparisons,
 * IsNull, Match) render one field against a value. Not, And and Or wrap other IDataFilter
 * instances. Each node renders itself through GenerateFilterString, getting field names and
 * parameter placeholders from the IDataQueryContext it is given. GetIdents reports the tables a
 * node touches.
 */
using System;

namespace TORDENO.DataModel
{
    public static class DataFilters
    {
        /// <summary>
        /// Each comparison class here only supplies its SQL operator text. BinaryDataFilter does
        /// the rest with the field identity and value passed through the constructor.
        /// </summary>
        public sealed class Equals : BinaryDataFilter
        {
            protected override string Operator { get { return "="; } }
            public Equals( FieldDefIdent field_def_ident, object value ) : base( field_def_ident, value ) { }
        }

        public sealed class IsNull : IDataFilter
        {
            /// <summary>
            /// Set once in the constructor, which rejects null, so GenerateFilterString and
            /// GetIdents can dereference it without checks.
            /// </summary>
            private FieldDefIdent f_field_def_ident;

            public IsNull( FieldDefIdent fdi )
            {
                if ( fdi == null )
                {
                    throw new ArgumentNullException( "fdi" );
                }

                f_field_def_ident = fdi;
            }
            
            public string GenerateFilterString( IDataQueryContext context, bool use_alias )
            {
                // The field is rendered with the context's naming rules, so use_alias decides
                // whether the alias or the plain table name qualifies it. No parameter is added.
                return string.Format( "{0} is NULL", context.GetFieldName( f_field_def_ident, use_alias ) );
            }

            public TableDefIdent[] GetIdents()
            {
                return new TableDefIdent[] { f_field_def_ident.TableDefIdent };
            }
        }

        public sealed class Match : IDataFilter
        {
            private FieldDefIdent f_field_def_ident;
            /// <summary>
            /// The search text after single quotes, line feeds and carriage returns have been
            /// removed.
            /// </summary>
            private string f_match;

            public Match( FieldDefIdent fdi, string match )
            {
                if ( fdi == null )
                {
                    throw new ArgumentNullException( "fdi" );
                }

                if ( match == null )
                {
                    throw new ArgumentNullException( "match" );
                }

                f_field_def_ident = fdi;
                // Example: "O'Neil\r\n" is stored as "ONeil". A null match is rejected above,
                // before Replace is reached.
                f_match = match.Replace( "'", "" ).Replace( "\n", "" ).Replace( "\r", "" );
            }

            public string GenerateFilterString( IDataQueryContext context, bool use_alias )
            {
                // The text is wrapped in % on both sides and passed as a parameter, not inlined.
                // This gives a contains-match: "ONeil" becomes the parameter value "%ONeil%", and
                // the SQL reads "<field> like <placeholder>".
                return string.Format( "{0} like {1}", context.GetFieldName( f_field_def_ident, use_alias ), context.AddParameter( "%" + f_match + "%" ) );
            }

            public TableDefIdent[] GetIdents()
            {
                // Only the field's own table is reported, because a leaf filter references exactly
                // one field.
                return new TableDefIdent[] { f_field_def_ident.TableDefIdent };
            }
        }

        public sealed class NotEquals : BinaryDataFilter
        {
            protected override string Operator { get { return "!="; } }
            public NotEquals( FieldDefIdent field_def_ident, object value ) : base( field_def_ident, value ) { }
        }

        public sealed class Bigger : BinaryDataFilter
        {
            protected override string Operator { get { return ">"; } }
            public Bigger( FieldDefIdent field_def_ident, object value ) : base( field_def_ident, value ) { }
        }

        public sealed class BiggerEquals : BinaryDataFilter
        {
            protected override string Operator { get { return ">="; } }
            public BiggerEquals( FieldDefIdent field_def_ident, object value ) : base( field_def_ident, value ) { }
        }

        public sealed class Smaller : BinaryDataFilter
        {
            protected override string Operator { get { return "<"; } }
            public Smaller( FieldDefIdent field_def_ident, object value ) : base( field_def_ident, value ) { }
        }

        public sealed class SmallerEquals : BinaryDataFilter
        {
            protected override string Operator { get { return "<="; } }
            public SmallerEquals( FieldDefIdent field_def_ident, object value ) : base( field_def_ident, value ) { }
        }

        /// <summary>
        /// Negates one nested filter. UnaryDataFilter renders the wrapped filter with the NOT
        /// operator.
        /// </summary>
        public sealed class Not : UnaryDataFilter
        {
            protected override string Operator { get { return "NOT"; } }
            public Not( IDataFilter filter ) : base( filter ) { }
        }

        /// <summary>
        /// And and Or take any number of child filters through params. MultiDataFilter joins them
        /// with the operator text.
        /// </summary>
        public sealed class And : MultiDataFilter
        {
            protected override string Operator { get { return "AND"; } }
            public And( params IDataFilter[] filters ) : base( filters ) { }
        }

        public sealed class Or : MultiDataFilter
        {
            protected override string Operator { get { return "OR"; } }
            public Or( params IDataFilter[] filters ) : base( filters ) { }
        }
    }
}
