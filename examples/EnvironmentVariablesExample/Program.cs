using System;
using EnvironmentVariables;

namespace EnvironmentVariablesExample
{
    /// <summary>
    /// Runs a few Util and FileUtil jobs on the values given on the command line:
    /// a number, a version pair and a file path.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string number = args.Length > 0 ? args[0] : "3,75";
            string versionA = args.Length > 1 ? args[1] : "1.10.2";
            string versionB = args.Length > 2 ? args[2] : "1.9";
            string path = args.Length > 3 ? args[3] : "/tmp/results/run: 1?.txt";

            double value;
            bool parsed = Util.TrySafeParse(number, true, out value);
            Console.WriteLine("TrySafeParse(\"" + number + "\") = " + parsed + ", " + value);
            Console.WriteLine("VersionCompare(" + versionA + ", " + versionB + ") = " + Util.VersionCompare(versionA, versionB));
            Console.WriteLine("getTimeStampString(now) = " + Util.getTimeStampString());
            Console.WriteLine("getDirectory = " + FileUtil.getDirectory(path));
            Console.WriteLine("getFileName(trimExtension) = " + FileUtil.getFileName(path, trimExtension: true));
            Console.WriteLine("toValidFileName = " + FileUtil.toValidFileName(FileUtil.getFileName(path, false)));
        }
    }
}
