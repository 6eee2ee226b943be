namespace SelteVex
{
	using System;
	using System.Collections.Generic;
	using DorbeNia;
	using PS3Intrf;
	using PSDeviceIntrf;

	/// <summary>
	/// Driver entry point: holds the host's allocators that sources use for frame data and builds
	/// cameras from ident strings.
	/// </summary>
	public sealed class DevDriver : IPSDeviceDriver
	{
		public IPSManagedAllocator ManagedAllocator { get; private set; }
		public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }

		public Guid ID
		{
			get { return new Guid("C6A5A9D0-B5B3-4953-90BB-8033D0BDB390"); }
		}

		public string Name
		{
			get { return "SelteVex"; }
		}

		public bool IsServerEnumSupported
		{
			get { return false; }
		}

		/// <summary>
		/// The archive plays at the pace of its frame dates, so only play/pause is offered.
		/// </summary>
		public GalneNorButtons SliderButtons
		{
			get { return GalneNorButtons.PlayPause; }
		}

		public void Initialize()
		{
		}

		public void Deinitialize()
		{
		}

		public IEnumerable<IPSDeviceServer> EnumServers()
		{
			throw new NotSupportedException();
		}

		public IPSDeviceServer CreateServerFromIdent(string ident)
		{
			throw new NotSupportedException();
		}

		public IPSDevice CreateDeviceFromIdent(string ident)
		{
			return new DevCamera(this, new Uri(ident));
		}

		public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
		{
			ManagedAllocator = managed_allocator;
			UnmanagedAllocator = unmanaged_allocator;
		}
	}
}
