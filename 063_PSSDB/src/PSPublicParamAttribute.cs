/*
 * Marks properties with a PSPublicParamType value, which callers read back through Type.
 */
using System;

namespace PSSDB
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PSPublicParamAttribute : Attribute
    {
        /// <summary>
        /// The private setter means only the constructor assigns this tag.
        /// </summary>
        public PSPublicParamType Type { get; private set; }

        public PSPublicParamAttribute(PSPublicParamType type)
        {
            Type = type;
        }
    }
}
