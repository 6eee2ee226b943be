/*
 * Declares attributes that describe a data model on classes and properties, for databases,
 * records, columns and lookups. The shared base carries a friendly name and a description next to
 * the name. It also lists visualization levels with display names from a given level downward.
 */
using System;
using System.Collections.Generic;

namespace TORDENO.DataModel
{
	/// <summary>
	/// Base for the model attributes that carry display text. The name goes to the parent
	/// attribute, and friendly_name and description may be null.
	/// </summary>
	public abstract class DMDataDefObjectAttribute : DMDataObjectAttribute
	{
		#region Поля и свойства

		public string FriendlyName { get; private set; }
		public string Description { get; private set; }

		#endregion
		#region Создание и уничтожение

		public DMDataDefObjectAttribute(string name,string friendly_name,string description)
			:base(name)
		{
			FriendlyName = friendly_name;
			Description = description;
		}

		#endregion
	}
	/// <summary>
	/// Marks a property as a lookup. The way argument must be non-blank, while the name and the
	/// display texts are optional.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class DMLookupAttribute : DMDataDefObjectAttribute
	{
		#region Поля и свойства

		public string Way { get; private set; }

		#endregion
		#region Создание и уничтожение

		public DMLookupAttribute(string way, string name = null, string friendly_name = null, string description = null)
			:base(name,friendly_name,description)
		{
			if(String.IsNullOrWhiteSpace(way))
				throw new ArgumentOutOfRangeException("way");
			Way = way;
		}

		#endregion
	}
	/// <summary>
	/// Display names are indexed by the numeric value of DMVisualizationLevel, so that enum's
	/// values must match the order of this array.
	/// </summary>
	public static class DMVisualizationLevelEnum
	{
		private static readonly string[] f_names = { "Системный", "Административный", "Стандартный", "Компактный", "Визитка" };

		/// <summary>
		/// Yields each level from start_level to the last named one. For example, starting at index
		/// 2 yields the last three entries, and a start past the end yields nothing.
		/// </summary>
		public static IEnumerable<Node> GetEnums(DMVisualizationLevel start_level = DMVisualizationLevel.System)
		{
			for(int i = (int)start_level; i < f_names.Length; i++)
				yield return new Node((DMVisualizationLevel)i, f_names[i]);
		}

		public struct Node
		{
			public DMVisualizationLevel Code { get; private set; }
			public string Name { get; private set; }

			public Node(DMVisualizationLevel code, string name)
				: this()
			{
				Code = code; Name = name;
			}

			public override string ToString()
			{
				return Name;
			}
		}
	}
	/// <summary>
	/// Column settings for a property. The visualization level defaults to Standart, and the format
	/// string and select name are optional.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public sealed class DMColumnAttribute : DMDataDefObjectAttribute
	{
		#region Поля и свойства

		public String StringFormat { get; private set; }
		public DMVisualizationLevel VisualizationLevel { get; private set; }
		public string SelectName { get; private set; }

		#endregion
		#region Создание и уничтожение

		public DMColumnAttribute(string name = null, string string_format = null,
			DMVisualizationLevel visualization_level = DMVisualizationLevel.Standart, string friendly_name = null, string description = null,
			string select_name = null)
			: base(name, friendly_name, description)
		{
			StringFormat = string_format;
			VisualizationLevel = visualization_level;
			SelectName = select_name;
		}

		#endregion
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class DMDatabaseAttribute : DMDataDefObjectAttribute
	{
		#region Создание и уничтожение

		public DMDatabaseAttribute(string name = null, string friendly_name = null, string description = null)
			: base(name, friendly_name, description)
		{
		}

		#endregion
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class DMRecordAttribute : DMDataDefObjectAttribute
	{
		#region Поля и свойства

		/// <summary>
		/// Defaults to true unless set in the attribute usage.
		/// </summary>
		public bool ShowContainedFilter { get; set; } = true;

		#endregion
		#region Создание и уничтожение

		public DMRecordAttribute(string name = null, string friendly_name = null, string description = null)
			: base(name, friendly_name, description)
		{
		}

		#endregion
	}
}
