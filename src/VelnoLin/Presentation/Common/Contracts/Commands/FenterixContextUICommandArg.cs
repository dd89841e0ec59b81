using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Presentation.Common.Contracts.Commands
{
    /// <summary>
    /// UI command arg with source context.
    /// </summary>
    public class FenterixContextUICommandArg<TSourceContext> : IFenterixUICommandArg
    {
        /// <summary>
        /// Readonly and assigned only in the constructor, so the context stays fixed for the
        /// lifetime of the arg.
        /// </summary>
        private readonly TSourceContext _context;

        /// <summary>
        /// Instantiate a new FenterixContextUICommandArg.
        /// </summary>
        public FenterixContextUICommandArg(TSourceContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Source context.
        /// </summary>
        public TSourceContext SourceContext => _context;
    }

    /// <summary>
    /// UI command arg with source context and parameter.
    /// </summary>
    public class FenterixContextUICommandArg<TSourceContext, TParam> : FenterixContextUICommandArg<TSourceContext>
    {
        /// <summary>
        /// Adds a fixed parameter next to the context. Code that only knows the base type can still
        /// read SourceContext.
        /// </summary>
        private readonly TParam _parameter;

        /// <summary>
        /// Instantiate a new FenterixContextUICommandArg.
        /// </summary>
        public FenterixContextUICommandArg(TSourceContext context, TParam parameter) 
            : base(context)
        {
            _parameter = parameter;
        }

        /// <summary>
        /// The parameter.
        /// </summary>
        public TParam Parameter => _parameter;
    }
}
