/*
 * Attribute for methods, once each and inherited, carrying a Priority defaulting to 1.
 */
using System;

namespace PSSDB
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
	public class DbTriggerAttribute : Attribute
	{
		public int Priority { get; set; } = 1;
		public DbTriggerAttribute()
		{
		}
	}
}
