using System;

namespace SolleLor.Extensions
{
  /// <summary>
  /// Represents bit field results from applying the driver update policy.
  /// </summary>
  [Flags]
  
  internal enum UpdateDriverResults : byte
  {
    /// <summary>
    /// Success means that driver operations completed expectedly-- nothing else
    /// is implied about other states. For example, <see cref="RebootRequired"/> might
    /// be true. To check for a successful install, please check by:
    /// <code>(results &amp; XXXXX), that's a bitwise and.</code>
    /// </summary>
    Success = 0x01,

    /// <summary>
    /// Asks about the state of driver devices after an install attempt.
    /// </summary>
    NoDevicesFound = 0x02,

    /// <summary>
    /// Informs whether the OS needs to restart for the Add Driver operation
    /// to complete. This can happen when the OS tries to force the driver install
    /// and the package must add a new device node.
    /// </summary>
    RebootRequired = 0x08
  }
}
