using System;

namespace TORDENO.DataModel
{
    public sealed class DMDataField : Field
    {
        private object f_value;

        #region Public Properties

        public override object Value
        {
            get
            {
                return f_value;
            }
            set
            {
                // DBNull from data readers is normalized to null, so HasValue-style checks see a
                // single empty state.
                f_value = value is DBNull ? null : value;
            }
        }

        #endregion Public Properties

        #region Constructor

        public DMDataField( FieldDef fd )
            : base( fd )
        {
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Copies part of a byte[] value, as IDataRecord.GetBytes does; without a buffer it returns the length.
        /// </summary>
        public override long GetBytes( long fieldOffset, byte[] buffer, int bufferoffset, int length )
        {
            byte[] data = (byte[])f_value;
            if( buffer == null )
                return data.Length;
            int count = (int)Math.Max( 0, Math.Min( length, data.Length - fieldOffset ) );
            Array.Copy( data, fieldOffset, buffer, bufferoffset, count );
            return count;
        }

        /// <summary>
        /// Copies part of a string value, as IDataRecord.GetChars does; without a buffer it returns the length.
        /// </summary>
        public override long GetChars( long fieldOffset, char[] buffer, int bufferoffset, int length )
        {
            string data = (string)f_value;
            if( buffer == null )
                return data.Length;
            int count = (int)Math.Max( 0, Math.Min( length, data.Length - fieldOffset ) );
            data.CopyTo( (int)fieldOffset, buffer, bufferoffset, count );
            return count;
        }

        #endregion Public Methods
    }
}
