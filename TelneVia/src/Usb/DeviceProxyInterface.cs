namespace TelneVia.Usb
{
  /// <summary>
  /// What a DeviceManager needs of the devices it lists: a device that is gone is zombified, and
  /// a zombie is one whose handle has been released.
  /// </summary>
  public interface DeviceProxyInterface
  {
    bool IsZombie { get; }

    void Zombify();
  }
}
