/*
 * Exception raised by the MSSQL provider, which passes the provider, the message and, where given,
 * the inner exception straight to DataProviderException.
 */
using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
    public class MSSQLProviderException : DataProviderException
    {
        public MSSQLProviderException(MSSQLProvider provider, string message, System.Exception inner_exception)
            : base(provider, message, inner_exception)
        {
        }

        public MSSQLProviderException(MSSQLProvider provider, string message)
            : base(provider, message)
        {
        }
    }
}
