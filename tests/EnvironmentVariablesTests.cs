/*
 * Checks the shared helper routines. These cover number parsing that accepts either decimal mark
 * and NA, timestamp strings, version comparison and XML round trips. They also cover sorting of
 * parallel and two-dimensional arrays, binary search over a 2D array's first row, and file and
 * folder helpers. The remainder exercises the string and list extensions, the order of
 * SoftwareVersionType values, and the environment override for registration service addresses.
 */
using System;
using System.IO;
using System.Linq;
using EnvironmentVariables;
using Xunit;

namespace Tests
{
    public class EnvironmentVariablesTests
    {
        [Fact]
        public void NumbersParseWithEitherDecimalSignAndNA()
        {
            double d;
            // A comma counts as a decimal mark, not a thousands separator, so "2,5" is 2.5.
            Assert.True(Util.TrySafeParse("2,5", false, out d));
            Assert.Equal(2.5, d);
            Assert.True(Util.TrySafeParse("2.5", false, out d));
            Assert.Equal(2.5, d);
            // The second argument lets "NA" parse to NaN; "N/A" and other text still fail.
            Assert.True(Util.TrySafeParse("NA", true, out d));
            Assert.True(double.IsNaN(d));
            Assert.False(Util.TrySafeParse("N/A", false, out d));
            Assert.False(Util.TrySafeParse("abc", true, out d));
            Assert.True(double.IsNaN(Util.SafeParse("NaN")));
            Assert.True(Util.IsNA("") && !Util.IsNA("0"));
        }

        [Fact]
        public void TimeStampStringsGoBothWays()
        {
            var time = new DateTime(2024, 3, 5, 14, 7, 9);
            // Stamps are year, month and day, an underscore, then hour, minute and second, each
            // zero-padded; parsing turns them back into the same DateTime, and a dashed date
            // throws FormatException.
            string stamp = Util.getTimeStampString(time);
            Assert.Equal("20240305_140709", stamp);
            Assert.Equal(time, Util.parseDateTimeStampString(stamp));
            Assert.Throws<FormatException>(() => Util.parseDateTimeStampString("2024-03-05"));
            DateTime parsed;
            Assert.True(Util.TrySafeParseDateTime("20240305_140709", out parsed));
            Assert.Equal(time, parsed);
        }

        [Fact]
        public void VersionsCompareByTheirCommonPrefix()
        {
            // Components compare as numbers, so 10 beats 9; "1.2" and "1.2.1" tie because only the
            // parts both versions have are compared.
            Assert.True(Util.VersionCompare("1.10.0", "1.9.5") > 0);
            Assert.True(Util.VersionCompare("1.2", "1.3") < 0);
            Assert.Equal(0, Util.VersionCompare("1.2", "1.2.1"));
        }

        public class Payload { public string Name; public int Count; }

        [Fact]
        public void XmlSerializeAndDeserialize()
        {
            string xml = Util.SerializeToString(new Payload { Name = "a", Count = 3 });
            var back = Util.DeserializeFromString<Payload>(xml);
            Assert.Equal("a", back.Name);
            Assert.Equal(3, back.Count);
            // Malformed XML yields null rather than an exception.
            Assert.Null(Util.DeserializeFromString<Payload>("<broken"));
        }

        [Fact]
        public void MultiSortAndSort2DCarryTheOtherValues()
        {
            int[] keys = { 3, 1, 2 };
            int[] other = { 30, 10, 20 };
            // The second array is reordered in step with the sorted keys; arrays of different
            // lengths throw ArgumentException.
            Util.MultiSort(keys, other);
            Assert.Equal(new[] { 1, 2, 3 }, keys);
            Assert.Equal(new[] { 10, 20, 30 }, other);
            Assert.Throws<ArgumentException>(() => Util.MultiSort(new[] { 1, 2 }, new[] { 1 }));

            // Columns are ordered by the values in the given row. Row 1 holds 1 and 2, already
            // ascending, so nothing moves; by default row 0 holds 5 and 4, so the two columns
            // swap. A row index outside the array returns null.
            var sorted = Util.Sort2D(new double[,] { { 5, 4 }, { 1, 2 } }, 1);
            Assert.Equal(new double[,] { { 5, 4 }, { 1, 2 } }, sorted);
            sorted = Util.Sort2D(new double[,] { { 5, 4 }, { 1, 2 } });
            Assert.Equal(new double[,] { { 4, 5 }, { 2, 1 } }, sorted);
            Assert.Null(Util.Sort2D(new double[,] { { 1 } }, 2));

            // Only row 0, {1, 3, 5}, is searched. As with Array.BinarySearch, a hit returns its
            // index and a miss the complement of its insertion point: 4 would go at 2, giving ~2,
            // and 9 past the end, giving ~3.
            var rows = new float[,] { { 1, 3, 5 }, { 0, 0, 0 } };
            Assert.Equal(new[] { 0, 2, ~2, ~3 }, new float[] { 1, 5, 4, 9 }.Select(v => Util.jaggedBinarySearch(rows, v)));
            Assert.Equal(0, Util.jaggedBinarySearch(new float[,] { { 7 } }, 7));
            Assert.Equal(new[] { 2, ~3 }, new double[] { 5, 9 }.Select(v => Util.jaggedBinarySearch(new double[,] { { 1, 3, 5 } }, v)));
        }

        [Fact]
        public void FileUtilNamesFoldersAndWaits()
        {
            // Each of '/', ':' and '?' becomes '_'.
            Assert.Equal("a_b_c_", FileUtil.toValidFileName("a/b:c?"));
            Assert.Equal("genes", FileUtil.getFileName("/tmp/x/genes.gaf", trimExtension: true));
            Assert.Equal("genes.gaf", FileUtil.getFileName("/tmp/x/genes.gaf", false));

            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "out");
            // With false, a missing folder is only reported; with true, it is created along with
            // its missing parents. An empty path fails.
            Assert.False(FileUtil.checkDestination(dir, false));
            Assert.True(FileUtil.checkDestination(dir, true));
            Assert.True(Directory.Exists(dir));
            Assert.False(FileUtil.checkDestination("", true));

            string file = Path.Combine(dir, "f.txt");
            Assert.Equal(dir, FileUtil.getDirectory(file));
            // A file that does not exist is reported unavailable; once written, it is available.
            Assert.False(FileUtil.waitForFileToGetAvailable(file, 0));
            File.WriteAllText(file, "x");
            Assert.True(FileUtil.waitForFileToGetAvailable(file, 1));
        }

        [Fact]
        public void ExtensionsSplitShuffleAndName()
        {
            // Quotes keep a comma inside one field and are dropped from it; a trailing comma gives
            // an empty last field.
            Assert.Equal(new[] { "a", "b,c", "" }, "a,\"b,c\",".ContextSplit(','));
            var list = new System.Collections.Generic.List<int> { 1, 2, 3, 4, 5 };
            // Shuffle accepts null for its argument; sorting afterwards shows that no element was
            // lost or duplicated.
            list.Shuffle(null);
            list.Sort();
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list);
            Assert.Equal("Academic", SoftwareVersionType.Academic.GetDisplayName());
        }

        [Fact]
        public void VersionOrderShowsDefaultAndAllVersionsToAcademic()
        {
            Assert.True(SoftwareVersionType.Academic >= SoftwareVersionType.DEFAULT_VERSION);
            Assert.True(SoftwareVersionType.Academic >= SoftwareVersionType.AllVersions);
            Assert.True(SoftwareVersionType.AllVersions > SoftwareVersionType.UNKNOWN);
            // UNKNOWN has the value −1.
            Assert.Equal(SoftwareVersionType.UNKNOWN, (SoftwareVersionType)(-1));
            Assert.Equal("E", Util.getVersionLetter(SoftwareVersionType.ENTERPRISE_TEST));
        }

        [Fact]
        public void AddressSettingReplacesTheBuiltInList()
        {
            // A semicolon-separated list in this variable replaces the built-in addresses; without
            // it the built-in list has five entries. The variable is process-wide, so finally
            // clears it even when the assert fails.
            Environment.SetEnvironmentVariable("REG_SERVICE_ADDRESSES", "http://127.0.0.1:1/a;http://127.0.0.1:2/b");
            try
            {
                Assert.Equal(new[] { "http://127.0.0.1:1/a", "http://127.0.0.1:2/b" }, Util.getAvailableRegServiceIPS());
            }
            finally
            {
                Environment.SetEnvironmentVariable("REG_SERVICE_ADDRESSES", null);
            }
            Assert.Equal(5, Util.getAvailableRegServiceIPS().Length);
        }
    }
}
