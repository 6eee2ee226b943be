/*
 * Caches device drivers loaded from assembly files, keyed by both file path and driver ID, under
 * one lock. Get loads and initializes a driver the first time a path is requested. Deinitialize
 * shuts down each distinct driver in parallel and empties both caches, so later Get calls load
 * drivers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace PSDeviceIntrf {
	public static class DeviceDriverManager {
		//#################################################################
		#region Public Class methods ..................................

		public static IPSDeviceDriver Get (string path) {
			lock (f_lock) {
				IPSDeviceDriver device;

				// Path lookup uses InvariantCultureIgnoreCase, so paths that differ only in letter
				// case share one entry.
				if (f_by_file.TryGetValue (path, out device))
					return device;

				// If loading or construction throws, nothing has been cached yet and the exception
				// leaves Get.
				device = LoadDriver (path);
				// Initialize runs before the ID check, so an assembly whose ID is already known is
				// still initialized and then replaced by the cached driver.
				device.Initialize ();

				if (f_by_id.TryGetValue (device.ID, out IPSDeviceDriver existing_driver))
					device = existing_driver;
				else
					f_by_id.Add (device.ID, device);

				// Mapping the path even when the ID was already known lets the next Get for this
				// path return at the first lookup.
				f_by_file.Add (path, device);

				return device;
			}
		} //end: Get ()

		//--------------------------------------------------------

		public static void Deinitialize () {
			lock (f_lock) {
				// Iterating f_by_id instead of f_by_file deinitializes a shared driver once, even
				// when several paths map to it.
				Parallel.ForEach (f_by_id.Values, i => { i.Deinitialize (); });

				f_by_id.Clear ();
				f_by_file.Clear ();
			}
		} //end: Deinitialize ()

		#endregion
		//#################################################################
		#region Private Class methods .................................

		static IPSDeviceDriver LoadDriver (string path) {
			Assembly asm = Assembly.LoadFrom (path);
			// Single throws unless exactly one type in the assembly is assignable to
			// IPSDeviceDriver.
			Type type = asm.GetTypes ().Single (i => typeof (IPSDeviceDriver).IsAssignableFrom (i));
			IPSDeviceDriver driver = (IPSDeviceDriver) Activator.CreateInstance (type);
			return driver;
		} //end: LoadDriver ()

		#endregion
		//#################################################################
		#region Private Class data members ............................

		static object f_lock = new object ();

		static Dictionary<string, IPSDeviceDriver> f_by_file = new Dictionary<string, IPSDeviceDriver> ( StringComparer.InvariantCultureIgnoreCase );
		static Dictionary<Guid, IPSDeviceDriver> f_by_id = new Dictionary<Guid, IPSDeviceDriver> ();

		#endregion
		//#################################################################
	} //end: class DeviceDriverManager

} //end: namespace PSDeviceIntrf
