namespace VelnoLin.Tools.Extensions.RuleEvaluation
{
    /// <summary>
    /// Determines that all rules withing a validator match with a given input.
    /// </summary>
    /// <typeparam name="TRule">The type of the rule type.</typeparam>
    /// <typeparam name="TInput">The type of the input.</typeparam>
    public interface IRuleEvaluator<out TRule, in TInput> where TRule : class, IRule<TInput>
    {
        /// <summary>
        /// Validates the specified input to validate against all available rules.
        /// </summary>
        /// <param name="inputToValidate">The input to validate.</param>
        /// <returns><c>null</c> when validation succeeds, otherwise returns the matching rule.</returns>
        TRule Validate(TInput inputToValidate);
    }
}
