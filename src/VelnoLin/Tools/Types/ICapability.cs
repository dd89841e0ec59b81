/*
 * Declares an operation with an id and a description that tests an input with CanExecute and runs
 * Execute with a ProcessingToken.
 */
using System;
using VelnoLin.Tools.Callbacks;

namespace VelnoLin.Tools.Types
{

	public interface ICapability<in TIn, TOut>
	{
		Guid Id { get; }

		string Description { get; }

		bool CanExecute(TIn inputValue);

		void Execute(TIn inputValue, ProcessingToken<TOut> continuationFunction);
	}
}
