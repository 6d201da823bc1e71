using System;

namespace VELDERA
{
    /// <summary>
    /// Lazily created through Singleton&lt;T&gt;, so it needs no scene object.
    /// </summary>
    public class TimeUtil : Singleton<TimeUtil>
    {

        public string GetTimeStamp()
        {
            // Seconds since 1970-01-01 UTC from the UTC clock, rounded by Convert.ToInt64 to a whole
            // second.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

    }
}
