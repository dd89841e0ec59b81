using System;
using System.Linq;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
	/// <summary>
	/// Provides a text substitution rule.
	/// </summary>
	public class TextSubstitutionRule
    {
        /// <summary>
        /// Represents a method which provides generated substitution content.
        /// </summary>
        /// <returns></returns>
        public delegate string SubstitutionContentGenerator();

		#region Fields

		/// <summary>
		/// Both fields are set once in the constructor; the rule is immutable after that.
		/// </summary>
		private readonly string _identifier;
		private readonly SubstitutionContentGenerator _substitutionContentGenerator;

		#endregion

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSubstitutionRule"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="contentGenerator">The content generator func.</param>
        /// <exception cref="System.ArgumentException">identifier</exception>
        public TextSubstitutionRule(string identifier, SubstitutionContentGenerator contentGenerator)
		{
			// Only the identifier is checked, and the exception carries "identifier" as its
			// message rather than as the parameter name.
			if (String.IsNullOrWhiteSpace(identifier))
				throw new ArgumentException("identifier");

			_identifier = identifier;
			// A null generator is stored as given; any later Invoke or Value call on this rule
			// will then throw NullReferenceException.
			_substitutionContentGenerator = contentGenerator;
		}

        #endregion

        #region Properties & indexers

        /// <summary>
        /// Gets the substitution identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Identifier
		{
			get { return _identifier; }
		}

        /// <summary>
        /// Gets the substitution content generator.
        /// </summary>
        /// <value>
        /// The content generator func.
        /// </value>
        public SubstitutionContentGenerator ContentGenerator
        {
            get { return _substitutionContentGenerator; }
        }

        /// <summary>
        /// Gets the substitution value.
        /// </summary>
        /// <value>
        /// The generated value from the specified substitution content generator function.
        /// </value>
        public string Value
        {
            // Calls the generator anew on every read, so a generated value is not cached between
            // reads.
            get { return ContentGenerator(); }
        }

        #endregion
    }
}
