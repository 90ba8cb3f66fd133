using System;
using System.Runtime.InteropServices;

namespace NixAgent2.Utility
{
	/// <summary>
	/// Windows functions the agent calls
	/// </summary>
	public static class Win32
	{
		/// <summary>
		/// Set a WinInet option, such as clearing the cache or the cookie behaviour, for the given handle
		/// </summary>
		[DllImport("wininet.dll")]
		public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
	}
}
