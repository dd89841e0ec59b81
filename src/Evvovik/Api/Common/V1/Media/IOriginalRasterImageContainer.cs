using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.Media
{
	public interface IOriginalRasterImageContainer : IRasterImageContainer
	{
    /// <summary>
    /// <para>Returns all computed projections of the current image e.g. panoramic image, filtered image etc.</para>
    /// </summary>
    IReadOnlyCollection<IComputedRasterImageContainer> Projections { get; }
  }
}
