/*
 * Class attribute holding an IsOn flag, which is true when constructed without arguments.
 */
using System;

namespace PSSDB
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class PSDBAutoCreateAttribute : Attribute
	{
		public bool IsOn { get; private set; }

		public PSDBAutoCreateAttribute(bool IsOn = true)
		{
			this.IsOn = IsOn;
		}
	}
}
