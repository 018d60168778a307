/*
 * Shapes the upgrade output: a set of config file names and registry values grouped in a two-level
 * dictionary, plus a record of whether a value exists.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Ica.Tools.IcaConfiguration.Models
{
    [ExcludeFromCodeCoverage]
    public class RegistryNameValue
    {
        public bool Exist { get; set; }
        public object Value { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class UpgradeRegistryValue
    {
        [Required]
        public RegistryValueType RegistryValueType { get; set; }

        [Required]
        public object Value { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class UpgradeRegistryOutputModel
    {
        public HashSet<string> HdxRegistryConfigFiles { get; set; }
        /// <summary>
        /// Two-level lookup in which an outer string key maps to a dictionary of string keys to
        /// typed values.
        /// </summary>
        public IDictionary<string, IDictionary<string, UpgradeRegistryValue>> Values { get; set; }
    }
}
