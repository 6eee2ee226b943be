/*
 * A Record whose fields are created as DMDataField objects, which keep their value in memory and
 * store DBNull as null.
 */
namespace TORDENO.DataModel
{
    public sealed class DMDataRecord : Record
    {
        #region Constructor

        public DMDataRecord( Table table )
            : base( table )
        {
        }

        #endregion Constructor

        #region Protected Methods

        protected override Field CreateField( FieldDef fd )
        {
            return new DMDataField( fd );
        }

        #endregion Protected Methods
    }
}
