using System;
using System.Text;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
	/// <summary>
	/// Extension methods for the <see cref="StringBuilder"/> class.
	/// </summary>
	public static class StringBuilderExtensions
	{
		/// <summary>
		/// Appends the given text to the given <see cref="StringBuilder"/> on the condition that the given predicate function returns <see langword="true"/>.
		/// </summary>
		/// <param name="stringBuilder">The string builder to append.</param>
		/// <param name="predicate">The predicate that determines whether or not the text will be appended.</param>
		/// <param name="text">The text to append.</param>
		/// <returns>The updated <see cref="StringBuilder"/> object.</returns>
		public static StringBuilder ConditionallyAppend(this StringBuilder stringBuilder, Func<bool> predicate, string text)
		{
			// Only the builder is checked; passing null text appends nothing but still returns the
			// builder.
			VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(stringBuilder, nameof(stringBuilder));

			// The predicate is invoked on every call, with no null check, so a null predicate
			// throws here.
			if (predicate())
				stringBuilder.Append(text);

			// Returning the same builder lets calls be chained whether or not the text was
			// appended.
			return stringBuilder;
		}

		/// <summary>
		/// Appends the given line of text to the given <see cref="StringBuilder"/> on the condition that the given predicate function returns <see langword="true"/>.
		/// </summary>
		/// <param name="stringBuilder">The string builder to append.</param>
		/// <param name="predicate">The predicate that determines whether or not the text will be appended.</param>
		/// <param name="line">The line of text to append.</param>
		/// <returns>The updated StringBuilder object.</returns>
		public static StringBuilder ConditionallyAppendLine(this StringBuilder stringBuilder, Func<bool> predicate, string line)
		{
			VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(stringBuilder, nameof(stringBuilder));

			// When the predicate is false no line terminator is written either, so no empty line
			// appears.
			if (predicate())
				stringBuilder.AppendLine(line);

			return stringBuilder;
		}
	}
}
