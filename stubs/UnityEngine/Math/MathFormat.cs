// Stand-in for the Unity engine's maths types: shared number formatting for their ToString output.
using System;
using System.Globalization;

namespace UnityEngine
{
    internal static class MathFormat
    {
        // Formats like Unity (Mono): invariant culture, and a value that rounds to zero never shows a minus sign.
        internal static string Float(float value, string format, IFormatProvider provider)
        {
            if (provider == null)
            {
                provider = CultureInfo.InvariantCulture.NumberFormat;
            }
            string s = value.ToString(format, provider);
            if (s.Length > 1 && s[0] == '-')
            {
                for (int i = 1; i < s.Length; i++)
                {
                    if (s[i] >= '1' && s[i] <= '9')
                    {
                        return s;
                    }
                }
                return s.Substring(1);
            }
            return s;
        }
    }
}
