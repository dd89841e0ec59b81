using System;

namespace VelnoLin.Business.Provisioning.RabbitMq
{
    internal static class Ensure
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
