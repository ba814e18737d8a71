/*
 * Builds a private setup for running pelteVik.exe end to end: a GUID-named temp root holding a
 * fake HOME with Settings.TXT, and an SQLite database made by piping mgis.sql and rows.sql to the
 * sqlite3 tool. Run starts the program under mono in that HOME. The path helpers, Import and
 * Returns then stage device files and read back what the program wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace pelteVik.Tests
{
    // A temporary HOME whose Daldarix folder holds only Settings.TXT, a database made from mgis.sql
    // and rows.sql, and pelteVik.exe started in it as the desktop program starts it.
    public class Harness
    {
        /// <summary>
        /// Every job file name the helpers build is this string plus an extension, such as Job +
        /// ".JFL" in the outbox.
        /// </summary>
        public const string Job = "Fence Survey~10000000-0000-0000-0000-000000000001";
        public const string RecordA = "70000000-0000-0000-0000-00000000000a";
        public const string RecordB = "70000000-0000-0000-0000-00000000000b";
        public const string Gate = "70000000-0000-0000-0000-00000000000c";
        public readonly string Root, Home, DesktopData, Photos;

        public Harness()
        {
            // A new root for each Harness means no two tests share HOME, database or photos.
            Root = Path.Combine(Path.GetTempPath(), "pelteVik-" + Guid.NewGuid().ToString("N"));
            Home = Path.Combine(Root, "home");
            DesktopData = Path.Combine(Home, "Daldarix", "Acme Daldarix", "DesktopData");
            Photos = Path.Combine(Root, "Photos");
            Directory.CreateDirectory(Path.Combine(Root, "db"));
            Directory.CreateDirectory(Path.Combine(Home, "Daldarix"));
            // Server and DBName name Root/db and mgis, the same folder and file stem that Sqlite()
            // opens as mgis.db.
            File.WriteAllText(Path.Combine(Home, "Daldarix", "Settings.TXT"),
                "User:\"sa\",\nDBName:\"mgis\",\nPassword:\"pw\",\nServer:\"" + Root + "/db\",\nCompany:\"Acme\",\n");
            // The {photos} marker becomes the Photos path with backslashes, so /tmp/x/Photos is
            // written as \tmp\x\Photos.
            string rows = File.ReadAllText(Beside("rows.sql")).Replace("{photos}", Photos.Replace('/', '\\'));
            // Schema and rows go in one sqlite3 run, schema first, so the tables exist before
            // their inserts.
            Sqlite(File.ReadAllText(Beside("mgis.sql")) + rows);
        }

        static string Beside(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        static Process Start(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            return new Process { StartInfo = info };
        }

        public string Sqlite(string sql)
        {
            using (Process p = Start("sqlite3", "\"" + Path.Combine(Root, "db", "mgis.db") + "\""))
            {
                p.Start();
                p.StandardInput.Write(sql);
                // Closing stdin ends sqlite3's input so it exits, and reading all output before
                // WaitForExit keeps a full pipe from stalling it.
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                // Trim drops the final newline, so a query with no rows gives an empty string.
                return output.Trim();
            }
        }

        public void Run(string argument)
        {
            using (Process p = Start("mono", "\"" + Beside("pelteVik.exe") + "\" \"" + argument + "\""))
            {
                // HOME moves the program's Daldarix folder into the temp root; MONO_IOMAP=all lets
                // backslash and wrong-case paths resolve on mono.
                p.StartInfo.EnvironmentVariables["HOME"] = Home;
                p.StartInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
                p.Start();
                p.StandardInput.Close();
                // Output is drained in the background so the child cannot block on a full pipe
                // while WaitForExit waits.
                p.StandardOutput.ReadToEndAsync();
                if (!p.WaitForExit(60000))
                {
                    p.Kill();
                    Assert.Fail("pelteVik.exe " + argument + " did not finish");
                }
                Assert.Equal(0, p.ExitCode);
            }
        }

        public string Data(params string[] parts)
        {
            return Path.Combine(new[] { DesktopData }.Concat(parts).ToArray());
        }

        public string Outbox(string extension)
        {
            return Data("Outbox", "surveyor", Job + extension);
        }

        public string[] Jfl()
        {
            return File.ReadAllLines(Outbox(".JFL"));
        }

        public string Log()
        {
            return string.Concat(Directory.GetFiles(Path.Combine(Home, "Daldarix", "Logs")).Select(File.ReadAllText));
        }

        // The device's edited copy into inbox\, the original job and its data file into sent\, as the
        // desktop sync leaves them, then Import Changes on the backslash path of the changes file.
        public void Import(params string[] lines)
        {
            Directory.CreateDirectory(Data("sent", "surveyor"));
            Directory.CreateDirectory(Data("inbox", "surveyor"));
            // File.Copy without overwrite throws if the target exists, so Import works only once
            // per Harness.
            File.Copy(Outbox(".JFL"), Data("sent", "surveyor", Job + ".JFL"));
            File.Copy(Outbox(".txt"), Data("sent", "surveyor", Job + ".txt"));
            File.WriteAllLines(Data("inbox", "surveyor", Job + "(1).JFL"), lines);
            // This backslash path resolves on mono only through the MONO_IOMAP setting that Run
            // applies.
            Run(Home + "\\Daldarix\\Acme Daldarix\\DesktopData\\inbox\\surveyor\\" + Job + "(1).JFL");
        }

        // Each row of mgisDeviceDataReturns: action|package|form|parameter|source parent|record|value column:value|user
        public string[] Returns()
        {
            // 'Int:' || NULL is NULL, so coalesce gives the first filled value column with its
            // tag, or 'NULL' when all are empty; LEFT JOINs keep rows whose definitions are
            // missing, and rowid order follows insertion.
            return Sqlite("SELECT r.DDRUpdateAction, p.DPRSurveyClass, f.DFDLayerClass, c.DCDColumnName, r.DDRSourceParentGUID, r.DDRFormRecordGUID, " +
                "coalesce('Int:' || r.DDRValueInt, 'Dbl:' || r.DDRValueDbl, 'Text:' || r.DDRValueText, 'Long:' || r.DDRValueTextLong, " +
                "'Date:' || r.DDRValueDate, 'Coord:' || r.DDRValueCoordinate, 'NULL'), r.DDREditUser FROM mgisDeviceDataReturns r " +
                "LEFT JOIN mgisDevicePackageDefns p ON p.DPRItemAutoGUID = r.DDRSourcePackageGUID " +
                "LEFT JOIN mgisLayerFormDefns f ON f.DFDFormAutoGuid = r.DDRFormGUID " +
                "LEFT JOIN mgisFormColumnDefns c ON c.DCDParameterGUID = r.DDRParameterTypeGUID ORDER BY r.rowid;")
                .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
