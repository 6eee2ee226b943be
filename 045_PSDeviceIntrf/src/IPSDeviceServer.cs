/*
 * Declares a server that belongs to a driver and hands out devices. It advertises the device type
 * GUIDs it supports and whether its devices can be enumerated.
 */
using System;
using System.Collections.Generic;

namespace PSDeviceIntrf {
	//#####################################################################
	//#####################################################################
	//#####################################################################
	public interface IPSDeviceServer {
		IPSDeviceDriver Driver { get; }

		Guid[] SupportedTypes { get; }

		string Ident { get; }
		string Name { get; }

		bool IsDeviceEnumSupported { get; }

		/// <summary>
		/// Callers may omit device_types, which then defaults to null.
		/// </summary>
		IEnumerable<IPSDevice> EnumDevices (Guid[] device_types = null);
	} //end: interface IPSDeviceServer

	//#####################################################################
	//#####################################################################
	//#####################################################################
} //end: namespace PSDeviceIntrf
