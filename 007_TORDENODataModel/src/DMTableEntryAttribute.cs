using System;

namespace TORDENO.DataModel
{
    /// <summary>
    ///  Атрибут, указывающий на наличие DMTableAttribute у класса, 
    /// к которому принадлежит данный атрибут или который является 
    /// его предком.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class DMTableEntryAttribute : Attribute
    {
        /// <summary>
        /// Carries no data of its own; only its presence on a property is meaningful.
        /// </summary>
        public DMTableEntryAttribute()
            : base()
        {
        }
    }
}
