namespace VelnoLin.Tools.Extensions.RuleEvaluation
{
    /// <summary>
    /// Represents a rule which has to be evaluated against a given input.
    /// </summary>
    /// <typeparam name="TInput">The type of the item to validate</typeparam>
    public interface IRule<in TInput>
    {
        /// <summary>
        /// Determines whether the rule is matching with the input.
        /// </summary>
        /// <param name="inputToMatch">The input to match.</param>
        bool IsMatching(TInput inputToMatch);
    }
}
