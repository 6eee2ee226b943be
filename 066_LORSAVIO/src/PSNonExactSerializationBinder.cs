using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;

namespace LORSAVIO {
	/// <summary>
	/// Небуквальный сериализатор - при изменении версии сборки тип попытается разрешиться другим способом.
	/// </summary>
	public class PSNonExactSerializationBinder : SerializationBinder {

		/// <summary>
		/// Кэш для типов. В процессе вычисления новых типов по старым - не храним сборку.
		/// </summary>
		private static Dictionary<string, Type> f_cache = new Dictionary<string, Type>();

		/// <summary>
		/// Регулярное выражение для установления названий сборок из полного названия типа.
		/// </summary>
		public static readonly Regex AssemblyRegex = new Regex(
			@"([A-z][\w.]+),\s*Version=\d+\.\d+\.\d+\.\d+,\s*Culture=[^,]+,\s*PublicKeyToken=\w{16}", RegexOptions.None);

		/// <summary>
		/// When overridden in a derived class, controls the binding of a serialized object to a type.
		/// </summary>
		/// <param name="assemblyName">Specifies the <see cref="T:System.Reflection.Assembly"/> name of the serialized object.</param>
		/// <param name="typeName">Specifies the <see cref="T:System.Type"/> name of the serialized object.</param>
		/// <returns>
		/// The type of the object the formatter creates a new instance of.
		/// </returns>
		public override Type BindToType(string assemblyName, string typeName) {
			var full_name = string.Format("{0}, {1}", typeName, assemblyName);
			Type type;
			// The cache is static and shared across binders and threads, so every access is made
			// under the lock.
			lock (f_cache) {
				f_cache.TryGetValue(full_name, out type);
			}
			if (type != null) { return type; }
			// Errors from the exact lookup are swallowed, and the method falls through to the
			// short-name rewrite.
			try { type = Type.GetType(full_name); } catch { }
			if (type != null) {
				lock (f_cache) {
					f_cache[full_name] = type;
				}
				return type;
			}
			Trace.WriteLine("PSNonExactSerializationBinder: Not recognized type " + full_name);
			// пользовательские типы строки
			var sb = new StringBuilder();
			var prev = 0;
			// Each name followed by Version, Culture and PublicKeyToken parts, including those
			// inside generic arguments, is cut down to the short name of a loaded assembly. The
			// text between matches is copied unchanged.
			for (var match = AssemblyRegex.Match(full_name); match.Success; match = match.NextMatch()) {
				sb.Append(full_name.Substring(prev, match.Index - prev));
				prev = match.Index;
				var ass_name = match.Groups[1].Value;
				// Names are compared ignoring case. If no loaded assembly matches, the method
				// returns null without caching; if two match, SingleOrDefault throws.
				var ass = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(i => i.GetName().Name.Equals(ass_name, StringComparison.InvariantCultureIgnoreCase));
				if (ass == null) { return null; }
				sb.Append(ass.GetName().Name);
				prev = match.Index + match.Length;
			}
			if (prev < full_name.Length) { sb.Append(full_name.Substring(prev)); }
			try { type = Type.GetType(sb.ToString()); } catch(Exception e) { Trace.WriteLine(string.Format("Failed to create type {0}\n{1}:{2}\n{3}", sb, e.GetType(), e.Message, e.StackTrace)); }
			if (type != null) {
				lock (f_cache) {
					// The result is cached under the original full name, so later lookups skip the
					// rewrite.
					f_cache[full_name] = type;
				}
				return type;
			}
			Trace.WriteLine("PSNonExactSerializationBinder: Not resolved type " + full_name);
			return null;
		}
	}
}
