namespace Evvovik.Api.Common.V1.DomainModel
{
  public enum OrderExecutionMode
  {
    /// <summary>
    /// <para>Acquisition is executed automatically. After successful acquisition, the order is completed automatically as well.</para>
    /// </summary>
    AutoAccept,

    /// <summary>
    /// <para>Manual execution of acquisition. The acquired data must be saved or discarded manually by the user,
    /// then the order is completed.</para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// For this execution mode, applications must discard acquired order data after a timeout
    /// to prevent the dentist from needing to assign a patient later in the ApplicationShell.
    /// </para>
    /// </remarks>
    Manual
  }
}
