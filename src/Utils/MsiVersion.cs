/*
 * Holds an installer product version packed into one 32-bit value: major in the top 8 bits, minor
 * in the next 8, build in the low 16. Instances come only from the static factories, and
 * FromString parses up to three dot-separated fields and masks each into its slot. Comparison
 * operators and equality work on the packed value, so ordering follows major, then minor, then
 * build.
 */
namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    using System;
    using Obrotro.Ica.Tools.IcaConfiguration.Exceptions;

    public class MsiVersion
    {
        private uint _version;

        private MsiVersion() {}

        public static MsiVersion Min
        {
            get { return FromUInt32(0x00000000); }
        }

        public static MsiVersion Max
        {
            get { return FromUInt32(0xFFFFFFFF); }
        }

        /// <summary>
        /// Oversized components are truncated by masking, not rejected: major 300 becomes 300 &amp;
        /// 0xFF = 44; 1.2.3 packs to 0x01020003.
        /// </summary>
        public static MsiVersion FromComponents(uint major, uint minor, uint build)
        {
            // Version is stored in MSI format, 8.8.16 (major.minor.build).
            var version = ((major & 0xFF) << 24) | ((minor & 0xFF) << 16) | ((build & 0xFFFF) << 0);
            return FromUInt32(version);
        }

        public static MsiVersion FromUInt32(uint version)
        {
            return new MsiVersion() { _version = version };
        }

        public static MsiVersion FromString(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                throw new ArgumentException(ExceptionStrings.MsiVersion_FromStringNull, "version");
            }

            // Should behave similarly to Version.Parse.

            uint fields00_07;
            uint fields08_15;
            uint fields16_31;
            string[] fields = version.Split(new char[] { '.' });
            if (fields.Length < 1)
            {
                throw new ArgumentException(ExceptionStrings.MsiVersion_FromStringInvalid, "version");
            }

            bool success = true;

            switch (fields.Length)
            {
                case 1:
                    success &= uint.TryParse(fields[0], out fields00_07);
                    fields08_15 = 0;
                    fields16_31 = 0;
                    break;

                case 2:
                    success &= uint.TryParse(fields[0], out fields00_07);
                    success &= uint.TryParse(fields[1], out fields08_15);
                    fields16_31 = 0;
                    break;

                default:
                    success &= uint.TryParse(fields[0], out fields00_07);
                    success &= uint.TryParse(fields[1], out fields08_15);
                    success &= uint.TryParse(fields[2], out fields16_31);
                    break;
            }

            if (success)
            {
                return MsiVersion.FromComponents(fields00_07, fields08_15, fields16_31);
            }

            throw new ArgumentException(ExceptionStrings.MsiVersion_FromStringForm, "version");
        }

        /// <summary>
        /// Unpack the fields that FromComponents packed; Build is the low 16 bits, so it ranges up
        /// to 65535.
        /// </summary>
        public uint Major { get { return (_version >> 24) & 0xFF; } }
        public uint Minor { get { return (_version >> 16) & 0xFF; } }
        public uint Build { get { return (_version >> 0) & 0xFFFF; } }

        public uint ToUInt32()
        {
            return _version;
        }
        
        public override string ToString()
        {
            // Gives three fields, so 0x01020003 prints as "1.2.3", which FromString parses back to
            // the same packed value.
            return Major.ToString() + "." + Minor.ToString() + "." + Build.ToString();
        }

        /// <summary>
        /// Both operands must be non-null, since each side's ToUInt32 is called directly.
        /// </summary>
        public static bool operator >(MsiVersion left, MsiVersion right)
        {
            return left.ToUInt32() > right.ToUInt32();
        }
        public static bool operator >=(MsiVersion left, MsiVersion right)
        {
            return left.ToUInt32() >= right.ToUInt32();
        }

        public static bool operator <(MsiVersion left, MsiVersion right)
        {
            return left.ToUInt32() < right.ToUInt32();
        }
        public static bool operator <=(MsiVersion left, MsiVersion right)
        {
            return left.ToUInt32() <= right.ToUInt32();
        }

        /// <summary>
        /// The packed value reinterpreted as int, consistent with Equals comparing packed values.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)_version;
        }

        public override bool Equals(object obj)
        {
            MsiVersion other = obj as MsiVersion;

            if (other == null)
            {
                return false;
            }

            return this._version == other._version;
        }
    }
}
