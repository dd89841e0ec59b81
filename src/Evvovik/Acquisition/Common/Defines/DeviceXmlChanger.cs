using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Creator identifiers written as a GUID in braces, such as
    /// "{F1E0BA7A-2700-4087-AD4C-E9CF7C41D1C3}" for XG3D. The fields are static and not readonly,
    /// so any caller can reassign them for the whole process.
    /// </summary>
    public static class DATACONTAINER_CREATOR
    {
        /// <summary>
        /// string.Format with a single "{0}" returns the GUID text unchanged, so only the added
        /// braces alter it. The letter case is kept as written, which matters if these strings are
        /// compared with case-sensitive equality.
        /// </summary>
        public static string XG3D = "{" + string.Format("{0}", "F1E0BA7A-2700-4087-AD4C-E9CF7C41D1C3") + "}";
        public static string OPXG = "{" + string.Format("{0}", "D00A07DC-7AED-11D7-BB6F-00E0292C9AA8") + "}";
        public static string GALILEOS = "{" + string.Format("{0}", "BBDACF49-3A13-4494-AB47-AC92A7C69E29") + "}";
        /// <summary>
        /// Lowercase, unlike the three identifiers above.
        /// </summary>
        public static string ACQUISITION_SERVER = "{" + string.Format("{0}", "b7b71f75-f771-4f72-8294-ec5f260abaec") + "}";
    }

    /// <summary>
    /// Data processing unit.
    /// </summary>
    [Serializable]
    public struct DataProcessingUnit
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the ip address.
        /// Protected by: protected_varsection_DM_DataProcessingUnit
        /// </summary>
        /// <value>The ip address.</value>
        [XmlElement(ElementName = "IpAddress")]
        public string IpAddress;

        /// <summary>
        /// Gets or sets the port.
        /// Protected by: protected_varsection_DM_DataProcessingUnit
        /// </summary>
        /// <value>The port.</value>
        [XmlElement(ElementName = "Port")]
        public int Port;

        /// <summary>
        /// Gets or sets the name.
        /// Protected by: protected_varsection_DM_DataProcessingUnit
        /// </summary>
        /// <value>The name.</value>
        [XmlElement(ElementName = "Name")]
        public string Name;

        /// <summary>
        /// Gets or sets the executable.
        /// Protected by: protected_varsection_DM_DataProcessingUnit
        /// </summary>
        /// <value>The executable.</value>
        [XmlElement(ElementName = "Executable")]
        public string Executable;
        #endregion

        #region Public Functions
        /// <summary>
        /// Converts to string.
        /// Protected by: protected_varsection_DM_DataProcessingUnit
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // Fixed layout of one field per line joined by CRLF and closed by a dashed rule. A
            // null Executable, IpAddress or Name is formatted as an empty value, not an exception.
            string dump = string.Format("Dump: \r\nExecutable: {0}\r\nIpAddress:  {1}\r\nPort:       {2}\r\nName:       {3}\r\n------------------------",
                                        Executable, IpAddress, Port, Name);
            return dump;
        }
        #endregion
    }
    
    /// <summary>
    /// Container class, which contains all the defines
    /// </summary>
    [Serializable]
    public class AdjustmentDefines
    {
        /// <summary>
        /// Eo adjust data release
        /// </summary>
        public AdjustmentDefines()
        {
        }
        /// <summary>
        /// ADJUSTMENT_FUNCTION
        /// </summary>
        public enum ADJUSTMENT_FUNCTION : long
        {
            /// <summary>
            /// ADJUSTMENT_FUNCTION_GET_EOADJUSTDATA
            /// </summary>
            GetEOAdjustData = 0,
            /// <summary>
            /// ADJUSTMENT_FUNCTION_SET_EOADJUSTDATA
            /// </summary>
            SetEOAdjustData,
            /// <summary>
            /// ADJUSTMENT_FUNCTION_SAVE_EOADJUSTDATA
            /// </summary>
            SaveEOAdjustData,
            /// <summary>
            /// ADJUSTMENT_FUNCTION_CANCEL_EOADJUSTDATA
            /// </summary>
            CancelEOAdjustData,
            /// <summary>
            /// ADJUSTMENT_FUNCTION_RESET_EOADJUSTDATA
            /// </summary>
            ResetEOAdjustData,
            /// <summary>
            /// ADJUSTMENT_FUNCTION_RESTORE_EOADJUSTDATA
            /// </summary>
            RestoreEOAdjustData,
            /// <summary>
            /// Reset cleans only the adjustparams on which the xg3 works
            /// </summary>
            ResetEOAdjustDataPanDSC,
            /// <summary>
            /// Reset cleans only the adjustparams on which the xg3 works
            /// </summary>
            ResetEOAdjustDataPanFP,
            /// <summary>
            /// Reset cleans only the adjustparams on which the pax (pxp) works
            /// </summary>
            ResetEOAdjustDataCeph,
            /// <summary>
            /// Reset cleans only the adjustparams on which the pax (pxp) works
            /// </summary>
            ResetEOAdjustData3D,
            /// <summary>
            /// Restore only the adjustparams on which the xg3 works
            /// </summary>
            RestoreEOAdjustDataPan,
            /// <summary>
            /// Restore only the adjustparams on which the pax (pxp) works
            /// </summary>
            RestoreEOAdjustDataCeph,
            /// <summary>
            /// Restore only the adjustparams on which the pax (pxp) works
            /// </summary>
            RestoreEOAdjustData3D,
        }
        /// <summary>
        /// ADJUSTMENT_PARAMS
        /// </summary>
        public enum ADJUSTMENT_PARAMS : long
        {
            /// <summary>
            /// ADJUSTMENT_MEASURE_DATA_FIRST
            /// </summary>
            P2K_EO_ADJ_DATA_FIRST               = 0x02000000,

            /// <summary>
            /// ADJUSTMENT_MEASURE_DATA_FIRST
            /// </summary>
            P2K_EO_ADJ_MEASURE_DATA_FIRST       = 0x02000000,

            /// <summary>
            /// Set 1 measure
            /// </summary>
            P2K_EO_ADJ_S1_MEASURE,

            /// <summary>
            /// Set 1 measure limit value min
            /// </summary>
            P2K_EO_ADJ_S1_LIM_MIN,

            /// <summary>
            /// Set 1 measure limit value max
            /// </summary>
            P2K_EO_ADJ_S1_LIM_MAX,

            /// <summary>
            /// Set 2 measure
            /// </summary>
            P2K_EO_ADJ_S2_MEASURE,

            /// <summary>
            /// Set 12 measure limit value min
            /// </summary>
            P2K_EO_ADJ_S2_LIM_MIN,

            /// <summary>
            /// Set 12 measure limit value max
            /// </summary>
            P2K_EO_ADJ_S2_LIM_MAX,

            /// <summary>
            /// Set 13 measure
            /// </summary>
            P2K_EO_ADJ_S3_MEASURE,

            /// <summary>
            /// Set 13 measure limit value min
            /// </summary>
            P2K_EO_ADJ_S3_LIM_MIN,

            /// <summary>
            /// Set 13 measure limit value max
            /// </summary>
            P2K_EO_ADJ_S3_LIM_MAX,

            /// <summary>
            /// Set 20 measure
            /// </summary>
            P2K_EO_ADJ_S4_MEASURE,

            /// <summary>
            /// Set 20 measure limit value min
            /// </summary>
            P2K_EO_ADJ_S4_LIM_MIN,

            /// <summary>
            /// Set 20 measure limit value max
            /// </summary>
            P2K_EO_ADJ_S4_LIM_MAX,

            /// <summary>
            /// Set 25 measure
            /// </summary>
            P2K_EO_ADJ_S5_MEASURE,

            /// <summary>
            /// Set 25 measure limit value min
            /// </summary>
            P2K_EO_ADJ_S5_LIM_MIN,

            /// <summary>
            /// Set 25 measure limit value max
            /// </summary>
            P2K_EO_ADJ_S5_LIM_MAX,

            /// <summary>
            /// Set 26 measure
            /// </summary>
            P2K_EO_ADJ_S6_MEASURE,

            /// <summary>
            /// Set 26 measure limit value min
            /// </summary>
            P2K_EO_ADJ_S6_LIM_MIN,

            /// <summary>
            /// Set 26 measure limit value max
            /// </summary>
            P2K_EO_ADJ_S6_LIM_MAX,

            /// <summary>
            /// ADJUSTMENT_MEASURE_DATA_LAST
            /// </summary>
            P2K_EO_ADJ_MEASURE_DATA_LAST        = 0x02ffffff,

            /// <summary>
            /// ADJUSTMENT_DEV_PARAMS_FIRST
            /// </summary>
            P2K_EO_ADJ_DEV_PARAMS_FIRST         = 0x03000000,

            /// <summary>
            /// Pan horizontal sensor displacement offset
            /// </summary>
            P2K_EO_ADJ_TRANS_DX_OFFS,

            /// <summary>
            /// Pan vertical sensor displacement offset
            /// </summary>
            P2K_EO_ADJ_TRANS_DY_OFFS,

            /// <summary>
            /// Pan rotation offset
            /// </summary>
            P2K_EO_ADJ_TRANS_DALPHA_OFFS,

            /// <summary>
            /// Pan Circularity offset
            /// </summary>
            P2K_EO_ADJ_CIRC_OFFS,

            /// <summary>
            /// Pan ROI first order distortion offset.
            /// </summary>
            P2K_EO_ADJ_A1_OFFS,

            /// <summary>
            /// Pan ROI second order distortion offset
            /// </summary>
            P2K_EO_ADJ_A2_OFFS,

            /// <summary>
            /// Pan turn unit offset
            /// </summary>
            P2K_EO_ADJ_TURNUNIT_OFFS,

            /// <summary>
            /// Pan Focal Plane ROI offset
            /// </summary>
            P2K_EO_ADJ_PAN_FP_ROI_OFFS,

            /// <summary>
            /// Diaphragm crossing point offset (X-axis)
            /// </summary>
            P2K_EO_ADJ_DIAPH_BX_OFFS,

            /// <summary>
            /// Diaphragm crossing point offset (Y-axis)
            /// </summary>
            P2K_EO_ADJ_DIAPH_BY_OFFS,

            /// <summary>
            /// Diaphragm crossing width (X-axis) offset
            /// </summary>
            P2K_EO_ADJ_DIAPH_BWX_OFFS,

            /// <summary>
            /// Diaphragm crossing width (Y-axis) offset
            /// </summary>
            P2K_EO_ADJ_DIAPH_BWY_OFFS,

            /// <summary>
            /// Diaphragm crossing ghost image filter offset
            /// </summary>
            P2K_EO_ADJ_DIAPH_BFIL_OFFS,

            /// <summary>
            /// Ceph sensor shift Y offset
            /// </summary>
            P2K_EO_ADJ_LX_OFFS,

            /// <summary>
            /// Ceph sensor shift X offset
            /// </summary>
            P2K_EO_ADJ_LY_OFFS,

            /// <summary>
            /// ADJUSTMENT_DEV_PARAMS_LAST
            /// </summary>
            P2K_EO_ADJ_DEV_PARAMS_LAST          = 0x03ffffff,

            /// <summary>
            /// Shares 0x03ffffff with P2K_EO_ADJ_DEV_PARAMS_LAST, so both names mark the same upper
            /// bound. Every adjustment key falls between 0x02000000 and 0x03ffffff.
            /// </summary>
            P2K_EO_ADJ_DATA_LAST                = 0x03ffffff,

            /// <summary>
            /// ADJUSTMENT_CALIB_INVALID
            /// </summary>
            P2K_EO_ADJCALIB_INVALID         = 0xffffffff,
        }
    }
    
    /// <summary>
    /// Eo adjust data content class
    /// </summary>
    [Serializable]
    public class DeviceAdjustParam
    {
        /// <summary>
        /// ADJUSTMENT_PARAMS
        /// </summary>
        [XmlElement(ElementName = "Key")]
        public AdjustmentDefines.ADJUSTMENT_PARAMS Key
        {
            // Serialized under "Key" as the enum member name, not as the number.
            get;
            set;
        }
        /// <summary>
        /// Value of the adjustment parameter
        /// </summary>
        [XmlElement(ElementName = "Value")]
        public double Value
        {
            // Serialized under "Value" as an XML double.
            get;
            set;
        }
        /// <summary>
        /// Convert this instance to string
        /// </summary>
        /// <returns>The string with type</returns>
        public override string ToString()
        {
            // Produces text such as "DeviceAdjustParam: P2K_EO_ADJ_CIRC_OFFS=0.5".
            return string.Format("DeviceAdjustParam: {0}={1}", Key, Value);
        }
    }
    
    /// <summary>
    /// Eo adjust data release
    /// </summary>
    [Serializable]
    public class EOAdjustData
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the type of the params
        /// </summary>
        /// <value>The type of the params</value>
        [XmlElement(ElementName = "AdjustParamKind")]
        public DEVICE_ADJUSTMENT AdjustParamKind { get; set; }

        /// <summary>
        /// Gets or sets the type with the all possible params
        /// </summary>
        [XmlElement(ElementName = "AdjustParams")]
        public List<DeviceAdjustParam> AdjustParams
        {
            // Kept as a plain list, so one key can appear more than once here. AddValue on this
            // class does not reject duplicates.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the param with the name and the value
        /// </summary>
        /// <value>The type with the options for the adjust (add, set, ...)</value>
        [XmlElement(ElementName = "AdjustFunction")]
        public AdjustmentDefines.ADJUSTMENT_FUNCTION AdjustFunction
        {
            get;
            set;
        }

        /// <summary>
        /// Eo adjust data release
        /// </summary>
        public EOAdjustData()
        {
            // Starts as the invalid marker, so an instance that was never filled in can be told
            // apart from a real adjustment kind.
            AdjustParamKind = DEVICE_ADJUSTMENT.P2K_EO_ADJCALIB_INVALID;
            // Created at once so callers can add entries without a null check. The XML serializer
            // may still set the list to null or replace it.
            AdjustParams = new List<DeviceAdjustParam>();
        }

        /// <summary>
        /// Convert this instance to string
        /// </summary>
        /// <returns>The string with type</returns>
        public override string ToString()
        {
            // If building the text throws, the type name from base.ToString() is returned instead,
            // so logging never fails.
            string dump;
            try
            {
                string adjustParamsStr = string.Empty;
                // With a null or empty list the params block stays empty, and the dashed rule
                // comes straight after the "AdjustParams:" line.
                if (AdjustParams != null && AdjustParams.Count > 0)
                {
                    var localStringBuilder = new System.Text.StringBuilder();
                    foreach (var adjustParam in AdjustParams)
                    {
                        // Each entry becomes "- " followed by the entry's own text on its own
                        // line.
                        localStringBuilder.AppendLine(string.Format("- {0}", adjustParam));
                    }
                    adjustParamsStr = localStringBuilder.ToString();
                }
                dump = string.Format("Dump:               \r\n| AdjustparamKind:    {0}\r\n| AdjustFunction:     {1}\r\n| AdjustParams:       \r\n{2}---------------------------------",
                                        AdjustParamKind, AdjustFunction, adjustParamsStr);
            }
            catch
            {
                // object.ToString() returns the full type name.
                dump = base.ToString();
            }
            return dump;
        }
        #endregion

        #region Public Functions
        #region GetParam Functions
        /// <summary>
        /// Require the data member  
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The value</returns>
        public DeviceAdjustParam GetValue(int index)
        {
            // Lookup by list position, not by key. It throws ArgumentOutOfRangeException for an
            // index outside 0..Count-1 and NullReferenceException if the list is null.
            return AdjustParams[index];
        }
        /// <summary>
        /// Returns the adjust parameter based on the key 
        /// </summary>
        /// <param name="key">The key, it could be P2K_EO_ADJ_TRANS_DY_OFFS for example.</param>
        /// <returns>The value</returns>
        public double GetAdjustParamValue(AdjustmentDefines.ADJUSTMENT_PARAMS key)
        {
            // Returned only when the list is null. That cannot happen here, because
            // ContainsAdjustParam already returned false in that case and the method threw.
            double adjustParamValue = 0;
            if (!ContainsAdjustParam(key))
            {
                throw new System.Exception(string.Format("AdjustParams doesn't contain the key {0}", key));
            }

            if (AdjustParams != null)
            {
                try
                {
                    // SingleOrDefault throws when the key occurs more than once. Since AddValue on
                    // this class allows duplicates, that can happen, and the error is wrapped
                    // below.
                    adjustParamValue = AdjustParams.Where(it => it.Key == key).Select(it => it.Value).SingleOrDefault();
                }
                catch (Exception exc)
                {
                    // The original exception is kept as the inner exception.
                    throw new System.Exception(string.Format("Exception on EOAdjustData.GetAdjustParamValue with key {0}.", key), exc);
                }
            }
            return adjustParamValue;
        }
        #endregion

        #region ContainsAdjustParam
        /// <summary>
        /// It returns true the AdjustParamsList contains the key otherwise false.
        /// If the key is zero it returns true
        /// </summary>
        /// <param name="key">Adjustionparamkey</param>
        /// <returns>True if the AdjustParamsList contains the key otherwise false. If the key is zero it returns true</returns>
        public bool ContainsAdjustParam(AdjustmentDefines.ADJUSTMENT_PARAMS key)
        {
            // Returns true only when at least one entry has exactly this key. A null list gives
            // false, and a key of zero gets no special treatment.
            bool containsKey = false;

            if (AdjustParams != null)
            {
                // Where is lazy, so Any stops at the first match.
                IEnumerable<DeviceAdjustParam> adjustParam = AdjustParams.Where(it => it.Key == key);
                if (adjustParam.Any())
                {
                    containsKey = true;
                }
            }
            return containsKey;
        }
        #endregion
        #region SetParam Functions
        /// <summary>
        /// SetValue
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="value">The value</param>
        public void SetValue(int index, DeviceAdjustParam value)
        {
            // Replaces the entry at this position without checking its key. This can introduce a
            // duplicate key, which later makes GetAdjustParamValue throw.
            AdjustParams[index] = value;
        }
        #endregion
        #region AddParam Functions
        /// <summary>
        /// Add value
        /// </summary>
        /// <param name="param">The value</param>
        public void AddValue(DeviceAdjustParam param)
        {
            // Covers a list set to null by deserialization or by a caller.
            if (AdjustParams == null)
            {
                AdjustParams = new List<DeviceAdjustParam>();
            }
            // Appends even if the key is already present. EoAdjustDataResult.AddValue throws in
            // that case instead.
            AdjustParams.Add(param);
        }
        /// <summary>
        /// Add value
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        public void AddValue(AdjustmentDefines.ADJUSTMENT_PARAMS key, double value)
        {
            // The key and value are wrapped in a new entry, and this instance owns it.
            DeviceAdjustParam param = new DeviceAdjustParam()
            {
                Key = key,
                Value = value
            };
            AddValue(param);
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Represents an XG3AdjustDataResult
    /// The message from the device is send back with this class.
    /// Protected by: protected_varsection_DM_EoAdjustDataResult
    /// </summary>
    public abstract class DataResult
    {
        #region Properties
        /// <summary>
        /// Gets the type of the order result.
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <value>The type of the order result.</value>
        public abstract string OrderResultType
        {
            // Each subclass returns a fixed name that identifies its result type in the dumps.
            get;
        }
        #endregion
    }
    
    /// <summary>
    /// Eo adjust data release
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class EoAdjustDataResult : DataResult
    {
        #region Public Properties
        /// <summary>
        /// The order result type
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <value>The type of the order result.</value>
        public override string OrderResultType
        {
            // A constant string that matches the class name.
            get
            {
                return "EoAdjustDataResult";
            }
        }

        /// <summary>
        /// Gets or sets the type of the params
        /// </summary>
        [XmlElement(ElementName = "AdjustParamKind")]
        public DEVICE_ADJUSTMENT AdjustParamKind
        {
            // Serialized under "AdjustParamKind".
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the result of the adjustment
        /// </summary>
        [XmlElement(ElementName = "AdjustResult")]
        public ADJUSTMENT_RESULT AdjustResult
        {
            // Serialized under "AdjustResult".
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the type with the all possible params
        /// </summary>
        [XmlElement(ElementName = "AdjustParams")]
        public List<DeviceAdjustParam> AdjustParams
        {
            // Unlike the list in EOAdjustData, AddValue on this class keeps the keys unique.
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the type with the options for the adjust (add, set, ...)
        /// </summary>
        /// <value>The type of the params</value>
        [XmlElement(ElementName = "AdjustFunction")]
        public AdjustmentDefines.ADJUSTMENT_FUNCTION AdjustFunction
        {
            get;
            set;
        }
        /// <summary>
        /// Return an empty instance of EoAdjustDataResult
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <value>The empty.</value>
        [XmlIgnore]
        public static EoAdjustDataResult Empty
        {
            // Each call returns a new instance with constructor defaults. Changing the returned
            // object never affects a later Empty.
            get
            {
                return new EoAdjustDataResult();
            }
        }

        /// <summary>
        /// Gets the debugger display.
        /// </summary>
        /// <value>The debugger display.</value>
        [XmlIgnore]
        public string DebuggerDisplay
        {
            // Shown by the debugger through the DebuggerDisplay attribute. It is null-tolerant for
            // the list and reports a count of 0 when the list is null.
            get
            {
                return string.Format("AdjustparamKind={0} | AdjustFunction={1} | AdjustResult={2} | AdjustParams.Count={3}",
                                     AdjustParamKind, AdjustFunction, AdjustResult,
                                     AdjustParams == null ? 0 : AdjustParams.Count);
            }
        }
        #endregion

        #region Public Functions
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public EoAdjustDataResult()
        {
            // Defaults are the invalid kind and the first result value. An unfilled result is
            // therefore not mistaken for a real adjustment.
            AdjustParamKind = DEVICE_ADJUSTMENT.P2K_EO_ADJCALIB_INVALID;
            AdjustResult = ADJUSTMENT_RESULT.P2K_EO_ADJ_RESULT_FIRST;
            AdjustParams = new List<DeviceAdjustParam>();
        }
        #endregion
        #region ToString
        /// <summary>
        /// Converts to string.
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            // Falls back to the type name if formatting throws.
            string dump;
            try
            {
                string adjustParamsStr = string.Empty;
                if (AdjustParams != null && AdjustParams.Count > 0)
                {
                    var localStringBuilder = new System.Text.StringBuilder();
                    foreach (var adjustParam in AdjustParams)
                    {
                        localStringBuilder.AppendLine(string.Format("- {0}", adjustParam));
                    }
                    adjustParamsStr = localStringBuilder.ToString();
                }
                // The first line holds the runtime type name, so a subclass shows its own name.
                dump = string.Format("Type {0}           \r\n| OrderResultType:    {1}\r\n| AdjustparamKind:    {2}\r\n| AdjustFunction:     {3}\r\n| AdjustResult:       {4}\r\n| AdjustParams:       \r\n{5}---------------------------------",
                    GetType().Name, OrderResultType, AdjustParamKind, AdjustFunction, AdjustResult, adjustParamsStr);
            }
            catch
            {
                dump = base.ToString();
            }
            return dump;
        }
        #endregion
        #region GetParam Functions
        /// <summary>
        /// Require the data member  
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The value</returns>
        public DeviceAdjustParam GetValue(int index)
        {
            // Index-based access. It throws ArgumentOutOfRangeException outside 0..Count-1.
            return AdjustParams[index];
        }
        /// <summary>
        /// Returns the adjust parameter based on the key 
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="key">The key, it could be P2K_EO_ADJ_TRANS_DY_OFFS for example.</param>
        /// <returns>The value</returns>
        public double GetAdjustParamValue(AdjustmentDefines.ADJUSTMENT_PARAMS key)
        {
            double adjustParamValue = 0;
            // A missing key throws. Unlike EOAdjustData, an exception from SingleOrDefault below
            // is not wrapped.
            if (!ContainsAdjustParam(key))
            {
                throw new System.Exception(string.Format("AdjustParams doesn't contain the key {0}", key));
            }

            if (AdjustParams != null)
            {
                // AddValue and AddValues keep keys unique here, so only SetValue(int, ...) can
                // leave a duplicate, which would make this throw.
                adjustParamValue = AdjustParams.Where(it => it.Key == key).Select(it => it.Value).SingleOrDefault();
            }
            return adjustParamValue;
        }
        /// <summary>
        /// Returns the adjust parameter based on the key 
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="key">The key, it could be P2K_EO_ADJ_TRANS_DY_OFFS for example.</param>
        /// <returns>The value</returns>
        private DeviceAdjustParam GetDeviceAdjustParam(AdjustmentDefines.ADJUSTMENT_PARAMS key)
        {
            // Returns the stored object itself, not a copy, so callers can change its value in
            // place.
            DeviceAdjustParam adjustParam = null;
            if (!ContainsAdjustParam(key))
            {
                throw new System.Exception(string.Format("AdjustParams doesn't contain the key {0}", key));
            }

            if (AdjustParams != null)
            {
                // Single throws when the key is absent or occurs more than once. The check above
                // handles the absent case first.
                adjustParam = AdjustParams.Where(it => it.Key == key).Single();
            }
            return adjustParam;
        }
        #endregion
        #region ContainsAdjustParam
        /// <summary>
        /// It returns true the AdjustParamsList contains the key otherwise false.
        /// If the key is zero it returns true
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="key">Adjustionparamkey</param>
        /// <returns>True if the AdjustParamsList contains the key otherwise false. If the key is zero it returns true</returns>
        public bool ContainsAdjustParam(AdjustmentDefines.ADJUSTMENT_PARAMS key)
        {
            // Returns true only if an entry with exactly this key exists. A null list gives false.
            bool containsKey = false;

            if (AdjustParams != null)
            {
                var adjustParam = AdjustParams.Where(it => it.Key == key);
                if (adjustParam.Any())
                {
                    containsKey = true;
                }
            }
            return containsKey;
        }
        #endregion
        #region SetParam Functions
        /// <summary>
        /// Set value
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="value">The value</param>
        public void SetValue(int index, DeviceAdjustParam value)
        {
            // Overwrites by position without checking that the key is unique.
            AdjustParams[index] = value;
        }

        /// <summary>
        /// Set value
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        public void SetValue(AdjustmentDefines.ADJUSTMENT_PARAMS key, double value)
        {
            // Updating a key that is not present throws. Use AddValue to insert one.
            if (!ContainsAdjustParam(key))
            {
                throw new System.Exception(string.Format("AdjustParams doesn't contain the key {0}", key));
            }
            // DeviceAdjustParam is a class, so setting Value on the returned object changes the
            // entry inside the list.
            var adjustParam = GetDeviceAdjustParam(key);
            adjustParam.Value = value;
        }
        #endregion
        #region AddParam Functions
        /// <summary>
        /// Add value
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="param">The param</param>
        public void AddValue(DeviceAdjustParam param)
        {
            // Recreates the list if deserialization or a caller left it null.
            if (AdjustParams == null)
            {
                AdjustParams = new List<DeviceAdjustParam>();
            }

            // Rejects a second entry with the same key. This keeps Single and SingleOrDefault
            // working on lookups.
            if (ContainsAdjustParam(param.Key))
            {
                throw new System.Exception(string.Format("AdjustParams contains already key: {0}", param.Key));
            }
            // The same object is stored, not a copy. Later changes made through the caller's
            // reference show up here.
            AdjustParams.Add(param);
        }
        /// <summary>
        /// Add value
        /// Protected by: protected_varsection_DM_EoAdjustDataResult
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value</param>
        public void AddValue(AdjustmentDefines.ADJUSTMENT_PARAMS key, double value)
        {
            // Wraps the pair in a new entry and goes through the duplicate check.
            DeviceAdjustParam param = new DeviceAdjustParam()
            {
                Key = key,
                Value = value
            };
            AddValue(param);
        }

        /// <summary>
        /// The method adds the values of the adjustDataResult parameter to this instance.
        /// </summary>
        /// <param name="adjustDataResult">The adjustDataResult.</param>
        public void AddValues(EoAdjustDataResult adjustDataResult)
        {
            // Merges entries: an existing key takes the incoming value, and a new key is appended.
            // For example, with {A=1} merged with {A=2, B=3}, the result is {A=2, B=3}. A null
            // argument or a null list on it throws NullReferenceException.
            foreach (var adjustParam in adjustDataResult.AdjustParams)
            {
                if (ContainsAdjustParam(adjustParam.Key))
                {
                    // Only the value is copied, so the local entry object stays in place.
                    SetValue(adjustParam.Key, adjustParam.Value);
                }
                else
                {
                    // Appends the incoming object itself, so both results then share that entry.
                    AddValue(adjustParam);
                }
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Describes one calibration file by its name together with its main and sub type.
    /// </summary>
    [Serializable]
    public class CalibData
    {
        /// <summary>
        /// FileName
        /// </summary>
        [XmlElement(ElementName = "FileName")]
        public string FileName    { get; set; }

        /// <summary>
        /// MainType
        /// </summary>
        [XmlElement(ElementName = "MainType")]
        public CALIB_MAIN_TYPE MainType    { get; set; }

        /// <summary>
        /// SubType
        /// </summary>
        [XmlElement(ElementName = "SubType")]
        public CALIB_SUB_TYPE SubType    { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CalibData()
        {
            // Defaults are an empty name and both types set to unknown, so this instance never
            // carries a null file name.
            FileName    = "";
            MainType    = CALIB_MAIN_TYPE.CALIB_MAIN_TYPE_UNKNOWN;
            SubType     = CALIB_SUB_TYPE.CALIB_TYPE_UNKNOWN;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="calibData"></param>
        public CalibData(CalibData calibData)
        {
            // Copies all three values. A null argument throws NullReferenceException.
            FileName    = calibData.FileName;
            MainType    = calibData.MainType;
            SubType     = calibData.SubType;
        }
    }
    
    /// <summary>
    /// Class ComponentInfo
    /// </summary>
    [Serializable]
    public class ComponentInfo
    {
        #region Properties
        /// <summary>
        /// Gets or sets ComponentIndex
        /// </summary>
        [XmlElement(ElementName = "ComponentIndex")]
        public int ComponentIndex;
        
        /// <summary>
        /// Gets or sets ComponentName
        /// </summary>
        [XmlElement(ElementName = "ComponentName")]
        public string ComponentName { get; set; }

        /// <summary>
        /// Gets or sets TargetVersion
        /// </summary>
        [XmlElement(ElementName = "TargetVersion")]
        public List<TargetVersion> TargetVersionList;

        /// <summary>
        /// Gets or sets ActualVersion
        /// </summary>
        [XmlElement(ElementName = "ActualVersion")]
        public string ActualVersion { get; set; }
        #endregion

        #region Functions
        /// <summary>
        /// Constructor
        /// </summary>
        public ComponentInfo()
        {
            // Created empty so that GetVersion can loop without a null check.
            TargetVersionList = new List<TargetVersion>();
        }
        #endregion

        /// <summary>
        /// Returns Version
        /// </summary>
        /// <param name="versionIndex">versionIndex</param>
        /// <returns>TargetVersion</returns>
        public TargetVersion GetVersion(int versionIndex)
        {
            // Returns the first entry with a matching VersionIndex. A null list throws.
            foreach (TargetVersion targetVersion in TargetVersionList)
            {
                if (targetVersion.VersionIndex == versionIndex)
                {
                    return targetVersion;
                }
            }

            // No match returns null, not an exception.
            return null;
        }
    }

    /// <summary>
    /// Container class, which contains all the network results
    /// </summary>
    [Serializable]
    public class NetworkInfoResult : DataResult
    {
        /// <summary>
        /// OrderResultType Property
        /// </summary>
        public override string OrderResultType
        {
            get
            {
                // A constant string that matches the class name.
                return "NetworkInfoResult";
            }
        }
        
        #region Properties
        /// <summary>
        /// NetworkFunction
        /// </summary>
        [XmlElement(ElementName = "NetworkFunction")]
        public NETWORK_FUNCTION NetworkFunction { get; set; }

        /// <summary>
        /// Device
        /// </summary>
        [XmlElement(ElementName = "Device")]
        public Device Device { get; set; }

        /// <summary>
        /// FileName
        /// </summary>
        [XmlElement(ElementName = "FileName")]
        public string FileName { get; set; }
        #endregion

        #region Functions
        /// <summary>
        /// Constructor
        /// </summary>
        public NetworkInfoResult()
        {
            // Defaults are the invalid function, a new empty Device and an empty file name, so the
            // dump never shows a null.
            NetworkFunction = NETWORK_FUNCTION.InvalidFunction;
            Device = new Device();
            FileName = "";
        }

        /// <summary>
        /// ToString(), this method override the type STRING
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            string dump;
            try
            {
                // Device is formatted through Device.ToString. That method returns an empty string
                // on failure, so the device block may be blank.
                dump = string.Format("Type {0}           \r\n| OrderResultType:    {1}\r\n| NetworkFunction:    {2}\r\n| FileName:           {3}\r\n| Device:       \r\n{4}---------------------------------",
                    GetType().Name, OrderResultType, NetworkFunction, FileName, Device);
            }
            catch
            {
                dump = base.ToString();
            }
            return dump;
        }
        #endregion
    }

    /// <summary>
    /// Device
    /// </summary>
    [Serializable]
    public class Device
    {
        #region Standard constants
         /// <summary>
        /// NAMESPACE
        /// </summary>
        [XmlElement(ElementName = "Namespace")]
        public static string NAMESPACE = "AcqSrvDevice";
        
         /// <summary>
        /// METADATA_KEY
        /// </summary>
        [XmlElement(ElementName = "METADATA_KEY")]
        public static string METADATA_KEY = "Evvovik.Acquisition.Common.Defines.Device";
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// This is a copy constructor. 
        /// </summary>
        public Device(Device copyDevice)
        {
            // The fields are copied one by one, and a null argument throws. Ports go through
            // AddDevicePort, so a later port with an already used name replaces the earlier one.
            Guid = copyDevice.Guid;
            DeviceType = copyDevice.DeviceType;
            IpAddress = copyDevice.IpAddress;
            EthernetAddress = copyDevice.EthernetAddress;

            // Ports is left null when the source has none, not turned into an empty list.
            if (copyDevice.Ports != null)
            {
                foreach (DevicePort devicePort in copyDevice.Ports)
                {
                    AddDevicePort(devicePort);
                }
            }

            Name = copyDevice.Name;
            Location = copyDevice.Location;
            SubnetMask = copyDevice.SubnetMask;
            StandardGateway = copyDevice.StandardGateway;
            AcquisitionServer = copyDevice.AcquisitionServer;
            DeviceCaps = copyDevice.DeviceCaps;
            IconUri = copyDevice.IconUri;

            // Each hardware set is rebuilt with its own copy constructor. AddHardwareSet keeps
            // only the last set for each name.
            if (copyDevice.HardwareSets != null)
            {
                foreach (HardwareSet copyHwSet in copyDevice.HardwareSets)
                {
                    HardwareSet hardwareSet = new HardwareSet(copyHwSet);
                    AddHardwareSet(hardwareSet);
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Device()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Guid
        /// </summary>
        [XmlElement(ElementName = "Guid")]
        public Guid Guid { get; set; }

        /// <summary>
        /// DeviceType
        /// </summary>
        [XmlElement(ElementName = "DeviceType")]
        public DEVICE_TYPE DeviceType { get; set; }

        /// <summary>
        /// IpAddress
        /// </summary>
        [XmlElement(ElementName = "IpAddress")]
        public string IpAddress { get; set; }

        /// <summary>
        /// EthernetAddress
        /// </summary>
        [XmlElement(ElementName = "EthernetAddress")]
        public string EthernetAddress { get; set; }

        /// <summary>
        /// Ports
        /// </summary>
        [XmlElement(ElementName = "Port")]
        public List<DevicePort> Ports { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// Location
        /// </summary>
        [XmlElement(ElementName = "Location")]
        public string Location { get; set; }

        /// <summary>
        /// SubnetMask
        /// </summary>
        [XmlElement(ElementName = "SubnetMask")]
        public string SubnetMask { get; set; }

        /// <summary>
        /// SerialNumber
        /// </summary>
        [XmlElement(ElementName = "SerialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// StandardGateway
        /// </summary>
        [XmlElement(ElementName = "StandardGateway")]
        public string StandardGateway { get; set; }

        /// <summary>
        /// AcquisitionServer
        /// </summary>
        [XmlElement(ElementName = "AcquisitionServer")]
        public AcquisitionServer AcquisitionServer { get; set; }

        /// <summary>
        /// DeviceCaps
        /// </summary>
        [XmlElement(ElementName = "DeviceCaps")]
        public DeviceCaps DeviceCaps { get; set; }

        /// <summary>
        /// IconUri
        /// </summary>
        [XmlElement(ElementName = "IconUri")]
        public string IconUri { get; set; }

        /// <summary>
        /// HardwareSets
        /// </summary>
        [XmlElement(ElementName = "HardwareSets")]
        public List<HardwareSet> HardwareSets { get; set; }
        #endregion

        #region Functions
        /// <summary>
        /// ToString(), this method override the type STRING
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            // Returns an empty string when formatting fails, where the other dumps here return the
            // type name.
            string dump;
            try
            {
                string portsDump = string.Empty;
                // Each port adds a "- {port}" line. No ports means an empty block between "Ports:"
                // and "Name:".
                if (Ports != null && Ports.Count > 0)
                {
                    foreach (var port in Ports)
                    {
                        portsDump += string.Format("- {0}\r\n", port);
                    }
                }
                dump = string.Format("Dump:         \r\nGuid:      {0}\r\nIpAddress: {1}\r\nPorts:     \r\n{2}Name:      {3}\r\nLocation:  {4}\r\n---------------------------------",
                                     Guid, IpAddress, portsDump, Name, Location);
            }
            catch (Exception)
            {
                dump = string.Empty;
            }
            return dump;
        }

        #region Ports
        /// <summary>
        /// Add a Device Port to the list
        /// </summary>
        /// <param name="devicePort">DevicePort</param>
        public void AddDevicePort(DevicePort devicePort)
        {
            // Created on first use. The remove step below then keeps port names unique, so the
            // last port added with a name wins.
            if (Ports == null)
            {
                Ports = new List<DevicePort>();
            }
            // Must run before Add, or the list would hold two ports with the same name.
            // GetDevicePort only ever finds the first of them.
            RemoveDevicePortByName(devicePort.Name);
            Ports.Add(devicePort);
        }

        /// <summary>
        /// Add a Device port to the list
        /// </summary>
        /// <param name="portName">PortName</param>
        /// <param name="value">Value</param>
        public void AddDevicePort(DevicePortName portName, int value)
        {
            // Same rule as the overload above: any earlier port with this name is replaced.
            if (Ports == null)
            {
                Ports = new List<DevicePort>();
            }
            RemoveDevicePortByName(portName);
            Ports.Add(new DevicePort() { Name = portName, Value = value });
        }

        /// <summary>
        /// Get DevicePort from list (by Name)
        /// </summary>
        /// <param name="name">Name of DevicePort</param>
        /// <returns>DevicePort</returns>
        /// <exception cref="Evvovik.Acquisition.Common.Exceptions.ItemNotFoundException">If the port is not in the list.</exception>
        public DevicePort GetDevicePort(DevicePortName name)
        {
            // Returns the first port with this name. A null list or no match throws
            // ItemNotFoundException.
            if (Ports != null)
            {
                for (int i = 0; i < Ports.Count; i++)
                {
                    if (Ports[i].Name == name)
                    {
                        return Ports[i];
                    }
                }
            }
            string message = string.Format("Port with name {0} not found!", name);
            throw new Evvovik.Acquisition.Common.Exceptions.ItemNotFoundException(message);
        }

        /// <summary>
        /// Remove DevicePort from list (by Name)
        /// </summary>
        /// <param name="name">Name</param>
        public void RemoveDevicePortByName(DevicePortName name)
        {
            if (Ports != null)
            {
                // Removes only the first match. The break also stops the loop before it can run
                // over indices shifted by RemoveAt.
                for (int i = 0; i < Ports.Count; i++)
                {
                    if (Ports[i].Name == name)
                    {
                        Ports.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        #endregion

        #region HardwareSet

        /// <summary>
        /// Add a HardwareSet
        /// </summary>
        /// <param name="hwSet">HardwareSet</param>
        public void AddHardwareSet(HardwareSet hwSet)
        {
            // Names are kept unique: an existing set with the same name is dropped before the new
            // one is appended.
            if (HardwareSets == null)
            {
                HardwareSets = new List<HardwareSet>();
            }
            RemoveHardwareSetByName(hwSet.Name);
            HardwareSets.Add(hwSet);
        }

        /// <summary>
        /// Remove HardwareSet by name
        /// </summary>
        /// <param name="name">Name</param>
        public void RemoveHardwareSetByName(string name)
        {
            // With no list there is nothing to remove, so this returns at once.
            if (HardwareSets == null)
            {
                return;
            }
            for (int i = 0; i < HardwareSets.Count; ++i)
            {
                HardwareSet hwSet = HardwareSets[i];
                if (hwSet.Name == name)
                {
                    // Only the first set with this name is removed.
                    HardwareSets.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Remove HardwareSet by type
        /// </summary>
        /// <param name="type">Type</param>
        public void RemoveHardwareSetByType(HARDWARE_SET_TYPE type)
        {
            // With no list there is nothing to remove, so this returns at once.
            if (HardwareSets == null)
            {
                return;
            }
            for (int i = 0; i < HardwareSets.Count; ++i)
            {
                HardwareSet hwSet = HardwareSets[i];
                if (hwSet.Type == type)
                {
                    // Only the first set of this type is removed. Other sets of the same type
                    // remain.
                    HardwareSets.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Try to get a HardwareSet unique identified by type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>HardwareSet or null</returns>
        public HardwareSet TryGetHardwareSetWithType(HARDWARE_SET_TYPE type)
        {
            // A null list gives null, the same as no match.
            if (HardwareSets == null)
            {
                return null;
            }
            for (int i = 0; i < HardwareSets.Count; ++i)
            {
                // Returns the first set of this type in list order.
                if (HardwareSets[i].Type == type)
                {
                    return HardwareSets[i];
                }
            }
            return null;
        }
        #endregion

        #region Sensor Type

        /// <summary>
        /// Returns the sensor type via Device.DeviceCaps.TechnologyList
        /// </summary>
        /// <returns>A SensorType</returns>
        public SensorType GetSensorTypePan()
        {
            // Defaults to Ajat when the list is null or holds no pan sensor entry. The first
            // matching entry in list order decides the result. DeviceCaps must not be null, or
            // this throws.
            SensorType sensorType = SensorType.Ajat;
            if (DeviceCaps.TechnologyList != null)
            {
                foreach (var deviceTech in DeviceCaps.TechnologyList)
                {
                    switch (deviceTech.TechnologyDesc)
                    {
                        case DEVICE_TECHNOLOGY_DESCRIPTION.P2K_PAN_AJAT_SCX3000:
                            sensorType = SensorType.Ajat;
                            return sensorType;
                        case DEVICE_TECHNOLOGY_DESCRIPTION.P2K_PAN_HC_SCX1000:
                            sensorType = SensorType.Hamamatsu;
                            return sensorType;
                    }
                }
            }
            return sensorType;
        }

        /// <summary>
        /// Returns the sensor type via Device.DeviceCaps.TechnologyList
        /// </summary>
        /// <returns>A SensorType</returns>
        public SensorType GetSensorTypeCeph()
        {
            // Defaults to None when no ceph sensor is listed. Both ceph sensor descriptions map to
            // TDI. DeviceCaps must be set.
            SensorType sensorType = SensorType.None;
            if (DeviceCaps.TechnologyList != null)
            {
                foreach (var deviceTech in DeviceCaps.TechnologyList)
                {
                    switch (deviceTech.TechnologyDesc)
                    {
                        case DEVICE_TECHNOLOGY_DESCRIPTION.P2K_CEPH_TDI_CX920:
                            sensorType = SensorType.TDI;
                            return sensorType;
                        case DEVICE_TECHNOLOGY_DESCRIPTION.P2K_CEPH_TDI_CX1314:
                            sensorType = SensorType.TDI;
                            return sensorType;
                    }
                }
            }
            return sensorType;
        }

        /// <summary>
        /// Returns the sensor type via Device.DeviceCaps.TechnologyList
        /// </summary>
        /// <returns>A SensorType</returns>
        public SensorType GetSensorType3D()
        {
            // Defaults to None. Only an entry equal to P2K_VOL3D_TECHNOLOGY_FIRST yields
            // Hamamatsu, and no other 3D value is matched. DeviceCaps must be set.
            SensorType sensorType = SensorType.None;
            if (DeviceCaps.TechnologyList != null)
            {
                foreach (var deviceTech in DeviceCaps.TechnologyList)
                {
                    switch (deviceTech.TechnologyDesc)
                    {
                        case DEVICE_TECHNOLOGY_DESCRIPTION.P2K_VOL3D_TECHNOLOGY_FIRST:
                            sensorType = SensorType.Hamamatsu;
                            return sensorType;
                    }
                }
            }
            return sensorType;
        }
        #endregion
        #endregion
    }

}
