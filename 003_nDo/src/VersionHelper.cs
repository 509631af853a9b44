using System;

namespace nDo
{
    public static class VersionHelper
    {
        /// <summary>
        /// Gives major.minor.build of a version text, e.g. "1.2.3.4" becomes "1.2.3"; text that is
        /// not a version is returned as it is.
        /// </summary>
        public static string FormatVersion(string _versionNumber)
        {
            Version version;
            if (!Version.TryParse(_versionNumber, out version))
            {
                return _versionNumber;
            }
            return version.ToString(version.Build < 0 ? 2 : 3);
        }
    }
}
