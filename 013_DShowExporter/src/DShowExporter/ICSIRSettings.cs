/*
 * Declares a COM interface with a fixed IID for getting and setting named parameters as ANSI
 * strings. GetParameter fills a StringBuilder of the caller's size and returns its raw HRESULT.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace DShowExporter
{
	[ComImport,SuppressUnmanagedCodeSecurity,Guid("388EEF20-40CC-4752-A0FF-66AA5C4AF8FA"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ICSIRSettings
	{
		[PreserveSig]
		int GetParameter(
			[In,MarshalAs(UnmanagedType.LPStr)] string type, 
			[In] int buffersize,
			[Out,MarshalAs(UnmanagedType.LPStr)] StringBuilder value,
			[Out] out int length
			);

		/// <summary>
		/// Without PreserveSig, interop throws on a failing HRESULT, and the int return maps to a
		/// final retval parameter.
		/// </summary>
		int SetParameter(
			[In, MarshalAs(UnmanagedType.LPStr)] string type,
			[In, MarshalAs(UnmanagedType.LPStr)] string value
			);
		
		int GetParameterSettings(
			[Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder szResult,
			[In,Out] ref int nSize);

	}

}
