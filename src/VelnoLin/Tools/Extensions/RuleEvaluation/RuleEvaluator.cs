using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.RuleEvaluation
{
    /// <summary>
    /// Evaluates the registered rules against an input: the first rule that matches it wins, null
    /// when none does. The container hands in every named registration of the rule type.
    /// </summary>
    public class RuleEvaluator<TRule, TInput> : IRuleEvaluator<TRule, TInput> where TRule : class, IRule<TInput>
    {
        private readonly IReadOnlyList<TRule> _rules;

        public RuleEvaluator(IEnumerable<TRule> rules)
        {
            _rules = rules.ToList();
        }

        public TRule Validate(TInput inputToValidate)
        {
            return _rules.FirstOrDefault(rule => rule.IsMatching(inputToValidate));
        }
    }
}
