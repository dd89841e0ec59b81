/*
 * Holds a view's title, maximized state, zoom factor and panning offset as a WPF Vector.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using System.Windows;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class View : IView
    {
        public string Title { get; set; }
        public bool Maximized { get; set; }

        public double Zoom { get; set; }
        public Vector Panning { get; set; }
    }
}
