/*
 * Pins, line by line, how job generation turns the seeded parameter definitions into form files
 * and the seeded records into job lines. It also pins how Import files each edited value under the
 * value column of its field type. The last test calls Form1's static JSON and settings helpers
 * directly, without starting the program.
 */
using System;
using System.IO;
using System.Linq;
using WindowsFormsApplication1;
using Xunit;
using static pelteVik.Tests.Harness;

namespace pelteVik.Tests
{
    public class RuleTests
    {
        [Fact]
        public void FormFilesTakeEachParameterTypeAndFlag()
        {
            Harness h = new Harness();
            h.Run("Settings.TXT");
            string forms = Path.Combine(h.DesktopData, "..", "Forms");

            // Whole-file match, so field order, key order and every flag are fixed: Mandatory,
            // ReadOnly, Default, ListEntries and numeric FieldLength/FieldDecimals, such as Width
            // at 12 and 6.
            Assert.Equal(new[]
            {
                "{FeatureType:\"Point\",FeatureStyling:\"255,2,1\",FeatureShortName:\"F\",ChildFeatures:\"Post\",Preview:\"Name,Material,Height\",MapAnno:\"1\"},",
                "[",
                "{FieldName:\"Name\",FieldDesc:\"Name\",FieldType:\"Text\",FieldLength:\"512\",Mandatory:\"True\",Default:\"!FOID\"},",
                "{FieldName:\"Material\",FieldDesc:\"Material\",FieldType:\"List\",ListEntries:\"1|Timber,2|Wire\"},",
                "{FieldName:\"Height\",FieldDesc:\"Height\",FieldType:\"Numeric\",FieldLength:\"8\",FieldDecimals:\"2\"},",
                "{FieldName:\"Notes\",FieldDesc:\"Notes\",FieldType:\"Text\",FieldLength:\"999\",ReadOnly:\"True\"},",
                "{FieldName:\"Owner\",FieldDesc:\"Owner\",FieldType:\"Text\",FieldLength:\"42\",Mandatory:\"True\"},",
                "{FieldName:\"Built\",FieldDesc:\"Built\",FieldType:\"List\",ListEntries:\" ,!TS\"},",
                "{FieldName:\"Count\",FieldDesc:\"Count\",FieldType:\"Numeric\",FieldLength:\"8\",FieldDecimals:\"0\"},",
                "{FieldName:\"Width\",FieldDesc:\"Width\",FieldType:\"Numeric\",FieldLength:\"12\",FieldDecimals:\"6\"},",
                "{FieldName:\"Depth\",FieldDesc:\"Depth\",FieldType:\"Numeric\",FieldLength:\"8\",FieldDecimals:\"2\"},",
                "{FieldName:\"Site\",FieldDesc:\"Site\",FieldType:\"Text\",FieldLength:\"20\",Default:\"Site.TXT\"},",
                "{FieldName:\"Shade\",FieldDesc:\"Shade\",FieldType:\"Text\",FieldLength:\"512\"},",
                "]",
            }, File.ReadAllLines(Path.Combine(forms, "Fence.JSN")));
            // The Post header has no ChildFeatures key at all, and its ParentFence field,
            // described as Fence, defaults to Fence.TXT.
            Assert.Equal(new[]
            {
                "{FeatureType:\"Point\",FeatureStyling:\"255,8\",FeatureShortName:\"P\"},",
                "[",
                "{FieldName:\"ParentFence\",FieldDesc:\"Fence\",FieldType:\"Text\",Default:\"Fence.TXT\",FieldLength:\"42\"},",
                "{FieldName:\"Inspected\",FieldDesc:\"Inspected\",FieldType:\"Date/Time\",Default:\"!TS\"},",
                "{FieldName:\"Photos\",FieldDesc:\"Photos\",FieldType:\"Photo\"},",
                "{FieldName:\"Rails\",FieldDesc:\"Rails\",FieldType:\"Numeric\",FieldLength:\"8\",FieldDecimals:\"0\"},",
                "]",
            }, File.ReadAllLines(Path.Combine(forms, "Post.JSN")));
            // Only the header line is checked; here ChildFeatures is present but empty.
            Assert.Equal("{FeatureType:\"Linear\",FeatureStyling:\"65280,7\",FeatureShortName:\"G\",ChildFeatures:\"\"},",
                File.ReadLines(Path.Combine(forms, "GateCondition.JSN")).First());
            string data = File.ReadAllText(h.Outbox(".txt"));
            // The job's data file maps Form-Field keys to parameter GUIDs and names Post's parent
            // field under Post-ParentField.
            Assert.Contains("Fence-assetgps:\"40000000-0000-0000-0000-000000000013\",", data);
            Assert.Contains("Post-ParentField:\"ParentFence\",", data);
        }

        [Fact]
        public void JobRecordsTakeEachDataTypeAndLaterLayersJoinTheFeatureList()
        {
            Harness h = new Harness();
            h.Run("Settings.TXT");

            string[] jfl = h.Jfl();
            // Both layers that have records are listed, joined by a plus sign.
            Assert.EndsWith(",FeatureList:\"Fence+GateCondition\"},", jfl[0]);
            // B carries only Name besides its class. List values keep code|label form, Built is
            // written though empty, and _GEOM comes last where present.
            Assert.Equal(new[]
            {
                "{_FOID:\"" + RecordA + "\",_CLASS:\"Fence\",_STYLE:\"255,2,1\",assetclass:\"Fence\",Name:\"North\",Material:\"2|Wire\",Site:\"Yard\"," +
                "Count:\"4\",Owner:\"90000000-0000-0000-0000-000000000001\",Height:\"12.5\",Width:\"1.5\",Depth:\"0.25\",Notes:\"old note\",Built:\"\"," +
                "_GEOM:\"POINT(175.7 -37.8)\"},",
                "{_FOID:\"" + RecordB + "\",_CLASS:\"Fence\",_STYLE:\"255,2,1\",Name:\"South\",assetclass:\"Fence\"},",
                "{_FOID:\"" + Gate + "\",_CLASS:\"GateCondition\",_STYLE:\"65280,7\",assetclass:\"Gate\",Label:\"Main\",_GEOM:\"LINESTRING(1 2, 3 4)\"},",
            }, jfl.Skip(1));
        }

        [Fact]
        public void ImportedValuesLandInTheColumnOfTheirFieldType()
        {
            Harness h = new Harness();
            h.Run("Settings.TXT");
            string[] jfl = h.Jfl();

            // Record A changes Width, empties Depth, changes Notes and sets Built; the gate line,
            // jfl[3], only moves one vertex and has no _EDITTED stamp.
            h.Import(jfl[0], jfl[1].Replace("_STYLE:\"255,2,1\",", "_STYLE:\"255,2,1\",_EDITTED:\"2026-12-14 10:00:00\",")
                .Replace("Width:\"1.5\"", "Width:\"2.5\"").Replace("Depth:\"0.25\"", "Depth:\"\"")
                .Replace("old note", "new note").Replace("Built:\"\"", "Built:\"2026-12-01\""),
                jfl[3].Replace("3 4)", "5 6)"));

            string a = "|Fence Survey|Fence|", parentA = "|" + RecordA + "|" + RecordA + "|";
            // Each value takes its field type's column: Width as Dbl, the emptied Depth as NULL,
            // Notes of length 999 as Long, the list field Built as Text and the geometry as Coord.
            // The ReadOnly Notes and the unstamped gate still give rows.
            Assert.Equal(new[]
            {
                "U" + a + "Width" + parentA + "Dbl:2.5|surveyor",
                "U" + a + "Depth" + parentA + "NULL|surveyor",
                "U" + a + "Notes" + parentA + "Long:new note|surveyor",
                "U" + a + "Built" + parentA + "Text:2026-12-01|surveyor",
                "U|Fence Survey|GateCondition|conditiongps|" + Gate + "|" + Gate + "|Coord:LINESTRING(1 2, 5 6)|surveyor",
            }, h.Returns());
        }

        [Fact]
        public void SettingsAndJsonHelpers()
        {
            string line = "{_FOID:\"f1\",name:\"lower\",Name:\"exact\",Width:\"2\"},";
            // An exact-case key wins even when a different-case one comes first; failing that, the
            // first case-insensitive match is used, so NAME finds name; a missing or empty key
            // gives an empty string.
            Assert.Equal("exact", Form1.ExtractJSONfield("Name", line));
            Assert.Equal("lower", Form1.ExtractJSONfield("NAME", line));
            Assert.Equal("", Form1.ExtractJSONfield("Height", line));
            Assert.Equal("", Form1.ExtractJSONfield("", line));
            // Names come back in line order, with keys that differ only in case kept apart.
            Assert.Equal(new[] { "_FOID", "name", "Name", "Width" }, Form1.ExtractJSONFieldNames(line));

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // The file does not exist yet, so this first SetSetting has to create it.
            Form1.SetSetting("Fence", "old", file);
            Form1.SetSetting("Fence-Name", "n", file);
            Form1.SetSetting("Fence", "new", file);
            Form1.SetSetting("Name", "x", file);
            // Setting Fence twice leaves one Fence: entry holding new, and neither Fence-Name nor
            // Name is confused with another key.
            Assert.Equal(1, File.ReadAllText(file).Split(new[] { "Fence:" }, StringSplitOptions.None).Length - 1);
            Assert.Equal("new", Form1.GetSetting("Fence", file));
            Assert.Equal("n", Form1.GetSetting("Fence-Name", file));
        }
    }
}
