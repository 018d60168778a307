namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.ServiceProcess;
    using System.Threading.Tasks;
    using Obrotro.Ica.Tools.IcaConfiguration.Exceptions;

    /// <summary>
    /// Container for command results after calling Shell util
    /// </summary>
    public sealed class ShellResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShellResults"/> class.
        /// </summary>
        /// <param name="exitCode">The exit code.</param>
        /// <param name="stdOut">The standard out.</param>
        /// <param name="stdErr">The standard err.</param>
        public ShellResults(int exitCode, TextReader stdOut, TextReader stdErr)
        {
            ExitCode = exitCode;
            // Both streams are read to the end here, so the strings hold all captured output once
            // the object exists. A null reader gives an empty string.
            StdOut = stdOut != null ? stdOut.ReadToEnd() : string.Empty;
            StdError = stdErr != null ? stdErr.ReadToEnd() : string.Empty;
        }

        /// <summary>
        /// Gets the exit code.
        /// </summary>
        /// <value>The exit code.</value>
        public int ExitCode { get; private set; }

        /// <summary>
        /// Gets the std out.
        /// </summary>
        /// <value>The std out.</value>
        public string StdOut { get; private set; }

        /// <summary>
        /// Gets the std error.
        /// </summary>
        /// <value>The std error.</value>
        public string StdError { get; private set; }
    }

    /// <summary>
    /// Utility class for helping with the execution of processes.
    /// </summary>
    public static class ShellUtil
    {
        /// <summary>
        /// Runs the process.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="arguments">The arguments.</param>
        /// <param name="workingDir">The working dir.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>The result of the run.</returns>
        public static ShellResults RunProcess(string command, string arguments, string workingDir, TimeSpan timeout)
        {
            // Handle I/O Redirection
            ProcessStartInfo startInfo = new ProcessStartInfo(command, arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // An empty working directory leaves the default, this process's current directory.
            if (!string.IsNullOrEmpty(workingDir))
            {
                startInfo.WorkingDirectory = workingDir;
            }

            using (Process process = Process.Start(startInfo))
            {
                if (process == null)
                {
                    throw new ProcessStartException(ExceptionStrings.ShellUtil_CouldNotStartProcess(command));
                }

                using (StreamReader stdOut = process.StandardOutput)
                using (StreamReader stdError = process.StandardError)
                {
                    // Both pipes are drained while the process runs, so a child that writes more
                    // than a pipe holds is not blocked.
                    Task<string> stdOutText = stdOut.ReadToEndAsync();
                    Task<string> stdErrorText = stdError.ReadToEndAsync();
                    // On timeout the process is killed and nothing it wrote is returned.
                    if (process.WaitForExit((int)timeout.TotalMilliseconds) == false)
                    {
                        process.Kill();
                        // This is System.ServiceProcess.TimeoutException, not
                        // System.TimeoutException, so callers must catch this type.
                        throw new System.ServiceProcess.TimeoutException(ExceptionStrings.ShellUtil_ProcessTimedOut(command));
                    }

                    // ExitCode is only readable after exit, which the successful wait above
                    // ensures.
                    return new ShellResults(process.ExitCode, new StringReader(stdOutText.Result), new StringReader(stdErrorText.Result));
                }
            }
        }

        

        /// <summary>
        /// Launches the given command with working dir, through the shell, with a window.
        /// Launches the file with it's default app if there is one installed.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="workingDir"></param>
        public static void LaunchLogFile(string command, string workingDir)
        {
            // Shell execute lets a document path open in its associated application. Output cannot
            // be redirected in this mode.
            ProcessStartInfo startInfo = new ProcessStartInfo(command, string.Empty)
            {
                UseShellExecute = true, // Do NOT set to false as before so that it launches in visible mode
            };

            if (!string.IsNullOrEmpty(workingDir))
            {
                startInfo.WorkingDirectory = workingDir;
            }

            // Disposing releases only this Process object. The launched program keeps running
            // independently.
            using (Process process = Process.Start(startInfo))
            {
                if (process == null)
                {
                    throw new ProcessStartException(ExceptionStrings.ShellUtil_CouldNotStartProcess(command));
                }

                // Don't do anything else. Just exit and let the process be visible until it shuts down.
            }
        }
    }
}
