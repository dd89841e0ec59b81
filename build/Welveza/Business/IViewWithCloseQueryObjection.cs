namespace WELVEZA.Business
{
  /// <summary>
  /// HasObjection returns true when the view objects to a close query.
  /// </summary>
  internal interface IViewWithCloseQueryObjection
  {
    bool HasObjection();
  }
}
