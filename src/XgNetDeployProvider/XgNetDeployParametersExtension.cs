/*
 * Turns parameter switches into their command-line flags and joins several flags with single
 * spaces.
 */
using System;
using System.Linq;

namespace XgNetDeployProvider
{
    public static class XgNetDeployParametersExtension
    {
        public static string ToParameterString(this XgNetDeployParameter[] parameters)
        {
            // Each element goes through the single-value overload below, so an undefined value
            // anywhere in the array throws.
            var parameterRepresentations = parameters.Select(param => param.ToParameterString());

            // An empty array gives an empty string. Two elements, Silent and Now, give "-s -now".
            return string.Join(" ", parameterRepresentations);
        }
        public static string ToParameterString(this XgNetDeployParameter parameter)
        {
            switch(parameter)
            {
                case XgNetDeployParameter.Silent: return "-s";
                case XgNetDeployParameter.Now:    return "-now";
                case XgNetDeployParameter.Auto:   return "-auto";
                case XgNetDeployParameter.App:    return "-app";
                // This is reached only for values outside the four members, such as a cast 7.
                default: throw new ArgumentOutOfRangeException(nameof(parameter), parameter, null);
            }

        }
    }
}
