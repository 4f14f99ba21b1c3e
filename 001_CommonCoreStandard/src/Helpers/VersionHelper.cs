/*
 * Parses a version string into a System.Version. It drops a trailing ".beta" and splits a
 * four-digit first part into two parts. It then scales the fourth part by 1000 and adds a
 * hexadecimal last part, so that ordered comparison of the compacted versions works.
 */
using System;
using System.Globalization;

namespace Common.CoreStandard.Helpers
{
    public class VersionHelper
    {
        const int _itVersionPart4Koef = 1000;

        public static Version StringToCompactedVersion(string version)
        {
            if (version.EndsWith(".beta", StringComparison.OrdinalIgnoreCase))
            {
                version = version.Substring(0, version.Length - ".beta".Length);
            }

            var versionParts = version.Split('.');
            // For example, "2103.5" becomes "21.03.5", which gives major 21, minor 3 and build 5.
            if (versionParts[0].Trim(' ').Length == 4)
            {
                version = version.Insert(2, ".");
                versionParts = version.Split('.');
            }

            // Each of the first four parts must be a decimal integer; int.Parse throws otherwise.
            var major = int.Parse(versionParts[0]);
            var minor = versionParts.Length >= 2 ? int.Parse(versionParts[1]) : 0;
            var build = versionParts.Length >= 3 ? int.Parse(versionParts[2]) : 0;
            var revision = versionParts.Length >= 4 ? int.Parse(versionParts[3]) : 0;
            revision *= _itVersionPart4Koef;
            // Only the last part is read as hex, and only when there are at least five parts;
            // parts between the fourth and the last are ignored. For example, "1.2.3.4.1f" gives
            // revision 4*1000 + 31 = 4031. A last part that is not valid hex leaves the revision
            // at 4000.
            if (versionParts.Length >= 5 &&
                tryParseHexString(versionParts[versionParts.Length - 1], out var hexRevision))
            {
                revision += hexRevision;
            }

            return new Version(major, minor, build, revision);
        }

        private static bool tryParseHexString(string hexString, out int result)
        {
            return int.TryParse(hexString, NumberStyles.HexNumber, null, out result);
        }
    }

}
