/*
 * Runs pelteVik.exe end to end, with a fresh Harness for each test. The first test generates jobs
 * and checks the outbox files, form files, extraction dates and log. The other two feed an edited
 * job back through Import. One checks the rows in mgisDeviceDataReturns and the moved photos, and
 * the other checks that a header without DBSettings writes nothing.
 */
using System;
using System.IO;
using Xunit;
using static pelteVik.Tests.Harness;

namespace pelteVik.Tests
{
    public class JobTests
    {
        [Fact]
        public void GenerateJobsWritesEachJobItsFormsAndMarksThePackageExtracted()
        {
            Harness h = new Harness();
            // Passing the settings file name runs job generation; Import passes a .JFL path
            // instead.
            h.Run("Settings.TXT");

            string[] jfl = h.Jfl();
            Assert.StartsWith("{Name:\"" + Job + "\",JobDesc:\"\",User:\"surveyor\",", jfl[0]);
            Assert.Contains(",Company:\"Acme\",DBSettings:\"Settings.TXT\",", jfl[0]);
            // A header line plus the three records: A, B and the gate.
            Assert.Equal(4, jfl.Length);
            Assert.Contains("Fence-Name:\"40000000-0000-0000-0000-000000000002\",", File.ReadAllText(h.Outbox(".txt")));
            // Only the .JFL and .txt files are in the surveyor's outbox.
            Assert.Equal(2, Directory.GetFiles(h.Data("Outbox", "surveyor")).Length);
            foreach (string form in new[] { "Fence", "Post", "GateCondition" })
                Assert.True(File.Exists(Path.Combine(h.DesktopData, "..", "Forms", form + ".JSN")), form);

            // Ordered by GUID: the first package gets today's extraction date, while the second
            // keeps its seeded one.
            string[] extracted = h.Sqlite("SELECT DPRDateExtracted FROM mgisDevicePackageDefns ORDER BY DPRItemAutoGUID;").Split('\n');
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), extracted[0]);
            Assert.Equal("2026-11-02 09:00:00", extracted[1]);
            Assert.Contains("AssignComplete", h.Log());
        }

        [Fact]
        public void ImportChangesWritesAdditionsUpdatesAndDeletionsAndMovesThePhotos()
        {
            Harness h = new Harness();
            h.Run("Settings.TXT");
            Directory.CreateDirectory(h.Data("ImageLibrary"));
            File.WriteAllText(h.Data("ImageLibrary", "P1.JPG"), "1");
            File.WriteAllText(h.Data("ImageLibrary", "P2.JPG"), "2");
            string[] jfl = h.Jfl();
            string post = "80000000-0000-0000-0000-000000000001";

            // Record A gets an _EDITTED stamp, list code 1 and height 13.75; a new Post under A is
            // added; record B is deleted; the gate line is left out.
            h.Import(jfl[0],
                jfl[1].Replace("_STYLE:\"255,2,1\",", "_STYLE:\"255,2,1\",_EDITTED:\"2026-12-14 10:00:00\",")
                      .Replace("2|Wire", "1|Timber").Replace("12.5", "13.75"),
                "{_FOID:\"" + post + "\",_CLASS:\"Post\",_STYLE:\"255,8\",_EDITTED:\"2026-12-14 10:05:00\",ParentFence:\"" + RecordA +
                "\",Rails:\"3\",Inspected:\"2026-12-10 08:30:00\",Photos:\"P1.JPG; P2.JPG\",_GEOM:\"POINT(175.8 -37.9)\"},",
                "{FEATUREDELETE:\"Fence," + RecordB + "\"},");

            string a = "|Fence Survey|Fence|", n = "|Fence Survey|Post|", parentA = "|" + RecordA + "|" + RecordA + "|";
            // The list value 1|Timber lands as Int:1. The new post's rows take A as source parent
            // and their own GUID as record, and its geometry becomes assetgps. The deletion gives
            // one D row, on Name, with no value.
            Assert.Equal(new[]
            {
                "U" + a + "Material" + parentA + "Int:1|surveyor",
                "U" + a + "Height" + parentA + "Dbl:13.75|surveyor",
                "A" + n + "ParentFence|" + RecordA + "|" + post + "|Text:" + RecordA + "|surveyor",
                "A" + n + "Rails|" + RecordA + "|" + post + "|Int:3|surveyor",
                "A" + n + "Inspected|" + RecordA + "|" + post + "|Date:2026-12-10T08:30:00|surveyor",
                "A" + n + "Photos|" + RecordA + "|" + post + "|Long:P1.JPG; P2.JPG|surveyor",
                "A" + n + "assetgps|" + RecordA + "|" + post + "|Coord:POINT(175.8 -37.9)|surveyor",
                "D" + a + "Name|" + RecordB + "|" + RecordB + "|NULL|surveyor",
            }, h.Returns());
            // Photos named in the record move out of ImageLibrary into the Photos folder named in
            // rows.sql.
            foreach (string photo in new[] { "P1.JPG", "P2.JPG" })
            {
                Assert.True(File.Exists(Path.Combine(h.Photos, photo)), photo);
                Assert.False(File.Exists(h.Data("ImageLibrary", photo)), photo);
            }
        }

        [Fact]
        public void ImportChangesWithoutDBSettingsWritesNothing()
        {
            Harness h = new Harness();
            h.Run("Settings.TXT");
            string[] jfl = h.Jfl();

            // Only the header loses DBSettings; record A still changes its name.
            h.Import(jfl[0].Replace("DBSettings:\"Settings.TXT\",", ""), jfl[1].Replace("North", "East"));

            Assert.Contains("No DBSettings specified", h.Log());
            Assert.Empty(h.Returns());
        }
    }
}
