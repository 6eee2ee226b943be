/*
 * Declares what a driver class loaded from an assembly must provide: a GUID identity, Initialize
 * and Deinitialize calls, and routes to servers and devices through enumeration or ident strings.
 * It also supplies allocators and a GalneNorButtons value.
 */
using System;
using System.Collections.Generic;
using PS3Intrf;
using DorbeNia;

namespace PSDeviceIntrf {
	//#####################################################################
	//#####################################################################
	//#####################################################################
	public interface IPSDeviceDriver {
		/// <summary>
		/// DeviceDriverManager keys drivers by this value, so two assemblies that report the same
		/// ID end up sharing one cached instance.
		/// </summary>
		Guid ID { get; }
		string Name { get; }

		//-------------------------------------------------------------
		void Initialize ();
		void Deinitialize ();

		//-------------------------------------------------------------
		bool IsServerEnumSupported { get; }

		/// <summary>
		/// IsServerEnumSupported sits beside this call, and CreateServerFromIdent offers the other
		/// route to a server.
		/// </summary>
		IEnumerable<IPSDeviceServer> EnumServers ();
		IPSDeviceServer CreateServerFromIdent (string ident);
		IPSDevice CreateDeviceFromIdent (string ident);

		//-------------------------------------------------------------
		GalneNorButtons SliderButtons { get; }
		void SetAllocators (IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator);
	} //end: interface IPSDeviceDriver

	//#####################################################################
	//#####################################################################
	//#####################################################################
} //end: namespace PSDeviceIntrf
