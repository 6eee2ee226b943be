/*
 * Defines channel identities with value equality, and the data item that carries one.
 * PSChannelIdent leaves typed equality and hashing to subclasses, and its object-level Equals
 * forwards to the typed one only for PSChannelIdent instances. DefaultChanelIdent keeps a shared
 * instance in Value and equals any other instance of its type. PSData falls back to that shared
 * instance when no channel is given.
 */
using System;

namespace PSServerIntrf
{
    public abstract class PSChannelIdent : IEquatable<PSChannelIdent>
    {
        #region Properties

        public IPSFilter Source { get; private set; }
        public PSChannelIdent Parent { get; private set; }

        #endregion

        #region Constructors

        protected PSChannelIdent(IPSFilter source, PSChannelIdent parent)
        {
            Source = source;
            Parent = parent;
        }

        #endregion

        #region Methods

        public abstract bool Equals(PSChannelIdent other);

        public override bool Equals(object obj)
        {
            return obj != null && obj is PSChannelIdent && Equals((PSChannelIdent)obj);
        }

        public abstract override int GetHashCode();

        #endregion
    }

    public sealed class DefaultChanelIdent : PSChannelIdent
    {
        static public DefaultChanelIdent Value { get; private set; }

        static DefaultChanelIdent()
        {
            DefaultChanelIdent.Value = new DefaultChanelIdent();
        }

        public DefaultChanelIdent() : base(null, null) { }

        /// <summary>
        /// Every DefaultChanelIdent equals every other, so a newly constructed one matches Value;
        /// the constant hash 0 keeps equal instances consistent.
        /// </summary>
        public override bool Equals(PSChannelIdent other)
        {
            return other != null && other is DefaultChanelIdent;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "DefaultChanel";
        }
    }

    public sealed class PSData
    {
        #region Properties

        public object Data { get; private set; }
        public PSChannelIdent ChannelIdent { get; private set; }
        public bool? SaveData { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Null data throws ArgumentNullException, and a null channel becomes
        /// DefaultChanelIdent.Value, so ChannelIdent is never null. When write is omitted, SaveData
        /// stays null rather than false.
        /// </summary>
        public PSData(object data, PSChannelIdent chanel_info, bool? write = null)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            this.Data = data;

            if (chanel_info == null)
                chanel_info = DefaultChanelIdent.Value;
            ChannelIdent = chanel_info;

            SaveData = write;
        }

        #endregion
    }
}
