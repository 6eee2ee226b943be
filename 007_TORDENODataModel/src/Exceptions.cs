/*
 * Exception types for the data model: a base DataModelException plus two subclasses that each also
 * keep the object involved, a DBObject instance or an IDataProvider, next to the message and an
 * optional inner exception.
 */
using System;

namespace TORDENO.DataModel
{
    [Serializable]
    public class DataModelException : Exception
    {
        public DataModelException(String message) : base(message) { }
        public DataModelException(String message, Exception inner_exception) : base(message, inner_exception) { }
    }

    public class DBObjectEception : DataModelException
    {
        public DBObject Instance { get; private set; }

        /// <summary>
        /// Chains to the three-argument constructor with a null inner exception.
        /// </summary>
        public DBObjectEception(DBObject instance, String message) : this(instance, message, null) { }

        public DBObjectEception(DBObject instance, String message, Exception inner_exception) : base(message, inner_exception)
        {
            Instance = instance;
        }
    }

    public class DataProviderException : DataModelException
    {
        public IDataProvider Provider { get; private set; }

        public DataProviderException(IDataProvider provider, String message, Exception inner_exception) : base(message, inner_exception)
        {
            // Unlike DBObjectEception, which accepts a null instance, this requires a provider and
            // throws ArgumentNullException before Provider is set.
            if (provider == null)
                throw new ArgumentNullException(nameof(provider));
            Provider = provider;
        }

        public DataProviderException(IDataProvider provider, String message) : this(provider, message, null) { }
    }
}
