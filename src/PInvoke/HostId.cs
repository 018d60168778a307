using System;
using System.Globalization;
using System.Linq;

namespace Obrotro.Ica.Tools.IcaConfiguration.PInvoke
{
    /// <summary>
    /// Equality, hashing and ordering all go by the unsigned value alone.
    /// </summary>
    public struct HostId : IComparable, IComparable<HostId>, IEquatable<HostId>
    {
        uint _value;

        /// <summary>Initializes a new instance using the specified host-id value.</summary>
        /// <param name="value">Specifies the host-id value.</param>
        /// <remarks>You can use this constructor to create a host id from an externally represented value.</remarks>
        [CLSCompliant(false)]
        public HostId(uint value)
        {
            _value = value;
        }

        /// <summary>Specifies the natural value that identifies a host.</summary>
        /// <remarks>
        /// <para>
        /// You can use this value to persist identification information between sessions. You can recreate a host
        /// id with this value if you store it, and then pass it to the <see cref="HostId(uint)"/> constructor.
        /// </para>
        /// </remarks>
        [CLSCompliant(false)]
        public uint Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }

        /// <summary>Represents the host currently running code.</summary>
        public static readonly HostId Local = new HostId(0x80000001);

        /// <summary>Just broadcast everywhere</summary>
        public static readonly HostId Broadcast = new HostId(0x80000003);

        /// <summary>Broadcast only in current zone</summary>
        public static readonly HostId BroadcastZone = new HostId(0x80000004);


        public static readonly HostId Best = new HostId(0x80000006);
        public static readonly HostId ZoneMaster = new HostId(0x80000008);
        /// <summary>
        /// Zero, the same value a default-initialized HostId holds.
        /// </summary>
        public static readonly HostId Unknown = new HostId(0);

        public override string ToString()
        {
            // Invariant culture gives plain decimal digits, e.g. Local prints as 2147483649;
            // passing that number back to the constructor recreates it.
            return _value.ToString(CultureInfo.InvariantCulture);
        }

        public override bool Equals(object obj)
        {
            // A boxed uint with the same number is not a HostId and compares unequal.
            return (obj is HostId) ? _value.Equals(((HostId)obj)._value) : false;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            return (obj is HostId) ? _value.CompareTo(((HostId)obj)._value) : 0;
        }

        public int CompareTo(HostId other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(HostId other)
        {
            return _value.Equals(other._value);
        }

        public static bool operator ==(HostId a, HostId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(HostId a, HostId b)
        {
            return !a.Equals(b);
        }

        public static bool operator <(HostId a, HostId b)
        {
            // Unsigned comparison, so the well-known ids with the high bit set sort above every
            // value below 0x80000000.
            return a._value < b._value;
        }

        public static bool operator >(HostId a, HostId b)
        {
            // Defined through < so both operators stay consistent; there are no <= or >=
            // operators.
            return b < a;
        }
    }
}
