/*
 * Declares the contract for a single device, which links back to the driver and server that expose
 * it. It offers two kinds of type query: synchronous possible-type calls and awaitable calls that
 * return a Task.
 */
using System;
using System.Threading.Tasks;

namespace PSDeviceIntrf {
	//#####################################################################
	//#####################################################################
	//#####################################################################
	public interface IPSDevice {
		IPSDeviceDriver Driver { get; }
		IPSDeviceServer Server { get; }

		bool CanCheckTypes { get; }

		Guid[] GetPossibleTypes ();
		Task<Guid[]> GetTypes ();

		/// <summary>
		/// This is the synchronous counterpart of SupportsType and returns a bool without awaiting.
		/// </summary>
		bool PossiblySupportsType (Guid type);
		Task<bool> SupportsType (Guid type);

		string Ident { get; }
		string Name { get; }
	} //end: interface IPSDevice

	//#####################################################################
	//#####################################################################
	//#####################################################################
} //end: namespace PSDeviceIntrf
