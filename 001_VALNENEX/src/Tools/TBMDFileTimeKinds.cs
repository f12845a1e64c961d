/*
 * These are combinable bit flags for file timestamps, so creation plus last write equals 5.
 */
using System;

namespace VALNENEX.Tools
{
  [Flags]
  public enum TBMDFileTimeKinds
  {
    btkCreationTime = 1,
    btkLastAccessTime = 2,
    btkLastWriteTime = 4
  }  
}
