/*
 * Abstract base for attributes that store a name given by a derived constructor, readable through
 * Name.
 */
using System;

namespace TORDENO.DataModel
{
    public abstract class DMDataObjectAttribute : Attribute
    {
        /// <summary>
        /// name of the property
        /// </summary>
        public String Name { get; private set; }

        protected DMDataObjectAttribute(String name)
        {
            this.Name = name;
        }
    }
}
