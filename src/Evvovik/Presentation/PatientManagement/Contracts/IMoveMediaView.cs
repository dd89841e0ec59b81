/*
 * Lets a view expose the view model that drives moving media.
 */
using System.Windows;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IMoveMediaView
    {
        IMoveMediaViewModel MoveMediaViewModel { get; }
    }
}
