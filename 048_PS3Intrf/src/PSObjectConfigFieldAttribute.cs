/*
 * Marks a property as a configuration field, recording whether it is required and its tag name.
 * The shorter constructors leave the tag name null, and the parameterless one also makes the field
 * optional.
 */
using System;

namespace PS3Intrf
{
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class PSObjectConfigFieldAttribute : Attribute
	{
		public bool IsRequired
		{
			get;
			private set;
		}

		public string TagName
		{
			get;
			private set;
		}

		public PSObjectConfigFieldAttribute(bool required, string tag_name)
		{
			IsRequired = required;
			TagName = tag_name;
		}

		public PSObjectConfigFieldAttribute(bool required) :
			this(required, null)
		{

		}

		public PSObjectConfigFieldAttribute() :
			this(false, null)
		{

		}
	}
}
