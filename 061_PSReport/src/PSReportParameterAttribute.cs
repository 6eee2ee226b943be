/*
 * Marks a report property as a parameter. PSBaseReport creates one PSReportPropertyParameter per
 * attribute instance it finds. That parameter copies the flags and texts in its constructor, then
 * resolves Reference, Destination and Field during Initialize. Several attributes per property are
 * allowed, and subclasses inherit them.
 */
using System;

namespace PSReport {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
    public class PSReportParameterAttribute : Attribute {
        public bool IsRequired { get; private set; }
        public bool IsHidden { get; private set; }
        public string Name { get; private set; }
        public string FriendlyName { get; private set; }
        public string Description { get; private set; }
        public string Destination { get; private set; }
        public string Reference { get; private set; }
        public string Field { get; private set; }

        /// <summary>
        /// Name replaces the property name as the collection key. Destination names a report
        /// source, Reference names a table definition, and Field is a field path resolved against
        /// the destination's table. Every argument is optional.
        /// </summary>
        public PSReportParameterAttribute(
            bool IsRequired = false,
            string Name = null,
            string FriendlyName = null,
            string Description = null,
            string Destination = null,
            string Reference = null,
            string Field = null,
            bool IsHidden = false
            ) {
            this.IsRequired = IsRequired;
            this.Name = Name;
            this.FriendlyName = FriendlyName;
            this.Description = Description;
            this.Destination = Destination;
            this.Reference = Reference;
            this.Field = Field;
            this.IsHidden = IsHidden;
        }
    }
}
