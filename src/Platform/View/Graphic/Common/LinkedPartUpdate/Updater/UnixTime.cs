using System;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.LPUpdateHelper
{
    public class UnixTime
    {
        public static uint GetCurrentTime()
        {
            return (uint)((DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
        }
    }
}
