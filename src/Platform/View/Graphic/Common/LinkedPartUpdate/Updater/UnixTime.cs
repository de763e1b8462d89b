/*
 * Returns the current UTC time as whole seconds since the Unix epoch, cast to uint.
 */
using System;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    public class UnixTime
    {
        public static uint GetCurrentTime()
        {
            return (uint)((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds);
        }
    }
}
