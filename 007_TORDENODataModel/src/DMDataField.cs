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
    }
}
