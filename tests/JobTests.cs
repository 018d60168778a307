/*
 * Drives Program.Run with command-line switches, with one test for each mode, and checks what the
 * run leaves in the scratch folder, the registry store and the shared log file in the temp folder.
 * Each test first builds its inputs through the HostTest helpers: registry values, cleanup XML
 * files in the folder beside the program, or a saved configuration file. It then runs the start
 * and asserts the exit code and what was removed, restored or logged. Two tests build a
 * MainDataModel directly and drive cancellation through its PropertyChanged event. The exit codes
 * seen are 0 for a finished run, 1 when a mode needs the installed agent and it is missing, and 2
 * for a bad command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.Ica.Tools.IcaConfiguration.Logging;
using Xunit;

namespace Obrotro.Ica.Tools.IcaConfiguration.Tests
{
    /// <summary>
    /// One test a job, through the start as Main calls it, and the start's own rules.
    /// </summary>
    public class JobTests : HostTest
    {
        [Fact]
        public void CleanUpRemovesWhatCleanupXmlLists()
        {
            var file = Path.Combine(Scratch, "file.txt");
            var folder = Path.Combine(Scratch, "folder");
            File.WriteAllText(file, "x");
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "inner.txt"), "x");
            // The Values key holds two values and only one is listed, so the run must remove that
            // value alone.
            SetValue(TestKey + @"\Values", "Gone", 1);
            SetValue(TestKey + @"\Values", "Kept", 2);
            // Tree gets a nested Branch key, so removing Tree must take its whole subtree.
            SetValue(TestKey + @"\Tree\Branch", "Leaf", 3);
            // The first RegistryValue entry names a key that does not exist; the run must log that
            // failure, go on to the next entry and still return 0.
            WriteCleanupFile("cleanup.xml",
                "<RemoveDirectories><Directory Source=\"" + folder + "\"/></RemoveDirectories>" +
                "<RemoveFiles><File Source=\"" + file + "\"/></RemoveFiles>" +
                "<RemoveRegistryKeys><RegistryKey Root=\"HKLM\" Key=\"" + TestKey + "\" SubKey=\"Tree\"/></RemoveRegistryKeys>" +
                "<RemoveRegistryValues><RegistryValue Root=\"HKLM\" Key=\"" + TestKey + "\\Missing\" Name=\"Gone\"/>" +
                "<RegistryValue Root=\"HKLM\" Key=\"" + TestKey + "\\Values\" Name=\"Gone\"/></RemoveRegistryValues>");

            // The run is expected to leave the same text at this path as in the fixed log file in
            // the temp folder.
            var link = Path.Combine(Scratch, "cleanup.log");

            Assert.Equal(0, Run("/mode:CleanUp", "/logfile:" + link));

            Assert.Equal(File.ReadAllText(LogFile), File.ReadAllText(link));
            Assert.False(File.Exists(file));
            Assert.False(Directory.Exists(folder));
            Assert.Null(GetValue(TestKey + @"\Values", "Gone"));
            Assert.Equal(2, GetValue(TestKey + @"\Values", "Kept"));
            // Tree is gone even though it had Branch below it.
            Assert.Null(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(TestKey + @"\Tree"));
            // A failed entry is logged as the root and key in brackets followed by the value name.
            Assert.Contains(@"Failed to delete registry value: [HKLM\" + TestKey + @"\Missing]Gone", File.ReadAllText(LogFile));
        }

        [Fact]
        public void PreCleanUpKillsProcessesAndRemovesFilesAndRegistryEntries()
        {
            // A process under a name of its own: a copy of sleep.
            var program = Path.Combine(Scratch, "icatestsleeper");
            // A copy of sleep under a name no other process has, so that ending processes by that
            // name reaches only this one; it is told to sleep 60 seconds.
            File.Copy("/bin/sleep", program);
            var process = Process.Start(program, "60");
            var file = Path.Combine(Scratch, "file.txt");
            File.WriteAllText(file, "x");
            // %ProgramFiles% in any letter case goes to the 32-bit folder with Wow64Redir="yes",
            // else to the 64-bit one.
            var folders = new[] { "ProgramFiles", "programfiles(x86)", "ProgramW6432" }.Select(name =>
            {
                // Each variable points at its own folder, and each folder gets both files, so the
                // asserts show which folder each entry resolved to.
                var folder = Directory.CreateDirectory(Path.Combine(Scratch, name)).FullName;
                Environment.SetEnvironmentVariable(name, folder);
                File.WriteAllText(Path.Combine(folder, "redirected.txt"), "x");
                File.WriteAllText(Path.Combine(folder, "native.txt"), "x");
                return folder;
            }).ToArray();
            // The RDS entry names TestKey\Rds, with Sub below it, and the whole key is expected to
            // go.
            SetValue(TestKey + @"\Rds\Sub", "Value", 1);
            SetValue(TestKey + @"\Values", "Gone", 1);
            SetValue(TestKey + @"\Values", "Kept", 2);
            WriteCleanupFile("precleanup.xml",
                "<PreCleanUpProcesses><PreCleanUpProcess Source=\"icatestsleeper\"/></PreCleanUpProcesses>" +
                "<PreCleanUpServices><PreCleanUpService ServiceName=\"IcaTestService\"/></PreCleanUpServices>" +
                "<PreCleanUpRdsKeys><PreCleanUpRdsRegistryKey Root=\"HKLM\" Key=\"" + TestKey + "\\Rds\"/></PreCleanUpRdsKeys>" +
                "<PreCleanUpFiles><PreCleanUpFile File=\"" + file + "\"/><PreCleanUpFile File=\"%ProgramFiles%/redirected.txt\" Wow64Redir=\"yes\"/>" +
                "<PreCleanUpFile File=\"%ProgramFiles%/native.txt\"/></PreCleanUpFiles>" +
                "<PreCleanUpRegistry><PreCleanUpKeyName Key=\"" + TestKey + "\\Values\" ValueName=\"Gone\"/></PreCleanUpRegistry>");

            try
            {
                Assert.Equal(0, Run("/mode:PreCleanUp"));
                // The sleeper would run for 60 seconds on its own, so its exit within 5 seconds
                // shows that the run ended it.
                Assert.True(process.WaitForExit(5000));
            }
            finally
            {
                // If the run did not end the sleeper, it is ended here so that it does not outlive
                // the test.
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
            Assert.False(File.Exists(file));
            // The folders are in the order ProgramFiles, programfiles(x86), ProgramW6432;
            // redirected.txt has Wow64Redir="yes", so it goes only from the second folder, giving
            // true, false, true.
            Assert.Equal(new[] { true, false, true }, folders.Select(folder => File.Exists(Path.Combine(folder, "redirected.txt"))));
            // native.txt has no Wow64Redir, so it goes only from the ProgramW6432 folder, giving
            // true, true, false.
            Assert.Equal(new[] { true, true, false }, folders.Select(folder => File.Exists(Path.Combine(folder, "native.txt"))));
            Assert.Null(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(TestKey + @"\Rds"));
            Assert.Null(GetValue(TestKey + @"\Values", "Gone"));
            Assert.Equal(2, GetValue(TestKey + @"\Values", "Kept"));
            // This host has no service control manager: the step logs that and the run goes on.
            Assert.Contains("Failed to open Service Manager.", File.ReadAllText(LogFile));
        }

        [Fact]
        public void UpgradeRestoresTheSavedConfiguration()
        {
            // Upgrade needs the ProductInstalled value; without it the run exits with 1, as the
            // test of that case shows.
            MarkIcaInstalled();
            var regFile = Path.Combine(Scratch, "saved.reg");
            // One .reg file exists, holding only the header line; the other path is never created,
            // and both are listed in the saved configuration.
            File.WriteAllText(regFile, "Windows Registry Editor Version 5.00");
            var missingRegFile = Path.Combine(Scratch, "missing.reg");
            var configurationFile = SaveConfiguration(regFile, missingRegFile);
            try
            {
                Assert.Equal(0, Run("/mode:Upgrade"));
            }
            finally
            {
                // Deleted even when the run fails, so that no later test starts with a saved
                // configuration in place.
                File.Delete(configurationFile);
            }

            // The saved configuration has SSLEnabled 1 and SSLPort 443, and these are written
            // back.
            Assert.Equal(1, GetValue(IcawdKey, "SSLEnabled"));
            Assert.Equal(443, GetValue(IcawdKey, "SSLPort"));
            // Fields saved as -1, here SSLCipherSuite and RegSeamlessFlags, are expected to leave
            // no value in the registry.
            Assert.Null(GetValue(IcawdKey, "SSLCipherSuite"));
            Assert.Null(GetValue(TwiKey, "SeamlessFlags"));
            // The saved list "a.exe" with ObrotroFilesPresent true comes back with the name
            // appended after a comma.
            Assert.Equal("a.exe,ObrotroFiles.exe", GetValue(TwiKey, "LogoffCheckSysModules"));
            var log = File.ReadAllText(LogFile);
            Assert.Contains("Restoring " + regFile, log);
            // The missing .reg file is skipped without a Restoring line.
            Assert.DoesNotContain("Restoring " + missingRegFile, log);
        }

        [Fact]
        public void ConfigureLogsTheConfigurationAndSkipsRemoteDesktopGroupsOnAWorkstation()
        {
            MarkIcaInstalled();

            // With EnableFirewallPorts false the run leaves out the firewall step (see
            // SwitchesReachTheConfigurationAfterItsDefaults).
            Assert.Equal(0, Run("/mode:Configure", "/EnableFirewallPorts:false"));

            var log = File.ReadAllText(LogFile);
            // On this host the run finds no VDA installation and a workstation OS, so it skips the
            // Remote Desktop group step.
            Assert.Contains("No VDA Installation detected.", log);
            Assert.Contains("IsWorkStationOs is True", log);
            Assert.Contains("Skipping Remote Desktop Group settings on a Work Station OS.", log);
        }

        [Fact]
        public void ModesOnAnInstalledAgentFailWithoutIt()
        {
            // Without the agent's key, then with the key but no ProductInstalled value.
            foreach (var withKey in new[] { false, true })
            {
                if (withKey)
                {
                    // The second pass writes some other value, so the agent's key exists but has
                    // no ProductInstalled value.
                    SetValue(@"SOFTWARE\Obrotro\VirtualDesktopAgent", "Other", 1);
                }
                var error = new StringWriter();
                var standardError = Console.Error;
                // The console is process-wide, so standard error is put back in the finally block
                // even when the assert fails.
                Console.SetError(error);
                try
                {
                    Assert.Equal(1, Run("/mode:Upgrade"));
                }
                finally
                {
                    Console.SetError(standardError);
                }
                Assert.Contains("is not installed", error.ToString());
                // No DoReadConfiguration entry shows that the run stopped at the agent check,
                // before reading any configuration.
                Assert.DoesNotContain("DoReadConfiguration", File.ReadAllText(LogFile));
            }
        }

        [Fact]
        public void CancelDuringRunLeavesTheRemainingActionsUndoneAndFailsTheRun()
        {
            MarkIcaInstalled();
            // A model on the core components alone with a NullLogger, so the run writes no log.
            using (var container = Components(NullLogger.Instance))
            {
                var model = new MainDataModel(container) { ExecutionMode = ExecutionMode.Upgrade };
                var configurationFile = SaveConfiguration();
                // The cancel comes in as the second action is about to start.
                model.PropertyChanged += (sender, e) =>
                {
                    // The cancel is set when the second action becomes current, so only the first
                    // action runs.
                    if (e.PropertyName == "CurrentAction" && model.CurrentAction == model.Actions[1])
                    {
                        model.CancelCommitRequested = true;
                    }
                };
                try
                {
                    model.Commit();
                }
                finally
                {
                    File.Delete(configurationFile);
                }

                // A cancelled commit counts as failed, not as successful.
                Assert.True(model.CommitFailed);
                Assert.False(model.CommitSuccessful);
                // The configuration data already carries the saved version, so the first action
                // loaded the saved file before the cancel.
                Assert.Equal("saved", model.ConfigurationData.InstalledVdaVersion);
                // No restored values appear, so the actions after the cancel never ran.
                Assert.Null(GetValue(IcawdKey, "SSLEnabled"));
                Assert.Null(GetValue(TwiKey, "LogoffCheckSysModules"));
            }
        }

        [Fact]
        public void CancelReachesTheRunningActionOnlyWhenItChanges()
        {
            using (var container = Components(NullLogger.Instance))
            {
                var model = new MainDataModel(container);
                var raised = 0;
                // Counts only the change notifications for CancelCommitRequested.
                model.PropertyChanged += (sender, e) => raised += e.PropertyName == "CancelCommitRequested" ? 1 : 0;
                var laterTaskRan = false;
                // The first task sets the cancel while the action runs; the second task only
                // records whether it ran.
                var running = new CommitAction("running", () => model.CancelCommitRequested = true, () => laterTaskRan = true);
                model.CurrentAction = running;

                running.Start();

                // The cancel reached the current action, and its remaining task was skipped.
                Assert.True(running.CancelRequested);
                Assert.False(laterTaskRan);
                // Already cancelled: setting it again changes nothing and signals no one.
                var next = new CommitAction("next");
                model.CurrentAction = next;
                model.CancelCommitRequested = true;
                Assert.False(next.CancelRequested);
                // One notification in all: only the first set changed the value.
                Assert.Equal(1, raised);
            }
        }

        [Fact]
        public void BadCommandLinesExitWithUsageAndDoNothing()
        {
            // The log is deleted first, so that the last assert can show that none of these runs
            // opened the log.
            File.Delete(LogFile);
            var standardError = Console.Error;
            Console.SetError(new StringWriter());
            try
            {
                // An unknown mode, an unknown switch, a non-boolean value for a boolean switch,
                // and a switch with no /mode each exit with 2.
                Assert.Equal(2, Run("/mode:Bogus"));
                Assert.Equal(2, Run("/mode:CleanUp", "/NoSuchSwitch"));
                Assert.Equal(2, Run("/mode:CleanUp", "/EnableUDPPorts:maybe"));
                Assert.Equal(2, Run("/EnableUDPPorts"));
            }
            finally
            {
                Console.SetError(standardError);
            }
            Assert.False(File.Exists(LogFile));
        }

        [Fact]
        public void SwitchesReachTheConfigurationAfterItsDefaults()
        {
            var data = new ConfigurationData();
            var container = new Unity.UnityContainer();
            // The test's own ConfigurationData goes into the container before the run, so the test
            // can read what the switches set in it.
            Unity.UnityContainerExtensions.RegisterInstance(container, data);

            // The mode name and the value False match in any letter case, and a bare
            // /EnableUDPPorts counts as true.
            Assert.Equal(0, Run(container, "/MODE:configureupsserver", "/EnableFirewallPorts:false", "/EnableUDPPorts", "/EnableUpsServerPort:False"));

            Assert.False(data.EnableFirewallPorts);
            Assert.True(data.EnableUDPPorts);
            Assert.False(data.EnableUpsServerPort);
            // The firewall step never starts when EnableFirewallPorts is false.
            Assert.DoesNotContain("OpenFirewallPorts", File.ReadAllText(LogFile));
        }

        [Fact]
        public void PendingRebootsAreHiddenDuringTheRunAndMergedAfterIt()
        {
            const string sessionManager = @"SYSTEM\CurrentControlSet\Control\Session Manager";
            // Two entries are pending before the run.
            SetValue(sessionManager, "PendingFileRenameOperations", new[] { "first", "second" });
            string[] seenDuringRun = null;
            var standardOutput = Console.Out;
            // The run prints each action as it starts; a new entry is registered then.
            Console.SetOut(new ActionWriter(() =>
            {
                // Reads the value while an action is starting, then registers a new entry, as an
                // action could.
                seenDuringRun = (string[])GetValue(sessionManager, "PendingFileRenameOperations");
                SetValue(sessionManager, "PendingFileRenameOperations", new[] { "added" });
            }));
            try
            {
                Assert.Equal(0, Run("/mode:CleanUp"));
            }
            finally
            {
                Console.SetOut(standardOutput);
            }

            // Null during the run shows that the pending entries were moved out of the value while
            // the actions ran.
            Assert.Null(seenDuringRun);
            // Afterwards the old entries come first, followed by the one registered during the
            // run.
            Assert.Equal(new[] { "first", "second", "added" }, GetValue(sessionManager, "PendingFileRenameOperations"));
            // No PrevPendingFileRenameOperations value is left behind.
            Assert.Null(GetValue(sessionManager, "PrevPendingFileRenameOperations"));
        }

        /// <summary>
        /// Writes the configuration that a DumpConfiguration run saves, at the path the model reads.
        /// </summary>
        private static string SaveConfiguration(params string[] regFiles)
        {
            using (var container = Components(NullLogger.Instance))
            {
                // The path comes from a model built on the core components, so it is the path that
                // a run reads.
                var path = new MainDataModel(container).ConfigurationFilePath;
                // Fields set to -1 are expected to stay unwritten on restore, and
                // ObrotroFilesPresent true appends the ObrotroFiles name to
                // RegLogoffCheckSysModules.
                ConfigurationData.WriteToXmlFile(new ConfigurationData
                {
                    SSLEnabled = 1,
                    SSLPort = 443,
                    SSLCipherSuite = -1,
                    SSLMinVersion = -1,
                    AnonymousUserIdleTime = 5,
                    MaxAnonymousUsers = 7,
                    RegLogoffCheckSysModules = "a.exe",
                    RegSeamlessFlags = -1,
                    ApplicationLaunchWaitTimeoutMS = -1,
                    SmartCardHookFlag = -1,
                    ObrotroDoD = -1,
                    EnableVistaMousePointers = -1,
                    EnforceUserPolicyEvaluationSuccess = -1,
                    SaveRsopToFile = -1,
                    SaveRsopToMemory = -1,
                    SaveRsopToRegistry = -1,
                    SetDisplayRequiredMode = -1,
                    ObrotroFilesPresent = true,
                    HdxRegistryConfigFiles = regFiles,
                    InstalledVdaVersion = "saved"
                }, path);
                return path;
            }
        }

        /// <summary>
        /// A StringWriter that keeps no text from WriteLine(string) and calls the callback instead;
        /// its other Write overloads behave as in StringWriter.
        /// </summary>
        private sealed class ActionWriter : StringWriter
        {
            private readonly Action _onLine;

            public ActionWriter(Action onLine)
            {
                _onLine = onLine;
            }

            /// <summary>
            /// Only this overload is overridden, so the callback fires only when the run prints
            /// through WriteLine(string).
            /// </summary>
            public override void WriteLine(string value)
            {
                _onLine();
            }
        }
    }
}
