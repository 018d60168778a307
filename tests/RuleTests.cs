/*
 * Checks the pieces that the jobs rest on, one at a time. These are the provider's save and
 * restore of HDX registry settings and of the ObrotroFiles entry, the XML round trip of
 * ConfigurationData, the cleanup list reader, MsiVersion parsing, FileLogger's nested output,
 * ShellUtil.RunProcess and AsyncResultNoResult. Provider tests resolve IConfigurationProvider from
 * the core components with a logger chosen by the test, and they check the registry through the
 * HostTest helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obrotro.Ica.Tools.AsyncProgModel;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Obrotro.Ica.Tools.IcaConfiguration.Utils;
using Unity;
using Xunit;

namespace Obrotro.Ica.Tools.IcaConfiguration.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests : HostTest
    {
        [Fact]
        public void SavedHdxRegistryConfigComesBackOnRestore()
        {
            SetValue(IcawdKey, "SSLEnabled", 1);
            SetValue(IcawdKey, "SSLPort", 443);
            SetValue(TwiKey, "SeamlessFlags", 5);
            var logFile = Path.Combine(Scratch, "provider.log");
            using (var container = Components(new FileLogger(logFile)))
            {
                var provider = container.Resolve<IConfigurationProvider>();
                var files = new List<string>();
                var data = new ConfigurationData();
                // Fills files with the paths of the exported .reg files and fills data with the
                // values it reads.
                provider.SaveHdxRegistryConfig(files, data);
                // Two of the saved values change after the save, so the restore must write the
                // saved ones back.
                SetValue(IcawdKey, "SSLEnabled", 0);
                SetValue(TwiKey, "SeamlessFlags", 9);

                provider.RestoreHdxRegistryConfig(files.ToArray(), data);

                Assert.Equal(1, GetValue(IcawdKey, "SSLEnabled"));
                Assert.Equal(443, GetValue(IcawdKey, "SSLPort"));
                Assert.Equal(5, GetValue(TwiKey, "SeamlessFlags"));
                // Values that were absent at the save come back as -1 in the data, and the restore
                // writes no registry value for them.
                Assert.Equal(-1, data.SSLCipherSuite);
                Assert.Equal(-1, data.ApplicationLaunchWaitTimeoutMS);
                Assert.Null(GetValue(IcawdKey, "SSLCipherSuite"));
                Assert.Null(GetValue(TwiKey, "ApplicationLaunchWaitTimeoutMS"));
                // Disposing the container closes the FileLogger, so the whole log can be read
                // after this.
                container.Dispose();
                // Each exported key's file is imported again, in the order it was saved.
                var restored = File.ReadAllLines(logFile).Where(line => line.Contains("Info: Restoring ")).Select(line => line.Substring(line.IndexOf("Restoring ") + 10));
                Assert.Equal(files, restored);
                Assert.Contains(files, file => file.EndsWith(".hdxFlashHKLM.reg"));
                files.ForEach(File.Delete);
            }
        }

        [Fact]
        public void ConfigurationDataKeepsEveryFieldInItsFile()
        {
            var data = new ConfigurationData();
            // Only properties whose setter is not static take part.
            var properties = typeof(ConfigurationData).GetProperties().Where(p => p.GetSetMethod().IsStatic == false).ToArray();
            for (var i = 0; i < properties.Length; i++)
            {
                var type = properties[i].PropertyType;
                // Each property gets a value that differs from its default: int i + 1, bool true,
                // string "text" + i, a three-byte array, and otherwise a string array out of
                // sorted order, so that any reordering on the round trip would show.
                properties[i].SetValue(data, type == typeof(int) ? (object)(i + 1) : type == typeof(bool) ? (object)true : type == typeof(string) ? "text" + i :
                    type == typeof(byte[]) ? (object)new byte[] { 0, 1, 254 } : new[] { "b.reg", "a.reg", "c.reg" });
            }
            // The sub folder does not exist yet, so the write must create it.
            var path = Path.Combine(Scratch, "sub", "configuration.xml");

            ConfigurationData.WriteToXmlFile(data, path);
            var read = ConfigurationData.ReadFromXmlFile(path);

            foreach (var property in properties)
            {
                Assert.Equal(property.GetValue(data), property.GetValue(read));
            }
            File.WriteAllText(path, "<ConfigurationData><SSLPort>");
            // A truncated file must raise InvalidOperationException or a type derived from it,
            // which ThrowsAny accepts.
            Assert.ThrowsAny<InvalidOperationException>(() => ConfigurationData.ReadFromXmlFile(path));
        }

        [Fact]
        public void RestoreObrotroFilesAddsTheNameOnce()
        {
            using (var container = Components(NullLogger.Instance))
            {
                var provider = container.Resolve<IConfigurationProvider>();
                // With no value present, the call creates the value holding only the name.
                provider.RestoreObrotroFiles(true);
                Assert.Equal("ObrotroFiles.exe", GetValue(TwiKey, "LogoffCheckSysModules"));

                SetValue(TwiKey, "LogoffCheckSysModules", "a.exe");
                provider.RestoreObrotroFiles(true);
                // A second call with the name already listed adds nothing, so "a.exe" becomes
                // "a.exe,ObrotroFiles.exe" once.
                provider.RestoreObrotroFiles(true);
                Assert.Equal("a.exe,ObrotroFiles.exe", GetValue(TwiKey, "LogoffCheckSysModules"));
                Assert.True(provider.CheckObrotroFilesPresent());

                SetValue(TwiKey, "LogoffCheckSysModules", "");
                // With false, the empty value stays as it is.
                provider.RestoreObrotroFiles(false);
                Assert.Equal("", GetValue(TwiKey, "LogoffCheckSysModules"));
            }
        }

        [Fact]
        public void CleanUpListReadFileLogsAndReturnsNullForABadFile()
        {
            var logFile = Path.Combine(Scratch, "read.log");
            var malformed = Path.Combine(Scratch, "malformed.xml");
            File.WriteAllText(malformed, "<CleanUp xmlns=\"http://www.vendor.example\"><RemoveFiles>");
            using (var logger = new FileLogger(logFile))
            {
                // The XML is left unclosed and the second file never exists; each call returns
                // null and logs the exception's type.
                Assert.Null(CleanUpList.ReadFile(malformed, logger));
                Assert.Null(CleanUpList.ReadFile(Path.Combine(Scratch, "missing.xml"), logger));
            }
            var log = File.ReadAllText(logFile);
            Assert.Contains("InvalidOperationException", log);
            Assert.Contains("FileNotFoundException", log);
        }

        [Fact]
        public void MsiVersionReadsOneToThreeFields()
        {
            // The major field takes the top byte, the minor field the next byte, and the build
            // field the low 16 bits; for example, 5.2.1234 gives 0x05, 0x02 and 0x04D2, since 1234
            // is 0x04D2. Fields that are not given count as 0.
            Assert.Equal(0x05000000u, MsiVersion.FromString("5").ToUInt32());
            Assert.Equal(0x05050000u, MsiVersion.FromString("5.5").ToUInt32());
            Assert.Equal(0x050204D2u, MsiVersion.FromString("5.2.1234").ToUInt32());
        }

        [Fact]
        public void MsiVersionRefusesWhatIsNotAVersion()
        {
            var nullMessage = Assert.Throws<ArgumentException>(() => MsiVersion.FromString(null)).Message;
            // Null and empty input give the same message, and a field that is not a number gives a
            // different one.
            Assert.Equal(nullMessage, Assert.Throws<ArgumentException>(() => MsiVersion.FromString("")).Message);
            var formMessage = Assert.Throws<ArgumentException>(() => MsiVersion.FromString("5.x.1")).Message;
            Assert.NotEqual(nullMessage, formMessage);
        }

        [Fact]
        public void FileLoggerNestsFunctionsAndWritesTheReturnValue()
        {
            var logFile = Path.Combine(Scratch, "nested.log");
            using (var logger = new FileLogger(logFile))
            {
                using (logger.LogFunction("Outer", "Run"))
                {
                    using (var inner = logger.LogFunction<string>("Inner", "Name", () => logFile.Length))
                    {
                        logger.LogInfo("inside");
                        inner.ReturnValue = "abc";
                    }
                }
            }

            // Each line starts with a fixed 12-character prefix, which is dropped here.
            var lines = File.ReadAllLines(logFile).Select(line => line.Substring(12)).ToArray();
            // Each level of nesting indents by three spaces; the entry shows the argument lambda
            // as member name and value, and the exit shows the return value in quotes after =>.
            Assert.Equal(new[]
            {
                ">> Outer.Run()",
                "   >> Inner.Name(Length: " + logFile.Length + ")",
                "      Info: inside",
                "   << Inner.Name() => \"abc\"",
                "<< Outer.Run()"
            }, lines);

            // A plain line is written as it is, braces included.
            var plainFile = Path.Combine(Scratch, "plain.log");
            using (var logger = new FileLogger(plainFile))
            {
                logger.WriteLine("{\"a\": 1}");
            }
            // The plain line has no 12-character prefix and is not treated as a format string.
            Assert.Equal(new[] { "{\"a\": 1}" }, File.ReadAllLines(plainFile));
        }

        [Fact]
        public void RunProcessReturnsAllOfALongOutput()
        {
            // More than a pipe holds, on both streams.
            var results = ShellUtil.RunProcess("/bin/sh", "-c \"seq 20000; seq 20000 >&2; exit 3\"", Scratch, TimeSpan.FromSeconds(20));

            Assert.Equal(3, results.ExitCode);
            Assert.EndsWith("\n20000\n", results.StdOut);
            Assert.Equal(results.StdOut, results.StdError);
        }

        [Fact]
        public void EndInvokeHandsBackHowTheOperationEnded()
        {
            var failure = new InvalidOperationException("failed");
            var failed = new AsyncResultNoResult(null, null);
            failed.SetAsCompleted(failure, false);
            // EndInvoke rethrows the very exception object given to SetAsCompleted.
            Assert.Same(failure, Assert.Throws<InvalidOperationException>(() => failed.EndInvoke()));

            IAsyncResult calledBack = null;
            var succeeded = new AsyncResultNoResult(result => calledBack = result, "state");
            succeeded.SetAsCompleted(null, true);
            succeeded.EndInvoke();
            // The callback receives the result object itself.
            Assert.Same(succeeded, calledBack);
            // A second completion throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => succeeded.SetAsCompleted(null, false));
        }
    }
}
