// Stand-in (simulated hardware): the simulated AS6031's measurement cycles: the front-end result a
// caller leaves in the data buffer, its update flags and the task sequencer interrupt.
namespace SimulatedHardware
{
  /// <summary>
  /// A cycle ends with its result words in the front-end data buffer (Ram from 0x80, as the caller
  /// set them), the update flags in SRR_FEP_STF and TSQ_FNS in SRR_IRQ_FLAG; an adapter in read mode
  /// then streams the buffer once. FES_CLR and IF_CLR (SHR_EXC) clear the flags again.
  /// </summary>
  public partial class SimulatedAS6031
  {
    public const uint TM_UPD = 1 << 1;
    public const uint US_U_UPD = 1 << 4;
    public const uint US_D_UPD = 1 << 5;
    public const uint US_TOF_UPD = 1 << 6;
    public const uint US_AM_UPD = 1 << 8;
    public const uint US_AMC_UPD = 1 << 9;
    public const uint TSQ_FNS = 1;

    /// <summary>
    /// Ends a task sequencer cycle whose results the caller wrote to the front-end data buffer.
    /// </summary>
    public void FinishCycle(uint updateFlags)
    {
      lock (sync)
      {
        Ram[SRR_FEP_STF] |= updateFlags;
        Ram[SRR_IRQ_FLAG] |= TSQ_FNS;
        PublishFrontendResult();
      }
    }
  }
}
