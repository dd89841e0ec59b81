/*
 * View state shared by the slice and perspective projections: a title, a maximized flag, a double
 * zoom and a 2D panning vector.
 */
using System.Windows;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IView
    {
        bool Maximized { get; set; }

        string Title { get; set; }

        double Zoom { get; set; }

        Vector Panning { get; set; }
    }
}
