/*
 * Runs the built server executable under mono against a new temporary site and checks it over HTTP
 * and through its console output. Run takes a free port from the system, writes it into the copied
 * config in place of 8080, and starts the program in the site's bin/Debug folder. It waits for the
 * expected output, passes the base URL to the test's check, and then requires the program to keep
 * running until a line is written to its input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace jQueryTrainingFileServer.Tests
{
    public class FileServerTests
    {
        [Fact]
        public void StartsServesAFileAndStopsOnEnter()
        {
            // The site folder is the temp path followed by a GUID, so the directory the program
            // reports starts with the temp path.
            Assert.Contains("Target Directory: " + Path.GetTempPath(), Run(false, "Listening at", url =>
                Assert.Equal("home", new WebClient().DownloadString(url + "index.html"))));
        }

        [Fact]
        public void ServesDefaultFileListingAndNotFound()
        {
            Run(false, "Listening at", url =>
            {
                Assert.Equal("home", new WebClient().DownloadString(url));
                // The bin folder has no default file, so the server lists it, and Debug is a
                // directory, so its link ends with a slash.
                Assert.Contains("href=\"Debug/\"", new WebClient().DownloadString(url + "bin/"));
                WebException missing = Assert.Throws<WebException>(() => new WebClient().DownloadString(url + "none"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
            });
        }

        [Fact]
        public void ReportsATakenPortAndWaitsForEnter()
        {
            Run(true, "Application Error", url => { });
        }

        static string Run(bool portTaken, string waitFor, Action<string> check)
        {
            TcpListener port = new TcpListener(IPAddress.Any, 0);
            port.Start();
            int number = ((IPEndPoint)port.LocalEndpoint).Port;
            // When portTaken is true, this listener keeps the port bound until the program has
            // exited, so the program cannot listen on it.
            if (!portTaken)
            {
                port.Stop();
            }
            string site = Path.GetTempPath() + Guid.NewGuid();
            string debug = Directory.CreateDirectory(site + "/bin/Debug").FullName;
            File.WriteAllText(site + "/index.html", "home");
            foreach (string name in new[] { "log4net.dll", "jQueryTrainingFileServer.exe" })
            {
                File.Copy(name, debug + "/" + name);
            }
            string config = File.ReadAllText("jQueryTrainingFileServer.exe.config").Replace("8080", number.ToString());
            File.WriteAllText(debug + "/jQueryTrainingFileServer.exe.config", config);

            Process program = Process.Start(new ProcessStartInfo("mono", "jQueryTrainingFileServer.exe")
            {
                WorkingDirectory = debug, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            string output = "";
            program.OutputDataReceived += (sender, line) => output += line.Data + "\n";
            program.BeginOutputReadLine();
            // Polls at most 300 times at 100 ms, about 30 seconds; the assert after the loop
            // reports a timeout.
            for (int i = 0; i < 300 && !output.Contains(waitFor); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains(waitFor, output);
            check("http://localhost:" + number + "/");
            // The program must still be running a second after the check and must exit within ten
            // seconds of receiving the empty line.
            Assert.False(program.WaitForExit(1000));
            program.StandardInput.WriteLine();
            Assert.True(program.WaitForExit(10000));
            port.Stop();
            return output;
        }
    }
}
