/*
 * Starts the built WindData program as a child process with a fresh HOME, an optional setup file,
 * forecast URLs aimed at a local server and stubs/bin ahead of PATH. The server is started once
 * per test run and shared by every App. An asynchronous reader appends each output line to a
 * locked buffer. Do writes the commands and then a unique marker line, and waits for the program
 * to reject that marker as an unknown command, so everything printed in between belongs to those
 * commands. Line and Rows pick values out of the text that the show command prints, and Dispose
 * kills the process and deletes its HOME.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace WindData.Tests
{
    // Starts the built program as a user does: its own HOME, the stand-ins of stubs/start, typed commands on its input.
    sealed class App : IDisposable
    {
        /// <summary>
        /// Two locations in file order: Klitmøller first, with limit 9 applied and historic rows
        /// kept, then Hvide Sande, with no limit and historic rows skipped. Tests rely on this
        /// order and these values.
        /// </summary>
        public const string TwoLocations = "[{\"LocationName\":\"Klitmøller\",\"Longitude\":\"8.49\",\"Latitude\":\"57.04\",\"Limit\":\"9\",\"ApplyLimit\":true,\"SkipHistoric\":false},"
            + "{\"LocationName\":\"Hvide Sande\",\"Longitude\":\"8.13\",\"Latitude\":\"56.0\",\"Limit\":\"\",\"ApplyLimit\":false,\"SkipHistoric\":true}]";

        /// <summary>
        /// Static initialisers run in textual order, so strRoot is set before StartForecastServer
        /// needs it to find the server's binary.
        /// </summary>
        static readonly string strRoot = FindRoot ();
        static readonly int nPort = StartForecastServer ();

        readonly Process process;
        readonly StringBuilder sbOutput = new StringBuilder ();
        /// <summary>
        /// Offset in sbOutput where the output of the latest Do begins, so WaitFor never matches
        /// text left over from earlier commands.
        /// </summary>
        int nStart;
        /// <summary>
        /// Numbers the markers, for example sync1 and then sync2, so an earlier marker's reply
        /// cannot end a later wait.
        /// </summary>
        int nSync;

        public App (string strSetup = null)
        {
            Home = Directory.CreateTempSubdirectory ("vinddata").FullName;
            if (strSetup != null)
            {
                // The program reads its setup from Documents/WindData under HOME, so the folder
                // must exist before the file is written there.
                Directory.CreateDirectory (Path.GetDirectoryName (SetupFile));
                File.WriteAllText (SetupFile, strSetup);
            }
            ProcessStartInfo info = new ProcessStartInfo (Path.Combine (strRoot, "src/bin/Debug/net10.0/WindData"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardInputEncoding = new UTF8Encoding (false)
            };
            info.Environment["HOME"] = Home;
            info.Environment["FCOO_URL"] = "http://127.0.0.1:" + nPort + "/metoc/v2/data/timeseries?variables=";
            info.Environment["YR_URL"] = "http://127.0.0.1:" + nPort + "/weatherapi/locationforecast/2.0/compact";
            info.Environment["PATH"] = Path.Combine (strRoot, "stubs/bin") + ":" + Environment.GetEnvironmentVariable ("PATH");
            process = Process.Start (info);
            // The handler runs on a pool thread while the test reads the buffer, hence the lock;
            // the null Data at end of stream adds an empty line.
            process.OutputDataReceived += (sender, e) =>
            {
                lock (sbOutput)
                {
                    sbOutput.AppendLine (e.Data);
                }
            };
            process.BeginOutputReadLine ();
        }

        public string Home { get; }

        public string SetupFile
        {
            get { return Path.Combine (Home, "Documents", "WindData", "VinddataSetup.json"); }
        }

        // Types the lines and returns what the program printed until it has carried them all out.
        public string Do (params string[] astrLines)
        {
            // The program handles lines one at a time and finishes posted work before reading the
            // next line. Its reply to the marker therefore comes after all output from the lines
            // before it.
            string strMark = "sync" + ++nSync;
            lock (sbOutput)
            {
                nStart = sbOutput.Length;
            }
            foreach (string strLine in astrLines.Append (strMark))
            {
                process.StandardInput.WriteLine (strLine);
            }
            process.StandardInput.Flush ();
            return WaitFor ("unknown command: " + strMark);
        }

        // Returns the output since the last commands were typed, once it holds strText.
        public string WaitFor (string strText)
        {
            // Polls every 100 ms, up to 300 times (about 30 seconds), before failing the test with
            // what was printed so far.
            for (int i = 0; i < 300; i++)
            {
                lock (sbOutput)
                {
                    string strOutput = sbOutput.ToString ();
                    int n = strOutput.IndexOf (strText, nStart, StringComparison.Ordinal);
                    if (n >= 0)
                    {
                        // Returns the text from nStart through the end of the match. For example,
                        // nStart 10, a match at 40 and a 5-character text give Substring(10, 35).
                        return strOutput.Substring (nStart, n + strText.Length - nStart);
                    }
                }
                Thread.Sleep (100);
            }
            lock (sbOutput)
            {
                Assert.Fail ("no \"" + strText + "\" in:\n" + sbOutput.ToString ().Substring (nStart));
            }
            return null;
        }

        public static string Line (string strOutput, string strId)
        {
            // Takes the last matching line because the output may hold several shows. Last throws
            // when no line starts with the id.
            return strOutput.Split ('\n').Last (x => x.StartsWith (strId + ": ")).TrimEnd ();
        }

        public static string[][] Rows (string strOutput)
        {
            // For a row such as "  row 4: 10/12  13 | 7.5 [SystemGreen]", this gives ["10/12  13",
            // "7.5", "[SystemGreen]"]. The row colour becomes the last cell.
            return strOutput.Split ('\n').Where (x => x.StartsWith ("  row ")).Select (x => x.Substring (x.IndexOf (": ") + 2).TrimEnd ().Replace (" [", " | [").Split (" | ")).ToArray ();
        }

        public void Dispose ()
        {
            if (!process.HasExited)
            {
                process.Kill ();
            }
            Directory.Delete (Home, true);
        }

        /// <summary>
        /// Walks up from the test binaries' folder until it finds the folder that holds stubs.
        /// </summary>
        static string FindRoot ()
        {
            string strDir = AppContext.BaseDirectory;
            while (!Directory.Exists (Path.Combine (strDir, "stubs")))
            {
                strDir = Path.GetDirectoryName (strDir);
            }
            return strDir;
        }

        static int StartForecastServer ()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so the server
            // can bind that port.
            TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
            listener.Start ();
            int nFreePort = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop ();
            Process server = Process.Start (Path.Combine (strRoot, "stubs/ForecastServer/bin/Debug/net10.0/ForecastServer"), nFreePort.ToString ());
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill ();
            // Tries to connect up to 100 times, 100 ms apart, until the server accepts, so the
            // first test does not race its start.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient ("127.0.0.1", nFreePort).Dispose ();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep (100);
                }
            }
            return nFreePort;
        }
    }
}
