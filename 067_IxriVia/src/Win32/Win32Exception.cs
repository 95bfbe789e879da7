using System;
using System.Runtime.InteropServices;

namespace IxriVia.Win32
{
	/// <summary>
	/// Exception class to handle Win32 API Errors.
	/// </summary>
	public class Win32Exception : System.Exception
	{
		/// <summary>
		/// Formats a Win32 error code to a human readable string.
		/// </summary>
		/// <param name="errorCode">The error code to be formatted.</param>
		/// <returns></returns>
		public static string Win32ErrorMessage(int errorCode)
		{
			string result = "";

			IntPtr lpMsgBuf;

			// With ALLOCATE_BUFFER the system allocates the text and returns its pointer in
			// lpMsgBuf; the result is the character count, 0 on failure.
			int FormatMessageResult = Win32API.FormatMessage(
				Win32API.FORMAT_MESSAGE_ALLOCATE_BUFFER |
				Win32API.FORMAT_MESSAGE_FROM_SYSTEM |
				Win32API.FORMAT_MESSAGE_IGNORE_INSERTS,
				IntPtr.Zero,
				errorCode,
				0, // Default language
				out lpMsgBuf,
				0,
				IntPtr.Zero);

			if (FormatMessageResult > 0)
			{
				result = Marshal.PtrToStringUni(lpMsgBuf);
				// The buffer is freed only after it has been copied into a managed string.
				Marshal.FreeHGlobal(lpMsgBuf);
			}

			// An unknown code or a failed format gives an empty string, not an exception.
			return result;
		}
		/// <summary>
		/// Creates a new Win32Exception class with the specified values.
		/// </summary>
		public Win32Exception()
			: base(Win32ErrorMessage(Marshal.GetLastWin32Error()))
		{
		}

		/// <summary>
		/// Initializes a new instance of the Win32Exception class using the specified win32 error number.
		/// </summary>
		/// <param name="errorCode">The error code to be formatted.</param>
		public Win32Exception(int errorCode)
			: base(Win32ErrorMessage(errorCode))
		{
			
		}
	}
}
