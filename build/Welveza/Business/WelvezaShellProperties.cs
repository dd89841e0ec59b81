/*
 * Implements shell properties with an Hwnd string that can be assigned only inside this class.
 */
using VelnoLin.Presentation.Shell.Contracts;

namespace WELVEZA.Business
{
    internal class WelvezaShellProperties : IShellProperties
    {
        public string Hwnd { get; private set; }
    }
}
