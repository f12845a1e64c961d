using System;
using System.Runtime.InteropServices;

namespace VALNENEX.Tools
{
	[StructLayout(LayoutKind.Sequential)]
  public struct COPYDATASTRUCT
  {
    public IntPtr dwData;			// can be a value to make sure the data is valid
    public int    cbData;			// size of lpData in bytes 
    public IntPtr lpData;			// pointer to data to send 
  }
}
