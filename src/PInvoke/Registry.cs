/*
 * Builds a RegistryKey for a hive, using the default registry view unless the caller names a view.
 */
namespace Obrotro.Ica.Tools.IcaConfiguration.PInvoke
{
    using Microsoft.Win32;

    internal sealed class Registry 
    {
        public RegistryKey OpenHive(RegistryHive hive)
        {
            return new RegistryKey(hive, RegistryView.Default);
        }

        public RegistryKey OpenHive(RegistryHive hive, RegistryView view)
        {
            return new RegistryKey(hive, view);
        }
    }
}
