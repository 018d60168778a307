/*
 * Makes Json.NET emit each object's properties sorted by name, ignoring case, so serialized output
 * has a stable order.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    /// <summary>
    /// This needs the Newtonsoft.Json Nuget package.
    /// </summary>
    public class OrderedContractResolver : DefaultContractResolver
    {
        [ExcludeFromCodeCoverage]
        protected override IList<JsonProperty> CreateProperties(
            Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            // ToLower uses the current culture, and a null name sorts first through the ?.
            // operator and the default comparer.
            return base.CreateProperties(type, memberSerialization).OrderBy(p => p.PropertyName?.ToLower()).ToList();
        }
    }
}
