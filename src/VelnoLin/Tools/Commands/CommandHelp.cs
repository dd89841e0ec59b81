using VelnoLin.Tools.Commands.Contracts;

namespace VelnoLin.Tools.Commands
{
    /// <summary>
    /// Help information for a specific command
    /// </summary>
    public class CommandHelp : ICommandHelp
    {
        /// <summary>
        /// Plain property bag whose values stay as set, null included, until changed.
        /// </summary>
        private string title;
        private string shortDescription;
        /// <summary>
        /// The help module is given by both a parameter and a name; nothing here ties the two
        /// together or checks that either is set.
        /// </summary>
        private string helpModuleParameter;
        private string helpModuleName;

        /// <summary>
        /// The title of the command
        /// </summary>
        public string Title { get => title; set => title = value; }
        /// <summary>
        /// Short desciption of the command
        /// </summary>
        public string ShortDescription { get => shortDescription; set => shortDescription = value; }

        /// <summary>
        /// The help module associated with the command, to load help information for.
        /// </summary>
        public string HelpModuleParameter { get => helpModuleParameter; set => helpModuleParameter = value; }
        /// <summary>
        /// The help module name, the help information to load
        /// </summary>
        public string HelpModuleName { get => helpModuleName; set => helpModuleName = value; }
    }
}
