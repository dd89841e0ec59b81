/*
 * Holds one media property as a key and value with a settable display name, and turns the value
 * into text when a unit is given.
 */
namespace VelnoLin.Shell.Widgets.MediaInfo
{
    public class MediaInfoItem
    {
        private readonly string key;
        private readonly object value;
        private string _name;

        public MediaInfoItem(string key, object value, string unit)
        {
            this.key = key;
            this.value = value;
            // With a unit, the value becomes a string: 25 with "fps" gives "25 fps", and a null
            // value with "fps" gives " fps".
            if (unit != null)
            {
                this.value = Value?.ToString() + " " + unit;
            }
        }

        public string Key => key;

        public object Value => value;

        public string Name
        {
            get => _name;
            set => _name = value;
        }
    }
}
