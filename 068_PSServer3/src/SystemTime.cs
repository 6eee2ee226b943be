using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace PSServer3
{
	/// <summary>
	/// Local time in the layout of the Win32 SYSTEMTIME; SetTime sets the machine's clock to it
	/// (needs the right to change the system time).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SystemTime
	{
		public ushort Year;
		public ushort Month;
		public ushort DayOfWeek;
		public ushort Day;
		public ushort Hour;
		public ushort Minute;
		public ushort Second;
		public ushort Milliseconds;

		public SystemTime(DateTime local_time)
		{
			Year = (ushort)local_time.Year;
			Month = (ushort)local_time.Month;
			DayOfWeek = (ushort)local_time.DayOfWeek;
			Day = (ushort)local_time.Day;
			Hour = (ushort)local_time.Hour;
			Minute = (ushort)local_time.Minute;
			Second = (ushort)local_time.Second;
			Milliseconds = (ushort)local_time.Millisecond;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool SetLocalTime(ref SystemTime time);

		public void SetTime()
		{
			if (!SetLocalTime(ref this))
				throw new Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
