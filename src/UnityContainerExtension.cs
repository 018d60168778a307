/*
 * Registers ConfigurationProvider in a Unity container as a single shared instance for every
 * IConfigurationProvider resolve.
 */
using Unity;
using Unity.Lifetime;

namespace Obrotro.Ica.Tools.IcaConfiguration
{
    public static class UnityContainerExtension
    {
        public static void RegisterCoreComponents(this IUnityContainer container)
        {
            container.RegisterType<IConfigurationProvider, ConfigurationProvider>(new ContainerControlledLifetimeManager());
        }
    }
}
