/*
 * Holds one message for a result step. Initialize writes it through the property, which uses the
 * base class's CompareSetRaiseProperty.
 */
namespace Evvovik.Presentation.PatientManagement
{
    using VelnoLin.Tools.Types;

    public class ResultStepViewModel : NotifyPropertyChangedBase
    {
        private string _message;

        public string Message
        {
            get
            {
                return this._message;
            }
            set
            {
                this.CompareSetRaiseProperty(ref this._message, value, () => this.Message);
            }
        }

        public void Initialize(string message)
        {
            this.Message = message;
        }
    }
}
