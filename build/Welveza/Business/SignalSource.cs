namespace WELVEZA.Business
{
  /// <summary>
  /// Distinguishes whether a signal came from Sidexis4 or from Welveza.
  /// </summary>
  internal enum SignalSource
  {
    Sidexis4,
    Welveza,
  }
}
