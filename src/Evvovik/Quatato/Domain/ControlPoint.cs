using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Represents a control point 
    /// </summary>
    public class ControlPoint : IPosition3D, INotifyPropertyChanged
    {
        //internal fields
        private Point3D m_Position;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlPoint"/> class.
        /// </summary>
        /// <param name="pos">The pos.</param>
        public ControlPoint(Point3D pos)
        {
            // Setting through the property raises PropertyChanged, but no handler can be attached
            // yet.
            Position = pos;
        }

        /// <summary>
        /// Returns the position of the control point as a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Reads the field, so an overridden Position does not change this text.
            return m_Position.ToString();
        }

        /// <summary>
        /// Gets or sets the position of the control point
        /// </summary>
        /// <value>The position.</value>
        public virtual Point3D Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
                // Raised on every assignment, even an unchanged value; the string must match the
                // property name for WPF bindings to refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Position"));
            }
        }

        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Notify the framework to update the value. 
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
