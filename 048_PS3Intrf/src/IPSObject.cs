/*
 * Named, configurable component with a logger and thread-safety and read-only flags, whose
 * configuration loads from and saves to XML elements or files.
 */
using System.Xml.Linq;

namespace PS3Intrf
{
	public interface IPSObject
	{
		string Name { get; }
		bool IsThreadSafe { get; }
		bool IsReadOnly { get; }
		ILogger Logger { get; }

		void LoadConfig(XElement element);
		void LoadConfig(string file_name);

		XElement SaveConfig();
		void SaveConfig(string file_name);
	}
}
