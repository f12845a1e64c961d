// Stand-in for RemObjects Hydra: the plug-in base class, the two plug-in attributes and the
// cross-platform marker interface. The host (examples/TorsaRixHost) does the host's part.
using System;
using System.ComponentModel;

namespace RemObjects.Hydra
{
  /// <summary>Base of a plug-in without a user interface; the host creates and disposes it (Component's constructor and Dispose(bool)).</summary>
  public class NonVisualPlugin : Component { }

  /// <summary>Names the plug-in class the host looks for.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class PluginAttribute : Attribute
  {
    public string Name { get; set; }
    public string Description { get; set; }
    public string UserData { get; set; }
  }

  /// <summary>Marks a plug-in as non-visual.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class NonVisualPluginAttribute : Attribute { }
}

namespace RemObjects.Hydra.CrossPlatform
{
  /// <summary>Marker of interfaces that cross the host/plug-in boundary.</summary>
  public interface IHYCrossPlatformInterface { }
}
