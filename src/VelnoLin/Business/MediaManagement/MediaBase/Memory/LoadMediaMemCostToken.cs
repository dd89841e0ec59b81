/*
 * Ties a permanent and a temporary memory cost to the media being loaded; the total-cost
 * calculation counts each media's load token once, however often it appears.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.MediaBase.Memory
{
	public class LoadMediaMemCostToken : MemCostToken
	{
		private readonly IMediaBaseModel _media;

		public LoadMediaMemCostToken(IMediaBaseModel media, ulong permanentMemCost, ulong temporaryMemCost)
			: base(permanentMemCost, temporaryMemCost)
		{
			_media = media;
		}

		public IMediaBaseModel Media => _media;

		public override string ToString()
		{
			return $"{base.ToString()}, {Media.GetType()}";
		}
	}
}
