/*
 * Static helpers shared across the program: culture-tolerant parsing of numbers, booleans and
 * dates, and slicing, copying, converting and sorting of two-row or multi-row float/double arrays
 * through byte offsets. It also covers process, memory and CPU-affinity queries, XML string
 * serialization, version comparison, bit-flag packing and console allocation for a GUI process.
 * The class keeps a little static state: a cached decimal separator, a cached pointer-size result,
 * one failure flag shared by the memory queries, a console-allocated flag and a shared Random. The
 * parse methods depend on getDecimalPointSign and getSystemDecimalPointSign to swap the separator
 * in an input string before parsing it with the current culture. The 2D array helpers assume
 * row-major layout, where row r starts at byte r * GetLength(1) * elementSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Management;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.Win32.SafeHandles;


namespace EnvironmentVariables
{
    /// <summary>
    /// Static-only utility class; every member is static and the static constructor fills the
    /// sequence translation table before first use.
    /// </summary>
    public class Util
    {
        /// <summary>
        /// An em dash padded with two spaces on each side, for joining label parts.
        /// </summary>
        public static readonly string LONGDASH = "  —  ";
        /// <summary>
        /// Maps a nominal sequence string to a replacement; filled once in the static constructor
        /// and read by translateIRTSequence.
        /// </summary>
        private static Dictionary<string,string> irtSequenceTranslator = new Dictionary<string,string>();

        /// <summary>
        /// Cached decimal separator of the current culture; null until the first
        /// getSystemDecimalPointSign call, and not refreshed if the culture changes later.
        /// </summary>
        private static string decimalPointSign = null;
        private static object THREADLOCK = new object();
        /// <summary>
        /// Cached result of isX86; null means not yet computed.
        /// </summary>
        private static bool? x86 = null;

        /// <summary>
        /// Strings treated as "no value" by IsNotDefinedString; unlike the invalid and NAs sets
        /// below, this one also holds the culture-formatted positive and negative infinity.
        /// </summary>
        private static HashSet<string> undefinedStrings = new HashSet<string>(new string[]
        {
            "NA",
            "NaN",
            "N/A",
            "n. def.",
            "",
            float.NaN.ToString(),
            float.PositiveInfinity.ToString(),
            float.NegativeInfinity.ToString()
        });

        /// <summary>
        /// Shared by getFreeRAM and the four process memory getters: the first exception in any of
        /// them sets it, and from then on all five return -1 without trying again.
        /// </summary>
        private static bool PERFORMANCECOUNTERFAILED = false;
       
        /// <summary>
        /// Wraps one row across all arrays passed to MultiSort so that List.Sort can reorder whole
        /// rows together.
        /// </summary>
        private class SortEntry : IComparable<SortEntry>
        {
            private IComparable[] entry;

            public SortEntry(IComparable[] entry)
            {
                this.entry = entry;
            }

            /// <summary>
            /// Orders rows by their first column only; the other columns ride along, and rows with
            /// equal keys may end up in any order because List.Sort is not stable.
            /// </summary>
            public int CompareTo(SortEntry b)
            {
                return entry[0].CompareTo(b.entry[0]);
            }

            public IComparable[] Data { get { return entry; } }
        }


        /// <summary>
        /// Fills the translation table once per AppDomain; keys are matched exactly and are
        /// case-sensitive.
        /// </summary>
        static Util()
        {
            irtSequenceTranslator["LGGNETQVR"] = "LGGNEQVTR";
            irtSequenceTranslator["YILAGVESNK"] = "YILAGVENSK";
            irtSequenceTranslator["TGFIIDPGGVIR"] = "GTFIIDPGGVIR";
            irtSequenceTranslator["GTFIIDPAAIVR"] = "GTFIIDPAAVIR";
            irtSequenceTranslator["AGGSSEPVTGLADK"] = "GAGSSEPVTGLDAK";
            irtSequenceTranslator["TPVISGGPYYER"] = "TPVISGGPYEYR";
            irtSequenceTranslator["VEATFGVDESANK"] = "VEATFGVDESNAK";
            irtSequenceTranslator["TPVITGAPYYER"] = "TPVITGAPYEYR";
            irtSequenceTranslator["GDLDAASYYAPVR"] = "DGLDAASYYAPVR";
            irtSequenceTranslator["DAVTPADFSEWSK"] = "ADVTPADFSEWSK"; 
            irtSequenceTranslator["FLLQFGAQGSPLFK"] = "LFLQFGAQGSPFLK"; 
        }

        /// <summary>
        /// Finds the separator by formatting a known fractional number with the current culture and
        /// checking for a comma, so the result is only "," or ".".
        /// </summary>
        public static string getSystemDecimalPointSign()
        {
           
            

            // The null check sits outside the lock, so two threads may both compute the value;
            // both get the same string, so the race only costs a second formatting call.
            if (decimalPointSign == null)
            {
                lock (THREADLOCK)
                {
                    decimalPointSign =  getDecimalPointSign(9813.138741.ToString());
                }
            }

            return decimalPointSign;
        }
        /// <summary>
        /// Returns the current culture's list separator, for example "," in en-US and ";" in many
        /// European cultures.
        /// </summary>
        public static string getSystemListSeperator()
        {
            return CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }



        /// <summary>
        /// Returns "," if the string contains a comma anywhere, else "."; SafeParse and
        /// TrySafeParse apply it to raw input, where a null string throws NullReferenceException.
        /// </summary>
        private static string getDecimalPointSign(string doubleS)
        {
            if (!doubleS.Contains(","))
                return ".";
            else
                return ",";
        }

        /// <summary>
        /// Maps an edition to one letter; both enterprise values share "E", and any value not
        /// listed here returns an empty string.
        /// </summary>
        public static String getVersionLetter(SoftwareVersionType softwareVersion)
        {



            if (softwareVersion == SoftwareVersionType.ADMIN)
            {
                return "A";
            }

            if (softwareVersion == SoftwareVersionType.ULTIMATE)
            {
                return "U";
            }


            if (softwareVersion == SoftwareVersionType.PROFESSIONAL)
            {
                return "P";
            }


            if (softwareVersion == SoftwareVersionType.HOME)
            {
                return "H";
            }

            if (softwareVersion == SoftwareVersionType.ENTERPRISE || softwareVersion== SoftwareVersionType.ENTERPRISE_TEST)
            {
                return "E";
            }
            if (softwareVersion == SoftwareVersionType.DEMO)
            {
                return "D";
            }

            return "";
        }

        /// <summary>
        /// Normalises a path into a lookup key: "C:\Data\A.txt" becomes "c:/data/a.txt". The
        /// lower-casing uses the current culture, and a null path throws.
        /// </summary>
        public static string toFilePathKey(string path)
        {
            return path.ToLower().Replace("\\", "/");
        }

        /// <summary>
        /// Scales an image to a target width and/or height. When only one is given, the other
        /// follows the aspect ratio. It returns the input instance itself when nothing changes, so
        /// callers cannot assume they own a new Bitmap.
        /// </summary>
        public static Image Resize(Image img, int? width, int? height, InterpolationMode mode = InterpolationMode.HighQualityBicubic, PixelOffsetMode pixelOffset=PixelOffsetMode.Default)
        {
            if (width != null || height != null)
            {
                var originalWidth = img.Width;
                var originalHeight = img.Height;

                // These asserts run only in debug builds; a release build passes zero or negative
                // sizes straight to the Bitmap constructor.
                System.Diagnostics.Debug.Assert(!width.HasValue || width > 0);
                System.Diagnostics.Debug.Assert(width.HasValue || height > 0);
                System.Diagnostics.Debug.Assert(!height.HasValue || height > 0);

                // don't resize:
                if ((width == null || width.Value == originalWidth) && (height == null || height.Value == originalHeight))
                {
                    // Same instance as the input, not a copy.
                    return img;
                }

                // Missing side scaled by the ratio of the given side, truncated: a 200x100 image
                // with width 50 gives h = (int)(100 * 50/200.0) = 25.
                int w = width.HasValue ? width.Value : (int)(originalWidth * (height.Value / (double)originalHeight));
                int h = height.HasValue ? height.Value : (int)(originalHeight * (width.Value / (double)originalWidth));


                // The graphics object is disposed right after drawing; the returned Bitmap belongs
                // to the caller.
                var resized = new Bitmap(w, h);
                var gfx = Graphics.FromImage(resized);
                gfx.InterpolationMode = mode;
                gfx.PixelOffsetMode = pixelOffset;

                gfx.DrawImage(img, 0, 0, w, h);
                gfx.Dispose();

                return resized;
            }
            else
            {
                return img;
            }
        }

        /// <summary>
        /// Reports whether the process runs with 4-byte pointers, meaning a 32-bit process even on
        /// a 64-bit OS. Any other pointer size counts as not x86, and the result is cached after
        /// the first call.
        /// </summary>
        public static bool isX86()
        {
            if (x86 == null)
            { 
                if (IntPtr.Size == 4)
                {
                    x86 = true;
                  
                }
                else if (IntPtr.Size == 8)
                {
                    x86 = false;
                 
                }
                else
                {
                    x86 = false;
                }
            }
            return x86.Value;
        }

        /// <summary>
        /// Returns a new array holding columns start..end of every row. A 2x5 array with start 1
        /// and end 3 gives a 2x3 array, and a null array returns null unchanged.
        /// </summary>
        public static float[,] GetRange(float[,] data, int start, int end)
        {
            int length = (end - start) + 1;
            

            if (data != null)
            {
                float[,] result = new float[data.GetLength(0), length];
              

                for (int i = 0; i < data.GetLength(0); i++)
                {
                    // Row i of the source begins at byte i*cols*4, so the copy starts start*4
                    // bytes later and writes length*4 bytes into row i of the result.
                    Buffer.BlockCopy(data, data.GetLength(1) * i * 4 + start * 4, result, result.GetLength(1) * i * 4, length * 4);

                }
                data = result;


            }
            return data;
        }



        /// <summary>
        /// Lower-cases the whole string, then capitalises the first character of each
        /// space-separated word if it is an ASCII a-z. Multiple spaces are kept because empty words
        /// are joined back with single spaces.
        /// </summary>
        public static string FirstLetterOfWordUpperCase(string s)
        {
            s = s.ToLower();
            // Split on space
            string[] words = s.Split(' ');
            string result = "";
            for (int index = 0; index < words.Length; index++)
            {
                if (words[index].Length > 0 && words[index][0] >= 'a' && words[index][0] <= 'z')
                {
                    char[] a = words[index].ToCharArray();
                    // Subtracting 32 turns an ASCII lower-case letter into its upper-case form
                    // ('a' 97 to 'A' 65); the check above limits this to a-z, so accented letters
                    // stay lower-case.
                    a[0] -= (char)32;
                    words[index] = new string(a);
                }
                result += (index == 0 ? words[index] : (" " + words[index]));

            }

            return result;

        }

        /// <summary>
        /// Shallow copy: keys and values are shared references, and the new dictionary uses the
        /// default comparer for T, not the source's comparer.
        /// </summary>
        public static Dictionary<T,K> CopyDictionary<T,K>(Dictionary<T,K> dic)
        {
            Dictionary<T, K> cpDic = new Dictionary<T, K>();


            foreach (var p in dic)
            {
                cpDic[p.Key] = p.Value;
            }
            return cpDic;
        }

        /// <summary>
        /// The environment variable REG_SERVICE_ADDRESSES (addresses separated by ';'), when set,
        /// replaces the built-in list.
        /// </summary>
        public static string[] getAvailableRegServiceIPS()
        {
            // When set and non-empty, the variable's ';'-separated entries are returned with empty
            // entries dropped, so "a;;b;" yields two entries.
            string configured = Environment.GetEnvironmentVariable("REG_SERVICE_ADDRESSES");
            if (!String.IsNullOrEmpty(configured))
                return configured.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Fallback list of five service endpoints, tried in whatever order the caller chooses.
            return new string[]{
                @"http://updates.registration.example:80/RegistrationService/TELVOTRORegistrationService.svc?wsdl",
                @"http://192.168.100.16:54942/RegistrationService/TELVOTRORegistrationService.svc?wsdl",
                   @"http://203.0.113.10:80/RegistrationService/TELVOTRORegistrationService.svc?wsdl",
                     @"http://vpn.registration.example:54942/RegistrationService/TELVOTRORegistrationService.svc?wsdl",
                    @"http://203.0.113.11:80/RegistrationService/TELVOTRORegistrationService.svc?wsdl"};
        }

        /// <summary>
        /// Enum.GetValues returns values sorted by their underlying value, so this gives the
        /// numerically largest member. It throws if T is not an enum, and would fail on an enum
        /// with no members.
        /// </summary>
        public static T getLastEnumEntry<T>()
        {
            T[] values = (T[])Enum.GetValues(typeof(T));
            return values[values.Length - 1];

        }

        /// <summary>
        /// Picks the largest unit in which the value is still at least one factor. For example,
        /// 125000 ms becomes 125 s, then 2.0833 m, and stops there, giving "2.08m". Rounding and
        /// number formatting use the current culture.
        /// </summary>
        public static string getDynamicElapsedTimeString(double miliseconds, int decimals = 2)
        {

            double value = miliseconds;
            
            //For milliseconds to seconds, seconds to minutes, minutes to hours,
            double[] factors = { 1000, 60, 60, 60 };
            string[] names = { "ms", "s", "m", "h" };

            int num = 0;
            // The loop stops at hours, so 500 hours prints as "500h". A value exactly equal to a
            // factor stays in the smaller unit because the test is strictly greater.
            while (value > factors[num] && num < names.Length - 1)
            {
                value = value / factors[num];
                num++;
            }

            return Math.Round(value, decimals).ToString() + names[num];


        }

        /// <summary>
        /// Copies columns start..end of one row. A negative start becomes 0 and a negative end
        /// means the last column, so the defaults return the whole row.
        /// </summary>
        public static float[] extractDimension(float[,] data, int dimension, int start =-1, int end=-1)
        {
            

            start = Math.Max(0,start);
            end = end < 0 ? data.GetLength(1)-1 : end;
            int length = (end - start) + 1;
            float[] result = new float[length];

            // The byte offset of row 'dimension' is dimension*cols*4; start*4 then moves to the
            // first wanted column.
            Buffer.BlockCopy(data, dimension * data.GetLength(1) * 4 + start * 4, result, 0, length * 4);

            return result;

        }

        /// <summary>
        /// Stacks two equal-length arrays as rows 0 and 1 of a new 2 x n array, which is the layout
        /// expected by Sort2D and jaggedBinarySearch.
        /// </summary>
        public static T[,] To2DArray<T>(T[] left, T[] right)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (right == null)
                throw new ArgumentNullException("right");
            if (left.Length != right.Length)
                throw new ArgumentException("input arrays should have the same length");

            T[,] result = new T[2, left.Length];
            for (int i = 0; i < left.Length; i++)
            {
                result[0, i] = left[i];
                result[1, i] = right[i];
            }
            return result;
        }


        /// <summary>
        /// Removes processors from the current process's affinity mask by AND-ing it with a
        /// constant that clears bit 1 and bit 63; bits that are already clear stay clear.
        /// </summary>
        public static void detachOneProcessor()
        {
            Process proc = Process.GetCurrentProcess();

            Int64 mask = (Int64)proc.ProcessorAffinity;
            mask &= 0x7ffffffffffffffd;


            proc.ProcessorAffinity = (IntPtr)mask;
        }

        /// <summary>
        /// Returns the mapped sequence when the exact string is a key, else the input unchanged; a
        /// null argument makes ContainsKey throw.
        /// </summary>
        public static string translateIRTSequence(string nominal)
        {
            if (irtSequenceTranslator.ContainsKey(nominal))
            {
                return irtSequenceTranslator[nominal];
            }
            else
            {
                return nominal;
            }
        }

        /// <summary>
        /// Converts each element with its own ToString; a null element throws
        /// NullReferenceException.
        /// </summary>
        public static string[] ArrayToString<T>(T[] array)
        {
            string[] retVal = new string[array.Length];
            for (int i = 0; i < array.Length; ++i)
            {
                retVal[i] = array[i].ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Double counterpart of extractDimension above, with 8-byte elements in the offset
        /// arithmetic.
        /// </summary>
        public static double[] extractDimension(double[,] data, int dimension, int start = -1, int end = -1)
        {


            start = Math.Max(0, start);
            end = end < 0 ? data.GetLength(1) - 1 : end;
            int length = (end - start) + 1;
            double[] result = new double[length];

            Buffer.BlockCopy(data, dimension * data.GetLength(1) * 8 + start * 8, result, 0, length * 8);

            return result;

        }

        /// <summary>
        /// Widens [startIndex, endIndex] by buffer on both sides and clamps to the column range.
        /// Any exception, such as a null trace or a range that ends before it starts, makes it
        /// return null.
        /// </summary>
        public static float[] getIntensities(float[,] trace, int startIndex, int endIndex, int buffer = 0)
        {
            try
            {
            startIndex = Math.Max(0, startIndex - buffer);
            endIndex = Math.Min(trace.GetLength(1) - 1, endIndex + buffer);
            float[] result = new float[endIndex - startIndex + 1];

            // The source offset is (cols + startIndex)*4 bytes, one full row plus startIndex, so
            // the values come from row 1 of the trace.
            Buffer.BlockCopy(trace, (trace.GetLength(1) + startIndex) * 4, result, 0, result.Length * 4);

            return result;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against undefinedStrings; the empty string counts as
        /// undefined.
        /// </summary>
        public static bool IsNotDefinedString(string s)
        {
            return undefinedStrings.Contains(s);
        }

        /// <summary>
        /// Arrays are sorted, using the first array as key table and rearranging all others
        /// according to it.
        /// The first array MUST implement IComparable!!
        /// All submitted arrays must be of equal length!!
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        public static void MultiSort<T>(params T[][] data) where T : IComparable
        {

            // Length of the key array; every other array is checked against it while rows are
            // gathered, so a mismatch throws before any array has been changed.
            int n = data[0].Length;

            List<SortEntry> entries = new List<SortEntry>();

            for (int i = 0; i < data[0].Length; i++)
            {
                IComparable[] row = new IComparable[data.Length];

                for (int ix = 0; ix < data.Length; ix++)
                {
                    if (data[ix].Length != n)
                        throw new ArgumentException("All submitted arrays must be of equal length");
                    row[ix] = data[ix][i];
                }


                entries.Add(new SortEntry(row));
            }

            // Sorts rows by the first array's values; a null key throws during the comparison.
            entries.Sort();


            int h = 0;
            foreach (SortEntry entry in entries)
            {
                for (int g = 0; g < entry.Data.Length; g++)
                {
                    // Writes each sorted row back into position h of every array, so the arrays
                    // passed in are rearranged in place rather than copied.
                    data[g][h] = (T)entry.Data[g];
                }

                h++;
            }
        }

        /// <summary>
        /// Win32 imports used only by AllocateConsole to attach to or create a console and fetch
        /// its standard output handle.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        static extern Boolean AttachConsole(Int32 dwProcessId);
        const Int32 STD_OUTPUT_HANDLE = -11;
        static private bool console_allocated = false;
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out Int32 lpdwProcessId);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern IntPtr GetStdHandle(Int32 nStdHandle);
        [DllImport("kernel32.dll")]
        static extern void SetStdHandle(Int32 nStdHandle, IntPtr handle);
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern Int32 AllocConsole();

        /// <summary>
        /// Hands a fixed help URL to the shell, which opens it in the default browser.
        /// </summary>
        public static void CallHelp()
        {
            System.Diagnostics.Process.Start("https://help.support.example/help_center");
        }

        /// <summary>
        /// Sorts a two-row array by the chosen row and keeps each pair of column values together.
        /// For example, rows {3,1,2} / {30,10,20} sorted by row 0 become {1,2,3} / {10,20,30}. It
        /// returns a new array and returns null for a sortDimension outside 0..1.
        /// </summary>
        public static double[,] Sort2D(double[,] array, int sortDimension = 0)
        {
            if (sortDimension >= 0 && sortDimension <= 1)
            {
                double[] sK = new double[array.GetLength(1)];
                double[] sD = new double[array.GetLength(1)];

                // Row sortDimension becomes the key array and the other row the item array; rows
                // beyond index 1 are not read and are not part of the result.
                Buffer.BlockCopy(array, sortDimension * sK.Length * 8, sK, 0, sK.Length * 8);
                Buffer.BlockCopy(array, (sortDimension == 0 ? 1 : 0) * sK.Length * 8, sD, 0, sD.Length * 8);

                // Array.Sort(keys, items) reorders the items array with the same moves as the
                // keys.
                Array.Sort(sK, sD);
                double[,] result = new double[2, sK.Length];

                Buffer.BlockCopy(sK, 0, result, sortDimension * sK.Length * 8, sK.Length * 8);
                Buffer.BlockCopy(sD, 0, result, (sortDimension == 0 ? 1 : 0) * sD.Length * 8, sK.Length * 8);

                return result;

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Counts processes named after the entry assembly's file, including this one. It
        /// optionally adds the ".vshost" variant of that name used by the Visual Studio hosting
        /// process.
        /// </summary>
        public static int getRunningInstances(bool includeVSHOST = true)
        {
            string processName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);

            int num = 0;

            num+=Process.GetProcessesByName(processName).Count();


            if (includeVSHOST)
            {
                
                processName = processName + ".vshost";

                num += Process.GetProcessesByName(processName).Count();
            }

            return num;
        }

        /// <summary>
        /// Collects the IDs of processes named after the entry assembly or its ".vshost" variant;
        /// with the default argument the caller's own ID is removed.
        /// </summary>
        public static HashSet<int> getAllRunnintInstancesProcessIds(bool excludeThisInstance = true)
        {
            string processName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);

            List<Process> allPs = new List<Process>();
            allPs.AddRange(Process.GetProcessesByName(processName));
            processName = processName + ".vshost";
            allPs.AddRange(Process.GetProcessesByName(processName));

            HashSet<int> ids = new HashSet<int>(allPs.Select(x=>x.Id));
            if (excludeThisInstance)
                ids.Remove(Process.GetCurrentProcess().Id);

            return ids;
        }


      

        /// <summary>
        /// Pads the absolute value with zeros, then puts the sign in front: -5 with minLength 3
        /// gives "-005". int.MinValue makes Math.Abs throw OverflowException.
        /// </summary>
        public static string printIntWithLeadingZeros(int value, int minLength)
        {
            string s = Math.Abs(value).ToString();

            while(s.Length<minLength)
                s = "0" + s;

            if (value < 0)
                s = "-" + s;

            return s;
        
        }


        /// <summary>
        /// Chooses precision by magnitude. 12.3456 gives "12.35", 0.012345 gives "0.0123", and
        /// 0.0001 gives "1.000e-004". Exactly 1 falls to the middle branch because the first test
        /// is strictly greater.
        /// </summary>
        public static string autoDoubleToString(double d)
        {
            if (Math.Abs(d) > 1)
            {
                return string.Format("{0:0.##}", d);
            }
            else if (Math.Abs(d) > 0.001)
            {
                return string.Format("{0:0.####}", d);
            }
            else
            {

                // Scientific notation with three fraction digits; zero lands here as well.
                return d.ToString("e3");
            }

        }
         
        public static int getNumberOfProcessors()
        {
            return Environment.ProcessorCount;
        }
        /// <summary>
        /// Get amount of free physical RAM on the system in MiB.
        /// </summary>
        /// <returns></returns>
        public static double getFreeRAM()
        {
            // Reads the system-wide "Available MBytes" counter. Any failure sets the shared flag,
            // and this call and later calls return -1.
            if (!PERFORMANCECOUNTERFAILED)
            {
                try
                {
                    using (PerformanceCounter ramCounter = new PerformanceCounter("Memory", "Available MBytes"))
                        return ramCounter.NextValue();
                }
                catch
                {
                    PERFORMANCECOUNTERFAILED = true;
                }
            }
            return -1;

        }

        /// <summary>
        /// Reports the process's private memory size, converted from bytes to MiB.
        /// </summary>
        public static double getWorkingSetMemory()
        {
            if (!PERFORMANCECOUNTERFAILED)
            {

            try
            {
            return Process.GetCurrentProcess().PrivateMemorySize64 / 1024.0 / 1024.0;
            }
            catch
            {
                PERFORMANCECOUNTERFAILED = true;
            }
            }
            return -1;
        }


        /// <summary>
        /// Peak working set of this process in MiB, or -1 once the shared failure flag is set.
        /// </summary>
        public static double getPeakWorkingSetMemory()
        {
            if (!PERFORMANCECOUNTERFAILED)
            {

                try
                {
                    return Process.GetCurrentProcess().PeakWorkingSet64 / 1024.0 / 1024.0; //working set is memory allocated by windows for .NET app. To distinguish from GC memory.
                }
                catch
                {
                    PERFORMANCECOUNTERFAILED = true;
                }
            }
            return -1;
        }

        /// <summary>
        /// Peak virtual memory of this process in MiB, or -1 once the shared failure flag is set.
        /// </summary>
        public static double getPeakVirtualMemory()
        {
            if (!PERFORMANCECOUNTERFAILED)
            {

                try
                {
                    return Process.GetCurrentProcess().PeakVirtualMemorySize64 / 1024.0 / 1024.0;
                }
                catch
                {
                    PERFORMANCECOUNTERFAILED = true;
                }
            }
            return -1;
        }

        /// <summary>
        /// Current virtual memory of this process in MiB, or -1 once the shared failure flag is
        /// set.
        /// </summary>
        public static double getVirtualMemory()
        {
            if (!PERFORMANCECOUNTERFAILED)
            {

                try
                {
                    return Process.GetCurrentProcess().VirtualMemorySize64 / 1024.0 / 1024.0;
                }
                catch
                {
                    PERFORMANCECOUNTERFAILED = true;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only 32-bit processes are checked; a 64-bit process returns false no matter how much
        /// memory it uses.
        /// </summary>
        public static bool isMemoryRunningLow()
        {
            if (isX86())
            {
                double w = getWorkingSetMemory();
                // The threshold is 1200 MiB of private memory as reported by getWorkingSetMemory;
                // the -1 failure value fails both tests and yields false.
                return w >= 1200 && w > 0;
            }
            return false;

        }


        /// <summary>
        /// Returns a fixed opaque colour with RGB 193, 2, 43.
        /// </summary>
        public static System.Drawing.Color getTELVOTRO_Red()
        {
            return System.Drawing.Color.FromArgb(193,2, 43);
        }

        public static String getTimeStampString()
        {
            return getTimeStampString(DateTime.Now);
        }

        /// <summary>
        /// Sortable stamp such as "20240131_154502" for 31 Jan 2024 15:45:02;
        /// parseDateTimeStampString reverses it.
        /// </summary>
        public static String getTimeStampString(DateTime time)
        {
            return time.ToString("yyyyMMdd_HHmmss");
        }

        /// <summary>
        /// Accepts only the exact yyyyMMdd_HHmmss form and throws FormatException on anything else.
        /// </summary>
        public static DateTime parseDateTimeStampString(String s)
        {
            CultureInfo provider = new CultureInfo("en-US");
            return DateTime.ParseExact(s, "yyyyMMdd_HHmmss", provider);
        }

        /// <summary>
        /// tries to parse thje given string s as a datetime.
        /// tries the system default formats and then yyyyMMdd_HHmmss and further fixed ones.
        /// 
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public static bool TrySafeParseDateTime(string datetime, out DateTime date)
        {

            // The en-US provider applies only to the exact formats; the first TryParse below uses
            // the current culture.
            CultureInfo provider = new CultureInfo("en-US");
            string[] formats = getPossibleDateTimeFormats();

            date = new DateTime();

            // The current culture's general parse gets the first try, so an ambiguous string like
            // "01/02/2024" is read with the local day/month order before any fixed format is
            // considered.
            bool success = DateTime.TryParse(datetime, out date);

            // Tries each format in order and stops at the first that succeeds; on total failure,
            // date holds DateTime's default value.
            for (int i = 0; i < formats.Length && !success; i++)
            {
                success = DateTime.TryParseExact(datetime, formats[i], provider, DateTimeStyles.None, out date);
            }

            return success;
        }


        /// <summary>
        /// Single-letter entries are .NET standard format specifiers, resolved with the en-US
        /// patterns by the caller's provider.
        /// </summary>
        static string[] getPossibleDateTimeFormats()
        {
            return new string[]{"yyyyMMdd_HHmmss", //default for logfiles
                                "d","D","f","F","g","G","m","o","R","s","t","T","u","U","y", // us
                                "dd.MM.yyyy HH:mm:ss","dd/MM/yyyy HH:mm:ss","M/d/yyyy h:m:s tt"};
        }
        /// <summary>
        /// Used by IsNA: like NAs, but it also holds the empty string and uses float.NaN's text.
        /// </summary>
        static HashSet<string> invalid = new HashSet<string>(new string[]
        {
            "NA",
            "NaN",
            "N/A",
            "n. def.",
            "",
            float.NaN.ToString()
        });

        /// <summary>
        /// Used by the SafeParse family: NA markers that parse to NaN; the empty string is not in
        /// the set and falls through to number parsing.
        /// </summary>
        static HashSet<string> NAs = new HashSet<string>(new string[]
        {
            "NA",
            "NaN",
            "N/A",
            "n. def.",
            double.NaN.ToString()
        });

        /// <summary>
        /// True for null, the empty string or any marker in invalid; the match is exact and
        /// case-sensitive, so "na" is not NA.
        /// </summary>
        public static bool IsNA(string value)
        {
            if (value == null || invalid.Contains(value))
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// NA markers become NaN. Otherwise the input's separator is swapped for the system one
        /// before double.Parse, so "1,5" parses as 1.5 on a system using "." and "1.5" parses as
        /// 1.5 on one using ",". Invalid text throws FormatException.
        /// </summary>
        public static double SafeParse(string v)
        {
            if (NAs.Contains(v))
                return double.NaN;
            // A string with no comma is treated as using "."; on a "," system "1.5" is rewritten
            // to "1,5" before parsing.
            var s = getDecimalPointSign(v);
            var sys = getSystemDecimalPointSign();
            if (s != sys)
            {
                v = v.Replace(s, sys);

            }
            return double.Parse(v);
        }

        /// <summary>
        /// Accepts anything bool.TryParse accepts, such as "True" or "false", plus the integers 0
        /// and 1; "2" or "yes" return false with b left false.
        /// </summary>
        public static bool TryParseBool(string v, out bool b)
        {

            if (bool.TryParse(v, out b))
                return true;
            else
            {
                int i;
                // Only 0 and 1 map to a value; other integers fall through to the failure branch.
                if (int.TryParse(v, out i) && i >= 0 && i <= 1)
                {
                    b = i == 1;
                }
                else
                {

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like SafeParse but without exceptions. An NA marker sets result to NaN and returns
        /// setNaAsTrue, which lets callers decide whether "NA" counts as a successful parse.
        /// </summary>
        public static bool TrySafeParse(string v, bool setNaAsTrue, out double result)
        {
            if (NAs.Contains(v))
            {
                result = double.NaN;
                // The return value reflects the caller's choice, while result is NaN in both
                // cases.
                return setNaAsTrue;
            }

            var s = getDecimalPointSign(v);
            var sys = getSystemDecimalPointSign();

            if (s != sys)
            {
                v = v.Replace(s, sys);

            }
            return double.TryParse(v, out result);
        }

        /// <summary>
        /// Float overload with the same NA and separator handling as the double version above.
        /// </summary>
        public static bool TrySafeParse(string v, bool setNaAsTrue, out float result)
        {
            if (NAs.Contains(v))
            {
                result = float.NaN;
                return setNaAsTrue;
            }

            var s = getDecimalPointSign(v);
            var sys = getSystemDecimalPointSign();

            if (s != sys)
            {
                v = v.Replace(s, sys);

            }
            return float.TryParse(v, out result);
        }

        /// <summary>
        /// Narrows each value to float. A minValue clamps from below, so input {-2.5, 3} with
        /// minValue 0 gives {0, 3}. Null input returns null.
        /// </summary>
        public static float[] convertDoublesToFloats(double[] input, float? minValue=null)
        {
            if (input == null)
                return null;
            float[] output = new float[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                output[i] = minValue.HasValue ? Math.Max((float)input[i], minValue.Value) : (float)input[i];
            }

            return output;
        }

        /// <summary>
        /// Joins the set with sep in the set's enumeration order, which HashSet does not define.
        /// The result is interned so repeated joins share one string instance, and an empty set
        /// gives the marker "NA".
        /// </summary>
        public static string SetToString(HashSet<string> set, string sep = "|")
        {
            if (set.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                string lb = "";
                foreach (string s in set)
                {
                    sb.Append(lb+s);
                    lb = sep;
                }

                
                return string.Intern(sb.ToString());
            }
            else
            {
                return "NA";
            }
        }

        /// <summary>
        /// Deep copy of a float matrix of any shape through one block copy of data.Length*4 bytes;
        /// null returns null.
        /// </summary>
        public static float[,] copyData(float[,] data)
        {
            if (data != null)
            {
                float[,] newData = new float[data.GetLength(0), data.GetLength(1)];
                Buffer.BlockCopy(data, 0, newData, 0, data.Length * 4);
                return newData;
            }
            return null;
        }

        public static double[] convertFloatsToDoubles(float[] input)
        {
            if (input == null)
                return null;

            double[] output = new double[input.Length];

            for (int i = 0; i < input.Length; i++)
            {
                output[i] = input[i];
            }

            return output;
        }

        /// <summary>
        /// Widens every element to double, keeping the shape; null returns null.
        /// </summary>
        public static double[,] convertFloatsToDoubles(float[,] input)
        {
            if (input == null)
                return null;

            double[,] output = new double[input.GetLength(0),input.GetLength(1)];

            for(int j = 0; j < input.GetLength(0); j++)
            for (int i = 0; i < input.GetLength(1); i++)
            {
                output[j, i] = input[j, i];
            }
            return output;
        }

        /// <summary>
        /// Narrows every element to float, keeping the shape; values beyond float range become
        /// infinity.
        /// </summary>
        public static float[,] convertDoublesToFloats(double[,] input)
        {
            if (input == null)
                return null;

            float[,] output = new float[input.GetLength(0), input.GetLength(1)];

            for (int j = 0; j < input.GetLength(0); j++)
                for (int i = 0; i < input.GetLength(1); i++)
                {
                    output[j, i] = (float)input[j, i];
                }
            return output;
        }

        /// <summary>
        /// Binary search along one row of a matrix, which must be sorted ascending. It returns the
        /// column index of a match, or the bitwise complement of the insertion point. For row
        /// {1,3,5} and value 4, mid 1 moves left to 2, mid 2 moves right to 1, the loop ends, and
        /// ~2 = -3 is returned.
        /// </summary>
        public static int jaggedBinarySearch(float[,] spec, float value, int searchDimension = 0)
        {
            int left = 0;
            int right = spec.GetLength(1) - 1;
            int mid = 0;
            float comp = 0; bool found = false;

            while (left <= right)
            {

                mid = (left + right) >> 1;
                comp = spec[searchDimension, mid];
                if (comp < value) left = mid + 1;
                else if (comp > value) right = mid - 1;
                else
                {
                    left = mid; found = true; break;
                }
            }
            // A negative result tells the caller there is no match; ~result gives the index where
            // the value would be inserted.
            if (!found) left = ~left;
            return left;
        }

        /// <summary>
        /// Double overload of the row binary search, with the same return convention.
        /// </summary>
        public static int jaggedBinarySearch(double[,] spec, double value, int searchDimension = 0)
        {
            int left = 0;
            int right = spec.GetLength(1) - 1;
            int mid = 0;
            double comp = 0; bool found = false;

            while (left <= right)
            {

                mid = (left + right) >> 1;
                comp = spec[searchDimension, mid];
                if (comp < value) left = mid + 1;
                else if (comp > value) right = mid - 1;
                else
                {
                    left = mid; found = true; break;
                }
            }
            if (!found) left = ~left;
            return left;
        }

        /// <summary>
        /// XML-serialises using the object's runtime type rather than the declared type; a null
        /// object throws at GetType.
        /// </summary>
        public static string SerializeToString(object obj)
        {
            var xmlserializer = new XmlSerializer(obj.GetType());
            var stringWriter = new StringWriter();
            xmlserializer.Serialize(stringWriter, obj);
            var rawXML = stringWriter.ToString();

            stringWriter.Close();
            return rawXML;

        }

        /// <summary>
        /// Cuts the string into consecutive chunks of partLength with a shorter tail: "abcdefg"
        /// with 3 gives "abc","def","g". A string no longer than partLength comes back as a single
        /// element.
        /// </summary>
        public static string[] SplitStringToEqualParts(string str, int partLength)
        {
            if (str.Length <= partLength)
                return new string[] { str };

            List<string> parts = new List<string>();

            

            // Each pass takes up to partLength characters off the front until nothing remains.
            while (!string.IsNullOrEmpty(str))
            {
                int len = Math.Min(partLength, str.Length);
                parts.Add(str.Substring(0, len));

                str = str.Substring(len);
            }

            return parts.ToArray();

        }

        /// <summary>
        /// Inverse of SerializeToString for a known type. Malformed input is written to the console
        /// and yields default(T), which is null for reference types, rather than an exception.
        /// </summary>
        public static T DeserializeFromString<T>(string s)
        {
            var xmlserializer = new XmlSerializer(typeof(T));
            StringReader sr = new StringReader(s);
            try
            {
                return (T)xmlserializer.Deserialize(sr);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);                 
            }

            return default(T);
        }

        /// <summary>
        /// Returns the MAC address of the first WMI network adapter configuration that reports one,
        /// with colons removed, or an empty string if none is found or WMI throws.
        /// </summary>
        public static string getMACAddress()
        {
            string macAddresses = "";

            try
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();

                // Adapters come in whatever order WMI enumerates them; the loop stops at the first
                // non-empty address.
                foreach (ManagementObject mo in moc)
                {
                    if (mo != null && mo["MacAddress"]!=null)
                    {
                        macAddresses = mo["MacAddress"].ToString().Replace(":", "");

                        if (!String.IsNullOrEmpty(macAddresses))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                macAddresses = "";
            }

           

            return macAddresses;
        }


        /// <summary>
        /// Applies each pair of replacements in order to the output of the previous one, so chained
        /// pairs cascade: "a"-&gt;"b" then "b"-&gt;"c" turns "a" into "c". Null or unequal-length
        /// arrays throw ArgumentException.
        /// </summary>
        public static string multiStringReplacemant(string original, string[] toReplace, string[] replaceWidth)
        {
            string result = original;

            if (toReplace != null && replaceWidth != null && toReplace.Length == replaceWidth.Length)
            {

                for (int i = 0; i < toReplace.Length; i++)
                {
                    result = result.Replace(toReplace[i], replaceWidth[i]);
                }
                return result;

            }
            else
                throw new ArgumentException("toReplace and replaceWidth must be not null and of the same length!");
        }

        /// <summary>
        /// Global switch that lets callers turn off FlushFullGC unless it is forced.
        /// </summary>
        public static bool AllowGCFlush = true;

        /// <summary>
        /// Forces a blocking full collection when allowed or forced; compactLOH additionally asks
        /// the runtime to compact the large object heap once.
        /// </summary>
        public static void FlushFullGC(bool force = false, bool compactLOH = false)
        {
            if (AllowGCFlush | force)
            {
                if (compactLOH)
                {
                    // CompactOnce affects the next blocking full collection and then reverts to
                    // the default mode by itself.
                    System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
                }

                // Collect, wait for finalizers, then collect again, so that objects released by
                // finalizers are reclaimed in the second pass.
                GC.Collect(2);
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForFullGCComplete();
            }
        }



        /// <summary>
        /// Sets or clears bit 'position' (0..7) of a byte passed by ref: setting bit 3 on
        /// 0b00000001 gives 0b00001001.
        /// </summary>
        public static void setBSP1Flag(bool value, int position, ref byte boolSet)
        {
            byte t1 = (byte)(1 << position);

            if (value)
            {
                boolSet = (byte)(boolSet | t1);        // set the flag
            }
            else
            {
                // The complement has every bit set except the target, so the AND clears only that
                // one bit.
                t1 = (byte)~t1;        // compliment of position numbers... ~t1
                boolSet = (byte)(boolSet & t1);   // unset the flag
            }
        }

        /// <summary>
        /// Builds an identifier by concatenating the WMI volume serial number, the drive type name
        /// and the volume label of the given drive letter; a missing drive makes the WMI lookup
        /// throw.
        /// </summary>
        public static string getDriveID(char driveLetter)
        {
            DriveInfo drive = new DriveInfo(driveLetter.ToString());
            // Only the first character of the DriveInfo name is used, so "c" and "C" produce the
            // same query.
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive.Name[0].ToString() + ":\"");
            disk.Get();
            return disk["VolumeSerialNumber"].ToString() + drive.DriveType.ToString() + drive.VolumeLabel;
        }

        /// <summary>
        /// True if bit 'position' of the byte is set.
        /// </summary>
        public static bool getBSP1Flag(int position, byte boolSet)
        {
            int retVal = (boolSet) & (1 << position);
            return retVal != 0;
        }

        /// <summary>
        /// 64-bit version of the byte setter above; positions 0..63 each address one bit.
        /// </summary>
        public static void setBSP1Flag(bool value, int position, ref ulong boolSet)
        {
            ulong t1 = (ulong)1 << position;
            if (value)
            {
                boolSet = boolSet | t1;        // set the flag
            }
            else
            {
                t1 = ~t1; // compliment of position numbers... ~t1 
                boolSet = boolSet & t1;   // unset the flag
            }
        }

        /// <summary>
        /// The shift count of a long is taken modulo 64, so position 64 tests bit 0 again.
        /// </summary>
        public static bool getBSP1Flag(int position, ulong boolSet)
        {
            return (((long)boolSet) & (1L << position)) != 0;
        }

        /// <summary>
        /// Index i of the array becomes bit i of the affinity mask, with true meaning the process
        /// may run on processor i; an all-false array gives mask 0, which setCPUAffinity ignores.
        /// </summary>
        public static void setCPUAffinity(bool[] cpusToUse)
        {
            ulong n = 0;
            for (int i = 0; i < cpusToUse.Length; i++)
            {
                setBSP1Flag(cpusToUse[i], i, ref n);
            }
            setCPUAffinity(n);

        }

        /// <summary>
        /// One entry per logical processor, read from the current affinity mask; entries beyond the
        /// processor count are not reported.
        /// </summary>
        public static bool[] getCurrentlyAssignedCPUs()
        {
            bool[] ret = new bool[getNumberOfProcessors()];

            ulong curAff = (ulong)(Process.GetCurrentProcess().ProcessorAffinity.ToInt64());

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = getBSP1Flag(i, curAff);

            }

            return ret;
        }

        /// <summary>
        /// A zero mask is skipped. Any error from the affinity setter, such as a bit for a
        /// processor that does not exist, is swallowed and leaves the affinity unchanged.
        /// </summary>
        public static void setCPUAffinity(ulong cpuBitMask)
        {
            if (cpuBitMask != 0)
            {
                try
                {
                      
                    Process.GetCurrentProcess().ProcessorAffinity = (IntPtr)cpuBitMask;
                }
                catch 
                {
                   
                }
            }

        }

        /// <summary>
        /// Shortens a label to its last or first 'length' characters and adds "..." on the cut
        /// side: "abcdefgh" with length 3 gives "...fgh" or "abc...". The result is length+3
        /// characters long, and a length of 0 or less leaves the label as it is.
        /// </summary>
        public static string TrimLabel(string label, bool trimFront, int length)
        {
            if (label.Length > length && length > 0)
            {
                if (trimFront)
                {
                    label = "..." + label.Substring(label.Length - length);
                }
                else // Trim end
                {
                    label = label.Substring(0, length) + "...";
                }
            }

            return label;
        }



        public static void Swap<T>(ref T a, ref T b)
        {
            T v = a;
            a = b;
            b = v;
        }


        /// <summary>
        /// Parses text into a boxed value of the requested type, or returns null when parsing fails
        /// or the type is not handled. Only double goes through the separator-swapping
        /// TrySafeParse; the other numeric types use the current culture directly.
        /// </summary>
        public static object validateType(Type myType, string val)
        {
            object valObj = null;

            if (myType == typeof(Double))
            {
                double parsedVal;
                // NA markers count as success here, so "NaN" or "N/A" yields a boxed double.NaN
                // instead of null.
                if (Util.TrySafeParse(val, true, out parsedVal))
                    valObj = parsedVal;

            }
            else if (myType == typeof(Int32))
            {
                int parsedVal;
                if (Int32.TryParse(val, out parsedVal))
                    valObj = parsedVal;
            }
            else if (myType == typeof(float))
            {
                float parsedVal;
                if (float.TryParse(val, out parsedVal))
                    valObj = parsedVal;
            }
            else if (myType == typeof(long))
            {
                long parsedVal;
                if (long.TryParse(val, out parsedVal))
                    valObj = parsedVal;
            }
            else if (myType == typeof(bool))
            {
                bool parsedVal;
                if (bool.TryParse(val, out parsedVal))
                    valObj = parsedVal;
            }
            else if (myType == typeof(string))
            {
                valObj = val;
            }
            else if (myType.IsEnum)
            {
                // Matches enum member names exactly and case-sensitively; if several values share
                // the name, the last one enumerated wins.
                foreach (var o in Enum.GetValues(myType))
                {
                    if (o.ToString().Equals(val))
                        valObj = o;
                }
            }

            return valObj;
        }

        /// <summary>
        /// Compares numeric segments pairwise and returns the first non-zero CompareTo result. Only
        /// the shared prefix is compared, so "1.2" and "1.2.3" compare equal (0), while "1.10"
        /// beats "1.9".
        /// </summary>
        public static int VersionCompare(string versionA, string versionB)
        {
            int[] numbersVerA = ParseVersion(versionA);
            int[] numbersVerB = ParseVersion(versionB);

            int isBigger = 0;
            for (int i = 0; i < numbersVerA.Length && i < numbersVerB.Length && isBigger == 0; i++)
            {
                isBigger = numbersVerA[i].CompareTo(numbersVerB[i]);
            }



            return isBigger;
        }

        /// <summary>
        /// Splits on '.' and keeps the segments that parse as int, so "1.x.3" becomes {1, 3} and
        /// later segments shift position.
        /// </summary>
        public static int[] ParseVersion(string version)
        {
            string[] numbers = version.Split('.');
            List<int> classicNumbers = new List<int>();
            for (int i = 0; i < numbers.Length; i++)
            {
                int newNumber = 0;
                if (int.TryParse(numbers[i], out newNumber))
                {
                    classicNumbers.Add(newNumber);
                }
            }
            return classicNumbers.ToArray();
        }
        /// <summary>
        /// Prepends fillCaracter until the string reaches at least 'length'. A multi-character fill
        /// can overshoot: "7" with length 4 and "00" gives "00007".
        /// </summary>
        public static string fillString(string s, int length, string fillCaracter = "0")
        {
            while (s.Length < length)
            {
                s = fillCaracter + s;
            }
            return s;
        }

        private static Random random = new Random();
        /// <summary>
        /// Builds digits/2 random bytes as two upper-case hex characters each, plus one extra
        /// nibble when digits is odd. For example, 5 gives 4 characters from 2 bytes plus 1 more.
        /// </summary>
        public static string generateRandomHexNumber(int digits)
        {
            byte[] buffer = new byte[digits / 2];
            random.NextBytes(buffer);
            string result = String.Concat(buffer.Select(x => x.ToString("X2")).ToArray());
            if (digits % 2 == 0)
                return result;
            // random.Next(16) yields 0..15, so this adds exactly one hex character.
            return result + random.Next(16).ToString("X");
        }

        /// <summary>
        /// Gives a windowed process a console for Console output. It attaches to the cmd window in
        /// the foreground if there is one, otherwise it creates a new console, then points
        /// Console.Out at that console's standard output. Any exception is swallowed.
        /// </summary>
        public static void AllocateConsole()
        {
            try
            {
            if (!console_allocated)
            {
                // The flag is set before the attempt, so a failed attempt is never retried.
                console_allocated = true;

                int pid;
                GetWindowThreadProcessId(GetForegroundWindow(), out pid);

                Process p = Process.GetProcessById(pid);
                // Attaches only when the foreground window belongs to a process named exactly
                // "cmd"; any other shell gets a new console.
                if (p.ProcessName.Equals("cmd"))
                    AttachConsole(p.Id);
                else
                    AllocConsole();


                    // Wraps the console's stdout handle in a stream with AutoFlush on, so each
                    // write appears at once; the SafeFileHandle takes ownership of the handle.
                    Console.SetOut((new StreamWriter(new FileStream(new SafeFileHandle(GetStdHandle(STD_OUTPUT_HANDLE), true), FileAccess.Write)) { AutoFlush = true }));

                    Console.BackgroundColor = System.ConsoleColor.Black;
                    Console.ForegroundColor = System.ConsoleColor.Gray;
                    Console.Clear();
                }
            }
            catch(Exception ex)
            {
                
            }
        }

        
    }
}
