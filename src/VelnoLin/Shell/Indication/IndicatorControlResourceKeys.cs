/*
 * Creates two static ComponentResourceKey values, each pairing this type with a new object as its
 * id, so each key equals only itself when resources are looked up.
 */
using System.Windows;

namespace VelnoLin.Shell.Indication
{
    public abstract class IndicatorControlResourceKeys
    {
        public static readonly ComponentResourceKey WindowHeaderTemplateKey;
        public static readonly ComponentResourceKey FloatingWindowStyleKey;

        static IndicatorControlResourceKeys()
        {
            WindowHeaderTemplateKey = new ComponentResourceKey(typeof(IndicatorControlResourceKeys), new object());
            FloatingWindowStyleKey = new ComponentResourceKey(typeof(IndicatorControlResourceKeys), new object());
        }
    }
}
