/*
 * Implements the adapter interface without hardware: Open and TestChipConnection always succeed
 * and IsZombie is always false. Read returns len zero bytes, ContinuousRead returns 120 zero bytes
 * and GetChipType reports UNKNOWN. Writes, sleeps, mode changes, Zombify and Revive do nothing.
 */
using System;

namespace TelneVia.Usb
{
  public class PicoProgDummy : PicoProgInterface
  {
    public override PicoProgInterfaceType Type => PicoProgInterfaceType.PicoProgDummy;

    public override IoInterfaceType IoType { get => IoInterfaceType.UNKNOWN; protected set { } }

    public override string Serial { get; protected set; }

    public override bool IsZombie { get => false; protected set { } }

    public override bool Open() { return true; }

    public override bool TestChipConnection(object SRR_GPI = null) { return true; }

    public override string ReadPicoProgFirmwareVersion() { return ""; }

    public override ChipType GetChipType() { return ChipType.UNKNOWN; }

    public override byte[] Read(ushort value, object index, ushort len) { return new byte[len]; }

    /// <summary>
    /// Returns the deviation array unchanged, so a caller passing null gets null back rather than
    /// fresh thresholds.
    /// </summary>
    internal override double[] AccurateSleep(int v, double[] deviation = null) { return deviation; }

    internal override byte[] ContinuousRead() { return new byte[120]; }

    public override void Write(ushort value, object index, byte[] data, ushort len = 0xFFFF) { }

    internal override void Sleep(int v) { }

    internal override void EnableReadMode() { }

    internal override void DisableReadMode() { }

    public override void Zombify() { }

    public override void Revive(object otherDevice, bool force = false) { }
  }
}
