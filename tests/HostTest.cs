using System;
using System.IO;
using Microsoft.Win32;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Unity;

namespace Obrotro.Ica.Tools.IcaConfiguration.Tests
{
    /// <summary>
    /// Base of the tests. They run one at a time in one process (the registry store named by
    /// MONO_REGISTRY_PATH, LoggerFiles and the console are process-wide): each starts on an
    /// empty HKEY_LOCAL_MACHINE and gets a scratch folder that is removed afterwards.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected const string TestKey = @"SOFTWARE\IcaTest";
        protected const string TwiKey = @"SYSTEM\CurrentControlSet\Control\Obrotro\wfshell\TWI";
        protected const string IcawdKey = @"SYSTEM\CurrentControlSet\Control\Terminal Server\Wds\icawd";
        protected static readonly string ExeFolder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        protected static readonly string LogFile = Path.Combine(Path.GetTempPath(), "IcaConfiguration.log");
        protected readonly string Scratch = Path.Combine(Path.GetTempPath(), "ica-test-" + Guid.NewGuid().ToString("N"));

        protected HostTest()
        {
            foreach (var name in Registry.LocalMachine.GetSubKeyNames())
            {
                Registry.LocalMachine.DeleteSubKeyTree(name);
            }
            Directory.CreateDirectory(Scratch);
        }

        public void Dispose()
        {
            Directory.Delete(Scratch, true);
            var cleanupFolder = Path.Combine(ExeFolder, "cleanup");
            if (Directory.Exists(cleanupFolder))
            {
                Directory.Delete(cleanupFolder, true);
            }
        }

        /// <summary>
        /// Runs the start as Main does, then disposes the container, which closes the log.
        /// </summary>
        protected static int Run(IUnityContainer container, params string[] args)
        {
            using (container)
            {
                return Program.Run(args, container);
            }
        }

        protected static int Run(params string[] args)
        {
            return Run(new UnityContainer(), args);
        }

        /// <summary>
        /// The components that the start registers, with the given logger.
        /// </summary>
        protected static UnityContainer Components(ILogger logger)
        {
            var container = new UnityContainer();
            container.RegisterInstance<ILogger>(logger);
            container.RegisterCoreComponents();
            return container;
        }

        protected static void SetValue(string key, string name, object value)
        {
            // Disposing the key writes it to the store, where the native stand-in reads it.
            using (var registryKey = Registry.LocalMachine.CreateSubKey(key))
            {
                registryKey.SetValue(name, value);
            }
        }

        protected static object GetValue(string key, string name)
        {
            using (var registryKey = Registry.LocalMachine.OpenSubKey(key))
            {
                return registryKey == null ? null : registryKey.GetValue(name);
            }
        }

        protected static void MarkIcaInstalled()
        {
            SetValue(@"SOFTWARE\Obrotro\VirtualDesktopAgent", "ProductInstalled", (int)Product.ICA);
        }

        protected static void WriteCleanupFile(string name, string entries)
        {
            var folder = Path.Combine(ExeFolder, "cleanup");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name), "<CleanUp xmlns=\"http://www.vendor.example\">" + entries + "</CleanUp>");
        }
    }
}
