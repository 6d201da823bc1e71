// Stand-in for the Unity engine's maths types: shared number formatting for their ToString output.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    internal static class MathFormat
    {
        // Formats like Unity (Mono): invariant culture, and a value that rounds to zero never shows a minus sign.
        internal static string Float(float value, string format)
        {
            string s = value.ToString(format, CultureInfo.InvariantCulture);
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

        // "(a, b, ...)" with each value formatted as above.
        internal static string Tuple(string format, params float[] values)
        {
            return "(" + string.Join(", ", values.Select(v => Float(v, format))) + ")";
        }
    }
}
