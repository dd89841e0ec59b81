/*
 * Holds help data for a command: a title, a short description, and a help module name and
 * parameter.
 */
namespace VelnoLin.Tools.Commands.Contracts
{
    public interface ICommandHelp
    {
        string Title { get; set; }

        string ShortDescription { get; set; }

        string HelpModuleParameter { get; set; }

        string HelpModuleName { get; set; }
    }
}
