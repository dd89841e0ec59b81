namespace WELVEZA.Business
{
  /// <summary>
  /// CanStop receives true when the stop is caused by an order cancellation.
  /// </summary>
  internal interface IAcquisitionController
  {
    void Start();

    void Stop();

    bool CanStop(bool isOrderCancellation);
  }
}
