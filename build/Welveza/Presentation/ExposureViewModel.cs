namespace WELVEZA.Presentation
{
    using System.Collections.Generic;
    using System.Linq;

    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Types;

    using WELVEZA.Business;

    /// <summary>
    /// Define a class named ExposureViewModel derived from NotifyPropertyChangedBase
    /// </summary>
    public class ExposureViewModel : NotifyPropertyChangedBase
    {
        #region constructor
        /// <summary>
        /// Initializes a new instance of the ExposureViewModel class
        /// </summary>
        /// <param name="loggerService">The logger service of the caller</param>
        /// <param name="model"> The data model by the WELVEZA Client. The data model is used to get the list of
        /// existing devices to be able to create a DeviceViewModels list</param>
        public ExposureViewModel(ILoggerService loggerService, WelvezaModel model)
        {
            // The list is built once here, so devices added to the model later are not picked up
            // by this view model.
            this.DeviceViewModels = model.ExistingDeviceModels.Select(deviceModel => new DeviceViewModel(loggerService, deviceModel, model)).ToList();
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the list of DeviceViewModels
        /// </summary>
        public IEnumerable<DeviceViewModel> DeviceViewModels { get; }
        #endregion
    }
}
