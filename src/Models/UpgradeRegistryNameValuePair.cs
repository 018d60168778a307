/*
 * Defines the options for a registry value in an upgrade: its value type, whether restoring needs
 * the value to exist or may fall back to a default, and that default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.Ica.Tools.IcaConfiguration.Models
{
    /// <summary>
    /// StringEnumConverter writes and reads these enums as their member names rather than as
    /// numbers.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RestoreCondition
    {
        OnlyExist,
        ExistOrDefault
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum RegistryValueType
    {
        RegDword,
        RegBinary,
        RegSz,
    }

    [ExcludeFromCodeCoverage]
    public class UpgradeRegistryNameValuePair
    {
        [Required]
        public RegistryValueType RegistryValueType { get; set; }
        [Required]
        public RestoreCondition RestoreCondition { get; set; }

        public object DefaultValue { get; set; }
    }
}
