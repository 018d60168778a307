/*
 * Lists every value of enum type T as a typed sequence, in the order Enum.GetValues returns them.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    /// <summary>
    /// Does not test this class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class EnumUtil
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return System.Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
