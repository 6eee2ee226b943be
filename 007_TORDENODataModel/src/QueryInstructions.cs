/*
 * Defines the instructions a query can carry, each a named object whose IsOnly flag allows at most
 * one instance of its runtime type per query. Distinct and DefaultTop are single instances created
 * once by the static constructor and shared by every query that includes them. Top and
 * IsolationLevel build a new instance on each call. DefaultIsolationLevelAttribute carries an
 * isolation level for a class.
 */
using System;
using System.Data;

namespace TORDENO.DataModel
{
    public abstract class QueryInstruction
    {
        public string Name { get; private set; }
        public bool IsOnly { get; private set; }

        static QueryInstruction()
        {
            Distinct = new QueryInstructionDistinct();
            DefaultTop = new QueryInstructionTop();
            None = new QueryInstruction[0];
        }

        protected QueryInstruction(string name, bool is_only)
        {
            #region Защита
            // Name must contain a non-whitespace character; it is what ToString returns for
            // instructions that do not override it.
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentOutOfRangeException("name");
            #endregion
            Name = name;
            IsOnly = is_only;
        }

        public override string ToString()
        {
            return Name;
        }

        public static QueryInstruction Distinct { get; private set; }
        public static QueryInstruction DefaultTop { get; private set; }

        public static QueryInstruction Top(int count)
        {
            return new QueryInstructionTop(count);
        }

        public static QueryInstruction IsolationLevel(System.Data.IsolationLevel level)
        {
            return new QueryInstructionIsolationLevel(level);
        }

        public static QueryInstruction[] None { get; set; }
    }

    public sealed class QueryInstructionTop : QueryInstruction
    {
        /// <summary>
        /// Row limit used by the parameterless constructor, and therefore by the shared DefaultTop
        /// instance.
        /// </summary>
        public const int DEFAULT_COUNT = 2560000;
        public int Count { get; private set; }

        public QueryInstructionTop(int count)
            : base("TOP", true)
        {
            #region Защита
            // Zero and negative counts are rejected with ArgumentOutOfRangeException.
            if (count < 1) throw new ArgumentOutOfRangeException("count");
            #endregion
            Count = count;
        }

        public QueryInstructionTop()
            : this(DEFAULT_COUNT)
        {
        }

        public override string ToString()
        {
            // Renders, for example, as "TOP 2560000" for DefaultTop.
            return string.Format("{0} {1}", Name, Count);
        }
    }

    public sealed class QueryInstructionDistinct : QueryInstruction
    {
        public QueryInstructionDistinct()
            : base("DISTINCT", true)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DefaultIsolationLevelAttribute : Attribute
    {
        public IsolationLevel Level { get; private set; }

        public DefaultIsolationLevelAttribute(IsolationLevel level)
        {
            Level = level;
        }
    }

    public sealed class QueryInstructionIsolationLevel : QueryInstruction
    {
        public IsolationLevel Level { get; private set; }

        /// <summary>
        /// Unique like TOP and DISTINCT, so a query keeps only the first isolation level set
        /// through SetInstruction.
        /// </summary>
        public QueryInstructionIsolationLevel(IsolationLevel level)
            : base("ISOLATION_LEVEL", true)
        {
            Level = level;
        }
    }
}
