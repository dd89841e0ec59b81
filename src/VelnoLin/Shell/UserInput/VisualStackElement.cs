/*
 * Pairs a layer object with a flag saying whether that layer lets the application close, as stored
 * by the visual stack.
 */
namespace VelnoLin.Shell.UserInput
{
    internal class VisualStackElement
    {
        public VisualStackElement(object visual, bool isApplicationClosable)
        {
            Visual = visual;
            IsApplicationClosable = isApplicationClosable;
        }

        public object Visual { get; private set; }

        public bool IsApplicationClosable { get; private set; }
    }
}
