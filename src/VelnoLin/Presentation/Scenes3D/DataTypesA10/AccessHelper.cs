/*
 * Unwraps an adapter to the internal data it holds, by casting it to IDataAdapterInternal<TOut>
 * and reading InternalData.
 */
using VelnoLin.Presentation.Scenes3D.DataTypes;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
  /// <summary>
  /// Helper for accessing internal data.
  /// </summary>
  public class AccessHelper<TOut> where TOut : class
  {
    public static TOut AccessInternalData<T>(T adapter) where T : class
    {
      if (adapter == null)
        return null;
      var cast = (adapter as IDataAdapterInternal<TOut>);
      // A null adapter yields null, but a non-null one that does not implement the interface
      // throws instead.
      if (cast == null)
        throw new FenterixInvalidArgumentException(string.Format("Argument {0}, Type: {1} cannot be cast to internal data type.", adapter, adapter.GetType()));

      return cast.InternalData;
    }
  }
}
