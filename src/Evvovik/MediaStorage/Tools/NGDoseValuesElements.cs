/*
 * Produces DOSEVALUE XML elements for four X-ray exposure values, each carrying a fixed DICOM tag
 * and name attribute, with the number as element text. The four templates are parsed once in the
 * constructor and are never handed out. Every Provide method returns a fresh copy with its value
 * set, and numbers are formatted with the en-US culture so decimals use a point.
 */
using System.Globalization;
using System.Xml.Linq;

namespace Evvovik.MediaStorage.Tools
{
    public class NGDoseValuesElements
    {
        private readonly XElement _dapElement;
        private readonly XElement _exposureTimeElement;
        private readonly XElement _kvpElement;
        private readonly XElement _xrayTubeCurrentElement;
        private readonly CultureInfo _enUs;

        public NGDoseValuesElements()
        {
            _dapElement = XElement.Parse("<DOSEVALUE tag=\"0018,115E\" name=\"Image and Fluoroscopy area dose product\" />");
            _xrayTubeCurrentElement = XElement.Parse("<DOSEVALUE tag=\"0018,1151\" name=\"X-ray tube current\" />");
            _kvpElement = XElement.Parse("<DOSEVALUE tag=\"0018,0060\" name=\"kVp\" />");
            _exposureTimeElement = XElement.Parse("<DOSEVALUE tag=\"0018,1150\" name=\"Exposure time\" />");
            _enUs = CultureInfo.GetCultureInfo("en-us");
        }

        public XElement ProvideDapElement(double value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _dapElement);
        }

        public XElement ProvideXRayTubeCurrentElement(int value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _xrayTubeCurrentElement);
        }

        public XElement ProvideKvpElement(double value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _kvpElement);
        }

        public XElement ProvideExposureTimeElement(int value)
        {
            return CopyElementAndSetValue(value.ToString(_enUs), _exposureTimeElement);
        }

        private static XElement CopyElementAndSetValue(string value, XElement xElement)
        {
            // XElement's copy constructor deep-copies the template, so setting the value never
            // changes the shared template. For example, ProvideDapElement(12.5) yields a DOSEVALUE
            // with tag 0018,115E and text 12.5.
            var copy = new XElement(xElement);
            copy.SetValue(value);
            return copy;
        }
    }
}
