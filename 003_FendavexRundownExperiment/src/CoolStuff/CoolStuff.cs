/*
 * Parses a version text of "Key: value" lines into a version number, a release state and a build
 * timestamp, alongside two enums for UI alignment and release state. Parse and TryParse walk the
 * lines the same way and pass the Version, Build Date and Build Time values to paired helpers:
 * throwing ones for Parse and bool-returning ones for TryParse. Both build the DateTime only after
 * all lines are read. Other keys are ignored, and a repeated key overwrites the earlier value.
 */
using System;

namespace Fendavex.RundownExperiment.CoolStuff
{
    /// <summary>
    /// Sixteen values laid out as the vertical anchor times four plus the horizontal anchor, each
    /// taken from Top/Middle/Bottom/Stretch and Left/Center/Right/Stretch; for example, MiddleRight
    /// is 1 × 4 + 2 = 6.
    /// </summary>
    enum UIAlign
    {
        TopLeft,
        TopCenter,
        TopRight,
        TopStretch,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        MiddleStretch,
        BottomLeft,
        BottomCenter,
        BottomRight,
        BottomStretch,
        StretchLeft,
        StretchCenter,
        StretchRight,
        StretchStretch
    }

    /// <summary>
    /// Matched case-insensitively against the text after the first '-' of a version value; the
    /// values run from alpha up to release, so alpha is the zero default.
    /// </summary>
    enum VersionState
    {
        alpha,
        beta,
        prerelease,
        release
    }

    /// <summary>
    /// Built only through Parse or TryParse, since the constructor is private; the public setters
    /// still let callers change each part afterwards.
    /// </summary>
    class VersionInfo
    {
        System.Version m_version;
        public System.Version Version { get { return m_version; } set { m_version = value; } }
        VersionState m_state;
        public VersionState State { get { return m_state; } set { m_state = value; } }
        DateTime m_buildTime;
        public DateTime BuildTime { get { return m_buildTime; } set { m_buildTime = value; } }


        private VersionInfo(System.Version version, VersionState state, DateTime buildTime)
        {
            m_version = version;
            m_state= state;
            m_buildTime = buildTime;
        }

        /// <summary>
        /// Splits at the first '-' only: "1.2.3-beta" gives 1.2.3 and beta, a value with no '-'
        /// means release, and "1.2.3-beta-2" fails because "beta-2" is not a state name.
        /// Enum.TryParse also accepts numbers, so "1.2-2" gives prerelease.
        /// </summary>
        static bool TryParseVersion(string versionInfo, out System.Version version, out VersionState state)
        {
            string[] versionAndState = versionInfo.Split(new char[] { '-' }, 2);
            var stateSuccess = true;
            if (versionAndState.Length == 1)
            {
                state = VersionState.release;
            }
            else if (!Enum.TryParse<VersionState>(versionAndState[1].Trim(), true, out state))
            {
                stateSuccess = false;
            }

            // The version is parsed only if the state succeeded; System.Version needs two to four
            // dot-separated numbers, so "1" alone fails.
            if (stateSuccess && System.Version.TryParse(versionAndState[0].Trim(), out version))
            {
                return true;
            }
            version = null;
            return false;
        }
        /// <summary>
        /// Same split as TryParseVersion, but an unknown state or a bad number throws from
        /// Enum.Parse or System.Version.Parse.
        /// </summary>
        static void ParseVersion(string versionInfo, out System.Version version, out VersionState state)
        {
            string[] versionAndState = versionInfo.Split(new char[] { '-' }, 2);
            if (versionAndState.Length == 1)
            {
                state = VersionState.release;
            }
            else
            {
                state = (VersionState)Enum.Parse(typeof(VersionState), versionAndState[1].Trim(), true);
            }

            version = System.Version.Parse(versionAndState[0].Trim());
        }

        /// <summary>
        /// Expects day, month and year as three '-'-separated integers, with no range checks; a
        /// month of 13 or a day of 0 passes here and fails later in the DateTime constructor. A
        /// two-digit year stays as written, so 24 means year 24.
        /// </summary>
        static bool TryParseBuildDate(string buildDateInfo, out int day, out int month, out int year)
        {
            string[] values = buildDateInfo.Split(new char[] { '-' });
            if (values.Length != 3)
            {
                day = 0;
                month = 0;
                year = 0;
                return false;
            }

            // Each failing branch zeroes only the outs not yet written, since C# requires every
            // out parameter to be assigned before returning.
            if (!int.TryParse(values[0], out day))
            {
                month = 0;
                year = 0;
                return false;
            }

            if (!int.TryParse(values[1], out month))
            {
                year = 0;
                return false;
            }
            return int.TryParse(values[2], out year);
        }
        /// <summary>
        /// Throwing twin of TryParseBuildDate; the ArgumentException message names the first part
        /// that failed.
        /// </summary>
        static void ParseBuildDate(string buildDateInfo, out int day, out int month, out int year)
        {
            string[] values = buildDateInfo.Split(new char[] { '-' });
            if (values.Length != 3)
            {
                day = 0;
                month = 0;
                year = 0;
                throw new ArgumentException("Invalid date provided... Must be in D-M-Y format");
            }

            if (!int.TryParse(values[0], out day))
            {
                month = 0;
                year = 0;
                throw new ArgumentException("Invalid day provided");
            }

            if (!int.TryParse(values[1], out month))
            {
                year = 0;
                throw new ArgumentException("Invalid month provided");
            }

            if (!int.TryParse(values[2], out year))
            {
                throw new ArgumentException("Invalid year provided");
            }
        }

        /// <summary>
        /// Expects "H:M:S.ms": the part after the first '.' is the millisecond count, and the rest
        /// holds three ':'-separated integers, so "14:05:09.250" gives 14, 5, 9 and 250. The count
        /// is taken as written, so ".5" means 5 ms, not 500.
        /// </summary>
        static bool TryParseBuildTime(string buildTimeInfo, out int hour, out int minute, out int second, out int millisecond)
        {
            string[] buildTimeInfoDot = buildTimeInfo.Split(new char[] { '.' }, 2);
            // A time with no '.' fails, so milliseconds must always be given.
            if (buildTimeInfoDot.Length < 2)
            {
                hour = 0;
                minute = 0;
                second = 0;
                millisecond = 0;
                return false;
            }

            if (!int.TryParse(buildTimeInfoDot[1].Trim(), out millisecond))
            {
                hour = 0;
                minute = 0;
                second = 0;
                return false;
            }

            string[] values = buildTimeInfoDot[0].Split(new char[] { ':' });

            if (values.Length != 3)
            {
                hour = 0;
                minute = 0;
                second = 0;
                return false;
            }

            if (!int.TryParse(values[0], out hour))
            {
                minute = 0;
                second = 0;
                return false;
            }

            if (!int.TryParse(values[1], out minute))
            {
                second = 0;
                return false;
            }

            return int.TryParse(values[2], out second);
        }
        /// <summary>
        /// Throwing twin of TryParseBuildTime, with a message naming the missing or bad part.
        /// </summary>
        static void ParseBuildTime(string buildTimeInfo, out int hour, out int minute, out int second, out int millisecond)
        {
            string[] buildTimeInfoDot = buildTimeInfo.Split(new char[] { '.' }, 2);
            if (buildTimeInfoDot.Length < 2)
            {
                hour = 0;
                minute = 0;
                second = 0;
                millisecond = 0;
                throw new ArgumentException("No millisecond value provided");
            }

            if (!int.TryParse(buildTimeInfoDot[1].Trim(), out millisecond))
            {
                hour = 0;
                minute = 0;
                second = 0;
                throw new ArgumentException("Invalid millisecond value provided");
            }

            string[] values = buildTimeInfoDot[0].Split(new char[] { ':' });

            if (values.Length != 3)
            {
                hour = 0;
                minute = 0;
                second = 0;
                throw new ArgumentException("Invalid time provided... Must be in H:M:S.M format");
            }

            if (!int.TryParse(values[0], out hour))
            {
                minute = 0;
                second = 0;
                throw new ArgumentException("Invalid hour provided");
            }

            if (!int.TryParse(values[1], out minute))
            {
                second = 0;
                throw new ArgumentException("Invalid minute provided");
            }

            if (!int.TryParse(values[2], out second))
            {
                throw new ArgumentException("Invalid second provided");
            }
        }

        /// <summary>
        /// A line without ':' throws even here, so malformed lines are not reported by a false
        /// return. Keys that are missing keep their zero defaults, and zero is not a valid DateTime
        /// month or day, so a missing "Build Date" returns false.
        /// </summary>
        public static bool TryParse(string text, out VersionInfo output)
        {
            // Windows "\r\n" pairs split as one separator, so a blank line leaves an empty entry.
            string[] lines = text.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            // With no Version line, the output keeps a null Version and the alpha state; with no
            // Build Time line, the time is midnight. Neither case is an error.
            System.Version version = null;
            VersionState state = VersionState.alpha;
            int day = 0;
            int month = 0;
            int year = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int millisecond = 0;
            foreach (var line in lines)
            {
                // Only the first ':' separates the key from the value, so "Build Time:
                // 14:05:09.250" keeps its colons in the value.
                string[] keyValue = line.Split(new char[] { ':' }, 2);
                if (keyValue.Length == 1) throw new System.ArgumentException("Invalid token '" + keyValue[0] + "'");
                string key = keyValue[0].Trim();
                string value = keyValue[1].Trim();
                if (key == "Version")
                {
                    if (!TryParseVersion(value, out version, out state))
                    {
                        output = null;
                        return false;
                    }
                }

                if (key == "Build Date")
                {
                    if (!TryParseBuildDate(value, out day, out month, out year))
                    {
                        output = null;
                        return false;
                    }
                }

                if (key == "Build Time")
                {
                    if (!TryParseBuildTime(value, out hour, out minute, out second, out millisecond))
                    {
                        output = null;
                        return false;
                    }
                }
            }

            // Only range errors are caught, such as month 13, millisecond 1000 or day 31 of month
            // 2; each becomes a false result.
            try
            {
                output = new VersionInfo(version, state, new DateTime(year, month, day, hour, minute, second, millisecond));
            }
            catch (ArgumentOutOfRangeException)
            {
                output = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Throwing counterpart of TryParse, with the same line handling; bad parts raise
        /// ArgumentException from the helpers, or exceptions from System.Version.Parse and
        /// Enum.Parse.
        /// </summary>
        public static VersionInfo Parse(string text)
        {
            string[] lines = text.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            System.Version version = null;
            VersionState state = VersionState.alpha;
            int day = 0;
            int month = 0;
            int year = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int millisecond = 0;
            foreach (var line in lines)
            {
                string[] keyValue = line.Split(new char[] { ':' }, 2);
                if (keyValue.Length == 1) throw new System.ArgumentException("Invalid token '" + keyValue[0] + "'");
                string key = keyValue[0].Trim();
                string value = keyValue[1].Trim();
                if (key == "Version")
                {
                    ParseVersion(value, out version, out state);
                }

                if (key == "Build Date")
                {
                    ParseBuildDate(value, out day, out month, out year);
                }

                if (key == "Build Time")
                {
                    ParseBuildTime(value, out hour, out minute, out second, out millisecond);
                }
            }
            // A missing Build Date leaves day and month at zero, so this constructor throws
            // ArgumentOutOfRangeException rather than giving a result.
            return new VersionInfo(version, state, new DateTime(year, month, day, hour, minute, second, millisecond));
        }
    }
}
