/*
 * Tests service management without a real service manager. SystemCtlStatus.Parse is fed systemctl
 * status text directly. GetActiveStatus is run against a shell script named sudo placed first on
 * PATH; it answers only the exact command line "/usr/bin/systemctl is-active decoder" and fails on
 * any other. IsServiceRunning is checked against a real sleep process. The Windows ServiceManager
 * is checked on a host without Windows services.
 */
using System;
using System.Diagnostics;
using System.IO;
using ServiceUtil;
using Xunit;

namespace DecoderSetup.Tests.Melbeno
{
    /// <summary>
    /// Service management without a real service manager: parsing what systemctl prints, the
    /// answers of "systemctl is-active" (through a sudo on PATH that answers only that command), process
    /// lookup, and the Windows path when there is no Windows service manager.
    /// </summary>
    public class ServiceManagementTests
    {
        [Fact]
        public void SystemCtlStatus_ReadsTheHeaderBlock()
        {
            var status = new SystemCtlStatus();
            // Parsing stops at the blank line, so the journal line's "Tasks:" must not overwrite
            // the header value.
            status.Parse("● nginx.service - A high performance web server\n" +
                         "     Loaded: loaded (/lib/systemd/system/nginx.service; disabled; vendor preset: enabled)\n" +
                         "     Active: active (running) since Mon 2026-12-14 03:00:00 UTC; 1h ago\n" +
                         "   Main PID: 812 (nginx)\n" +
                         "      Tasks: 3 (limit: 4915)\n" +
                         "     Memory: 5.1M\n" +
                         "\n" +
                         "Dec 14 03:00:00 vm systemd[1]: Tasks: ignored after the blank line\n");

            // The name is the whole first line, including the bullet.
            Assert.Equal("● nginx.service - A high performance web server", status.Name);
            Assert.False(status.Enabled);
            Assert.True(status.Actived);
            Assert.Equal(" 812 (nginx)", status.Pid);
            // The value is the text between the first and second colon, with its leading space:
            // "Tasks: 3 (limit: 4915)" gives " 3 (limit".
            Assert.Equal(" 3 (limit", status.Tasks);
            Assert.Equal(" 5.1M", status.Memory);

            var stopped = new SystemCtlStatus();
            stopped.Parse("x.service\n   Loaded: loaded (/x; enabled)\n   Active: inactive (dead)\n");
            // Enabled comes from the Loaded line; "enabled" inside its parentheses gives true,
            // while "disabled" above gave false.
            Assert.True(stopped.Enabled);
            Assert.False(stopped.Actived);

            var failed = new SystemCtlStatus();
            failed.Parse("x.service\n   Loaded: loaded (/x; enabled)\n   Active: failed (Result: exit-code)\n");
            // A failed unit counts as not active, the same as inactive.
            Assert.False(failed.Actived);
        }

        [Fact]
        public void GetActiveStatus_ReadsTheAnswerOfIsActive()
        {
            // A unique directory name keeps runs from clashing, and the finally block deletes it.
            string bin = Path.Combine(Path.GetTempPath(), "fake-sudo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            string sudo = Path.Combine(bin, "sudo");
            // Answers only the one command that the code must run
            File.WriteAllText(sudo, "#!/bin/sh\n[ \"$#|$1|$2|$3\" = \"3|/usr/bin/systemctl|is-active|decoder\" ] || exit 1\necho \"$SYSTEMCTL_ANSWER\"\n[ -z \"$SYSTEMCTL_PAD\" ] || head -c 100000 /dev/zero | tr '\\0' ' '\n");
            // The script must be executable before PATH lookup can run it; chmod gets ten seconds
            // to finish.
            Assert.True(Process.Start("chmod", "+x " + sudo).WaitForExit(10000));
            string savedPath = Environment.GetEnvironmentVariable("PATH");
            // Prepending puts the fake sudo ahead of any real one for child processes started by
            // this process.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + savedPath);
            try
            {
                Environment.SetEnvironmentVariable("SYSTEMCTL_ANSWER", "active");
                Assert.Equal(ServiceManagerLinux.ActiveStatus.active, ServiceManagerLinux.GetActiveStatus("decoder"));
                Environment.SetEnvironmentVariable("SYSTEMCTL_ANSWER", "inactive");
                Assert.Equal(ServiceManagerLinux.ActiveStatus.inactive, ServiceManagerLinux.GetActiveStatus("decoder"));
                Environment.SetEnvironmentVariable("SYSTEMCTL_ANSWER", "activating");
                // An answer other than active or inactive, here activating, maps to failed.
                Assert.Equal(ServiceManagerLinux.ActiveStatus.failed, ServiceManagerLinux.GetActiveStatus("decoder"));
                // An answer longer than the pipe holds
                Environment.SetEnvironmentVariable("SYSTEMCTL_ANSWER", "active");
                // With padding, the script writes 100000 spaces after the answer; the status must
                // still read active, and the ten-second wait below turns a hang into a failed
                // assertion.
                Environment.SetEnvironmentVariable("SYSTEMCTL_PAD", "1");
                var padded = System.Threading.Tasks.Task.Run(() => ServiceManagerLinux.GetActiveStatus("decoder"));
                Assert.True(padded.Wait(10000));
                Assert.Equal(ServiceManagerLinux.ActiveStatus.active, padded.Result);
            }
            finally
            {
                // PATH and the padding flag are put back, and the fake directory is removed even
                // when an assertion fails.
                Environment.SetEnvironmentVariable("PATH", savedPath);
                Environment.SetEnvironmentVariable("SYSTEMCTL_PAD", null);
                Directory.Delete(bin, true);
            }
        }

        [Fact]
        public void IsServiceRunning_LooksForTheProcess()
        {
            // UseShellExecute false starts sleep directly as a child process, so the lookup finds
            // it under the name sleep.
            using (var sleeper = Process.Start(new ProcessStartInfo("sleep", "20") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(ServiceManagerLinux.IsServiceRunning("sleep"));
                }
                finally
                {
                    // Kill runs in finally so the sleeper never outlives the test.
                    sleeper.Kill();
                }
            }
            Assert.False(ServiceManagerLinux.IsServiceRunning("no-such-decoder-service"));
            // An empty service name must not match any process.
            Assert.False(ServiceManagerLinux.IsServiceRunning(""));
        }

        [Fact]
        public void WindowsServiceManager_WithoutServicesReportsNoneAndNotRunning()
        {
            // On a host without a Windows service manager, the server service is reported as
            // neither existing nor running.
            Assert.False(ServiceManager.ServiceExists(ServiceManager.SERVICE_NAME_SERVER));
            Assert.False(ServiceManager.IsServiceRunning(ServiceManager.SERVICE_NAME_SERVER));
        }
    }
}
