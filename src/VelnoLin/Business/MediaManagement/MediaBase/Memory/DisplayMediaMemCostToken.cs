/*
 * Pairs a permanent and a temporary memory cost with the media being displayed, so the total-cost
 * calculation keeps display temporaries in their own maximum; ToString appends the media's runtime
 * type.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.MediaBase.Memory
{
	public class DisplayMediaMemCostToken : MemCostToken
	{
		private readonly IMediaBaseModel _media;

		public DisplayMediaMemCostToken(IMediaBaseModel media, ulong permanentMemCost, ulong temporaryMemCost)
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
