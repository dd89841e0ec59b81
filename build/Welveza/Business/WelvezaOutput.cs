/*
 * Writes a key=value output file with bracketed sections to the path held by WelvezaInfo, either
 * as a full report or as an error-only report. A full report takes patient and config values from
 * WelvezaConfig at write time, and takes exposure and error values from instance properties that
 * WriteToWelvezaOutFile fills from an image model and an error number. The error-only writers put
 * out just an [Info] section with a code, a resource message and optional debug text.
 * DeleteWelvezaOutIfExisting removes the file and resets those properties, so the next report
 * starts empty. Each write replaces the whole file.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using WELVEZA.Properties;
using System.Resources;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using ILoggerService = VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService;

namespace WELVEZA.Business
{
    public class WelvezaOutput
    {
        /// <summary>
        /// Obtained in the constructor for the runtime type and used only after a full report is
        /// written.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Read live by the Config_ and Patient_ getters, so a report shows the config values
        /// current when it is written, not those from construction.
        /// </summary>
        private readonly WelvezaConfig _welvezaConfig;

        /// <summary>
        /// Supplies WelvezaOutFilePath, the one file that every method here deletes or overwrites.
        /// </summary>
        private readonly WelvezaInfo _welvezaInfo;

        /// <summary>
        /// Set on each WriteToWelvezaOutFile call; it defaults to an empty string, so the
        /// ImageDataPathFile= line is left blank when no image path is passed.
        /// </summary>
        private string Config_ImageDataPathFile
        {
            get;

            set;
        }

        private int Config_fAutoPostProcessed
        {
            get
            {
                return this._welvezaConfig.Config_fDoAutoPostProc;
            }
        }

        private string Patient_LastName
        {
            get
            {
                return this._welvezaConfig.Patient_LastName;
            }
        }

        private string Patient_FirstName
        {
            get
            {
                return this._welvezaConfig.Patient_FirstName;
            }
        }

        /// <summary>
        /// A null birthdate becomes an empty value rather than an exception. Otherwise the value is
        /// eight digits: year, month, day.
        /// </summary>
        private string Patient_Birthdate
        {
            get
            {
                if (this._welvezaConfig.Patient_Birthdate != null)
                {
                    return this._welvezaConfig.Patient_Birthdate.Value.ToString("yyyyMMdd");
                }
                return string.Empty;
            }
        }

        private string Patient_Id
        {
            get
            {
                return this._welvezaConfig.Patient_Id;
            }
        }

        private string Info_Doc
        {
            get
            {
                return this._welvezaConfig.Info_Doc;
            }
        }

        private string Info_Regio
        {
            get;

            set;
        }

        private string Info_Type
        {
            get;

            set;
        }

        private int Info_XRayTime
        {
            get;

            set;
        }

        private double Info_TubeVoltage
        {
            get;

            set;
        }

        private int Info_TubeCurrent
        {
            get;

            set;
        }

        private string Info_SensorSerial
        {
            get;

            set;
        }

        private string Info_ErrorNr
        {
            get;

            set;
        }

        private string Info_ErrorMsg
        {
            get;

            set;
        }

        private string Info_DebugInfo
        {
            get;

            set;
        }

        public WelvezaOutput(WelvezaInfo welvezaInfo, WelvezaConfig welvezaConfig, ILoggerService loggerService)
        {
            _welvezaConfig = welvezaConfig;
            _logger = loggerService.GetLogger(GetType());
            _welvezaInfo = welvezaInfo;
        }

        /// <summary>
        /// Deletes the file only if it exists, then always clears the Info_ state. This means a
        /// missing file still resets the values a later full report would write.
        /// </summary>
        public void DeleteWelvezaOutIfExisting()
        {
            string welvezaOutFilePath = _welvezaInfo.WelvezaOutFilePath;
            if (File.Exists(welvezaOutFilePath))
            {
                File.Delete(welvezaOutFilePath);
            }

            DeleteInternalData();
        }

        /// <summary>
        /// The error number is looked up as the resource key "Error_" plus the number. For example,
        /// 7 reads Error_7, and an unknown number falls back to the Error_99 text.
        /// </summary>
        public void WriteToWelvezaOutFile(IMediaBaseModel rasterImageModel, int errorNumber, string filePathImageFile = "")
        {
            string errorString = GetErrorStringFromErrorNumber(errorNumber);

            Config_ImageDataPathFile = filePathImageFile;

            Info_ErrorNr = errorNumber.ToString();

            // A message that is only whitespace is replaced by Error_0.
            Info_ErrorMsg = (string.IsNullOrWhiteSpace(errorString)
                ? Resources.Error_0
                : errorString);

            // With a null model the Info_ values keep whatever they held before, so callers should
            // clear them first with DeleteWelvezaOutIfExisting or stale exposure data is written.
            if (rasterImageModel != null)
            {
                // The classic take type is used only when Region is null. An empty Region string
                // is written as it is.
                Info_Regio = rasterImageModel.AcquisitionInfo.General.Region
                             ?? (string.IsNullOrEmpty(rasterImageModel.MediaDescriptor.ClassicTakeType)
                                 ? string.Empty
                                 : ClassicTakeTypeHelper.GetRegio(rasterImageModel.MediaDescriptor.ClassicTakeType));

                Info_Type = rasterImageModel.AcquisitionInfo.General.TakeType ??
                            (string.IsNullOrEmpty(rasterImageModel.MediaDescriptor.ClassicTakeType)
                                ? string.Empty
                                : ClassicTakeTypeHelper.GetType(rasterImageModel.MediaDescriptor.ClassicTakeType));

                // Missing exposure values are written as zero, not left out.
                Info_XRayTime = rasterImageModel.AcquisitionInfo.General.ExposureTime ?? 0;

                Info_TubeVoltage = rasterImageModel.AcquisitionInfo.General.XRayTubeVoltage ?? 0D;

                Info_TubeCurrent = rasterImageModel.AcquisitionInfo.General.XRayTubeCurrent ?? 0;

                Info_SensorSerial = rasterImageModel.AcquisitionInfo.General.CameraSerial ?? string.Empty;
            }

            WriteDataToWelvezaOut();
        }

        /// <summary>
        /// Code 99 is used for failures with no specific code. The DebugInfo line appears only when
        /// debugInfo is not null.
        /// </summary>
        public void WriteUnspecifiedErrorToWelvezaOut(string debugInfo = null)
        {
            WriteErrorToWelvezaOut(99,
                Resources.Error_99,
                debugInfo);
        }

        /// <summary>
        /// Code 14, with fixed debug text that points to the server log.
        /// </summary>
        public void WriteTimeoutErrorToWelvezaOut()
        {
            WriteErrorToWelvezaOut(14,
                Resources.Error_14, "A timeout occurred during WELVEZA initialization. See WelvezaServer.log for further information.");
        }

        /// <summary>
        /// Code 7, with the caller's message written as DebugInfo.
        /// </summary>
        public void WriteFolderAccessErrorToWelvezaOut(string errorMessage)
        {
            WriteErrorToWelvezaOut(7, Resources.Error_7, errorMessage);
        }

        /// <summary>
        /// Writes only an [Info] section and does not read or change the Info_ properties, so a
        /// later full report is unaffected. Nothing is logged here.
        /// </summary>
        private void WriteErrorToWelvezaOut(int errorNumber, string errorMessage, string debugInfo = null)
        {
            // A StreamWriter built from a path overwrites any existing file, so an earlier full
            // report is replaced.
            StreamWriter streamWriter = new StreamWriter(_welvezaInfo.WelvezaOutFilePath);
            try
            {
                streamWriter.WriteLine("[Info]");
                streamWriter.WriteLine("ErrorNr=" + errorNumber);
                streamWriter.WriteLine("ErrorMsg=" + errorMessage);

                if (debugInfo != null)
                {
                    streamWriter.WriteLine("DebugInfo=" + debugInfo);
                }
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Dispose();
                }
            }
        }

        /// <summary>
        /// Leaves Config_ImageDataPathFile alone. That value is always reassigned by
        /// WriteToWelvezaOutFile anyway.
        /// </summary>
        private void DeleteInternalData()
        {
            this.Info_Regio = null;
            this.Info_Type = null;
            this.Info_XRayTime = 0;
            this.Info_TubeVoltage = 0.0;
            this.Info_TubeCurrent = 0;
            this.Info_SensorSerial = null;
            this.Info_ErrorNr = null;
            this.Info_ErrorMsg = null;
            this.Info_DebugInfo = null;
        }

        /// <summary>
        /// Builds a new ResourceManager on each call so it can look up a key made at runtime. When
        /// the lookup gives an empty result, the Error_99 text is used instead.
        /// </summary>
        private static string GetErrorStringFromErrorNumber(int errorNumber)
        {
            string base64String = new ResourceManager("WELVEZA.Properties.Resources",
                typeof(Resources).Assembly).GetString(string.Format("Error_{0}", errorNumber));
            if (base64String.IsNullOrEmpty())
            {
                base64String = Resources.Error_99;
            }

            return base64String;
        }

        /// <summary>
        /// Key order and section names form the file layout. Readers of the file may depend on
        /// them, so change both together.
        /// </summary>
        private void WriteDataToWelvezaOut()
        {
            StreamWriter streamWriter = new StreamWriter(_welvezaInfo.WelvezaOutFilePath);
            try
            {
                streamWriter.WriteLine("[Config]");
                streamWriter.WriteLine("ImageDataPathFile=" + Config_ImageDataPathFile);
                // An int taken straight from config, for example 0 or 1, with no mapping.
                streamWriter.WriteLine("fAutoPostProcessed=" + Config_fAutoPostProcessed);
                streamWriter.WriteLine("[Patient]");
                streamWriter.WriteLine("LastName=" + Patient_LastName);
                streamWriter.WriteLine("FirstName=" + Patient_FirstName);
                streamWriter.WriteLine("Birthdate=" + Patient_Birthdate);
                streamWriter.WriteLine("ID=" + Patient_Id);
                streamWriter.WriteLine("[Info]");
                streamWriter.WriteLine("Doc=" + Info_Doc);
                streamWriter.WriteLine("Regio=" + Info_Regio);
                streamWriter.WriteLine("Type=" + Info_Type);
                streamWriter.WriteLine("XRayTime=" + Info_XRayTime);
                // Concatenating a double uses the current culture, so the decimal separator
                // follows the machine's settings.
                streamWriter.WriteLine("TubeVoltage=" + Info_TubeVoltage);
                streamWriter.WriteLine("TubeCurrent=" + Info_TubeCurrent);
                streamWriter.WriteLine("SensorSerial=" + Info_SensorSerial);
                streamWriter.WriteLine("ErrorNr=" + Info_ErrorNr);
                streamWriter.WriteLine("ErrorMsg=" + Info_ErrorMsg);
                // DebugInfo is never set by WriteToWelvezaOutFile, so this line carries the value
                // left by DeleteInternalData.
                streamWriter.WriteLine("DebugInfo=" + Info_DebugInfo);
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Dispose();
                }
            }

            // Logged after the writer is disposed, so this appears only if the file was written
            // without throwing. Patient data is not logged, only the error fields.
            _logger.Info("[WriteDataToWelvezaOut] 'ErrorNr=" + Info_ErrorNr + "' 'ErrorMsg=" + Info_ErrorMsg + "'");
        }
    }
}
