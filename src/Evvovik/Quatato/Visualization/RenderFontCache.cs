using System;
using System.Windows.Media;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
	/// <summary>
	/// Creates each typeface and size pair once and hands back the same RenderFont afterwards.
	/// </summary>
	public class RenderFontCache
	{
		public RenderFontCache(Func<Typeface, int, RenderFont> renderFontCreator)
		{
			m_RenderFontCreator = renderFontCreator;
		}

		/// <summary>
		/// Gets a RenderFont corresponding to a given typeface and size. If the font does not exist yet, it will be created automatically.
		/// </summary>
		/// <param name="typeface"></param>
		/// <param name="size"></param>
		/// <returns></returns>
		public RenderFont GetFont(Typeface typeface, int size)
		{
			// Lookup and creation share one lock, so two threads cannot create the same font
			// twice.
			lock (m_CachedFonts)
			{
				var typefaceKey = Tuple.Create(typeface, size);
				RenderFont font;
				if (m_CachedFonts.TryGetValue(typefaceKey, out font))
				{
					return font;
				}

				// The creator runs while the lock is held, so a slow creator blocks every other
				// lookup.
				font = m_RenderFontCreator(typeface, size);
				m_CachedFonts[typefaceKey] = font;
				return font;     
			}
		}

		private Func<Typeface, int, RenderFont> m_RenderFontCreator;
		private Dictionary<Tuple<Typeface, int>, RenderFont> m_CachedFonts = new Dictionary<Tuple<Typeface, int>, RenderFont>();
	}
}
