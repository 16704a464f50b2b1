/*
 * Turns profiles into nested brace-delimited text and back, and stores that text encrypted through
 * CryptoWriter and CryptoReader, with key and vector built from fixed seeds. Each entry has the
 * form "{" name, FIELD_SEPERATOR, type, FIELD_SUB_SEPERATOR, body "}". serialize walks the fields
 * in name order. deserialize reads the type token and either calls the matching property type's
 * parse, or creates the profile type and fills its fields from the child entries found by
 * findNextPart. Failures anywhere in reading return null instead of throwing.
 */
using System;
using System.Security.Cryptography;
using CryptoStream_NS;
using System.IO;
using System.Reflection;
using System.Linq;
using PropertiesManagerNS.PropertyItems;
using EnvironmentVariables;
using CachingFramework;

namespace PropertiesManagerNS.Serialization
{
    public class ProfileSerializer
    {
        static readonly int SEED1 = 872164358, SEED2 = 987214391; //don't change (since//external file reading - other users might use its)
        /// <summary>
        /// Control characters are used as separators, so they do not clash with ordinary text in
        /// names or values.
        /// </summary>
        private const char FIELD_SEPERATOR = '\u0012';
        private const char FIELD_SUB_SEPERATOR = '\u0011';

        /// <summary>
        /// A BoolProperty field named editable becomes "{editable" + FIELD_SEPERATOR +
        /// "BoolProperty" + FIELD_SUB_SEPERATOR + its ToString() + "}". Property entries carry the
        /// short type name and profile entries the assembly-qualified name. The top level has an
        /// empty name, and fields that are neither properties nor profiles are not written.
        /// </summary>
        public static string serialize(object o, string name = "")
        {
            string serial = "{" + name + FIELD_SEPERATOR + o.GetType().AssemblyQualifiedName + FIELD_SUB_SEPERATOR;
            // Sorted by name like initItems; private fields declared in base classes are not
            // included.
            foreach (FieldInfo info in o.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.Name))
            {
                object value = info.GetValue(o);
                if (value is IProperty)
                {
                    serial += "{" + info.Name + FIELD_SEPERATOR + value.GetType().Name + FIELD_SUB_SEPERATOR + value.ToString() + "}";
                }
                else if(value is AbstractPropertiesProfile)
                {
                    serial += serialize(value, info.Name);
                }
            }
            serial += "}";
            return serial;
        }
        public static object deserialize(string code)
        {
            try
            {
                // For "{editable" + FIELD_SEPERATOR + "BoolProperty" + FIELD_SUB_SEPERATOR +
                // "<v>}" the token is "BoolProperty", and for property types the body is
                // everything from the first FIELD_SUB_SEPERATOR to the last "}", here "<v>".
                int start = code.IndexOf(FIELD_SEPERATOR) + 1;
                int length = code.IndexOf(FIELD_SUB_SEPERATOR, start) - start;
                string tokenName = code.Substring(start, length);
                //know-how (faster than reflection)
                if (tokenName.Equals(typeof(DirectoryProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return DirectoryProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(FileProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return FileProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(StringProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return StringProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(StringParsingRuleProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return StringParsingRuleProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(StringAutoFillProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return StringAutoFillProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(DoubleProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return DoubleProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(IntProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return IntProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(BoolProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    return BoolProperty.parse(code.Substring(start, length));
                }
                else if (tokenName.Equals(typeof(ObjectProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    ObjectProperty o =  ObjectProperty.parse(code.Substring(start, length));
                    // Property types with a parsed value of null return null, so the field keeps
                    // the value set by the instance's constructor.
                    return o.get()!=null?o:null;
                }
                else if (tokenName.Equals(typeof(EnumProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    EnumProperty o = EnumProperty.parse(code.Substring(start, length));
                    return o.get()!=null?o:null;
                }
                else if (tokenName.Equals(typeof(StringChoiceProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    StringChoiceProperty o =  StringChoiceProperty.parse(code.Substring(start, length));
                    return o.get()!=null?o:null;
                }
                else if (tokenName.Equals(typeof(StringMultiSelectProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    StringMultiSelectProperty o = StringMultiSelectProperty.parse(code.Substring(start, length));
                    return o.get()!=null?o:null;
                }
                else if (tokenName.Equals(typeof(ObjectMultiSelectProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    ObjectMultiSelectProperty o = ObjectMultiSelectProperty.parse(code.Substring(start, length));
                    return o.get()!=null?o:null;
                }
                else if (tokenName.Equals(typeof(ChoiceProperty).Name))
                {
                    start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                    length = code.LastIndexOf("}") - start;
                    ChoiceProperty o = ChoiceProperty.parse(code.Substring(start, length));
                    return o.get()!=null?o:null;
                }
                else
                {
                    //type name needs to be transfered to object, since type identifiers might have changed since last profile version (but keep compatibility)
                    Type type = Type.GetType(tokenName);
                    if (type==null)
                        type = BindChanger.ResolveType(tokenName); 
                    // Abstract or non-profile types are not created, and the call returns null.
                    if (type != null && !type.IsAbstract && typeof(AbstractPropertiesProfile).IsAssignableFrom(type))
                    {
                        // Allows non-public constructors. The constructor runs init,
                        // getSoftwareVersion and createDefaultSchema before any stored values are
                        // applied.
                        object o = Activator.CreateInstance(type, true);
                        start = code.IndexOf(FIELD_SUB_SEPERATOR) + 1;
                        // Stops once start reaches the last character, which is the profile's
                        // closing brace.
                        while (start < code.Length - 1)
                        {
                            string part = findNextPart(code, ref start);
                            if (part != null)
                            {
                                object value = deserialize(part);
                                // The field name lies between the child's opening brace and its
                                // FIELD_SEPERATOR.
                                string valueName = part.Substring(1, part.IndexOf(FIELD_SEPERATOR) - 1);
                                FieldInfo info = o.GetType().GetField(valueName, BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Public);
                                // Unknown field names and null values are skipped, so the
                                // constructor's default stays.
                                if (value != null && info!=null)
                                { //dangerous!
                                    try
                                    {
                                        object currentValue = info.GetValue(o);
                                        // The parsed property gets the default instance's property
                                        // through update before it replaces that field.
                                        if (value is IProperty && currentValue is IProperty)
                                        {
                                            ((IProperty)value).update(((IProperty)currentValue));
                                        }
                                        // A failing SetValue is ignored for this field only, and
                                        // the other fields are still read.
                                        info.SetValue(o, value);
                                    }
                                    catch { }
                                }
                            }
                            else
                            {
                                start = code.Length;
                            }
                        }
                        return o;
                    }
                }
            }
            catch { }
            // Reached for unknown or unusable types and after any exception.
            return null;
        }
        /// <summary>
        /// A failed write is printed and passed on, so the caller does not take the profile for
        /// saved. The file is closed either way.
        /// </summary>
        public static void serializeProfile(AbstractPropertiesProfile profile, string destination)
        {
            CryptoWriter w = null;
            try
            {
                // Built again on each call from the same seeds, so writer and reader get the same
                // bytes.
                byte[] key = getKey(SEED1);
                byte[] vector = getVector(SEED2);
                w = new CryptoWriter(key, vector, destination);
                w.WriteLine(serialize(profile));
            }
            catch (Exception e) { Console.WriteLine(e); throw; }
            finally
            {
                if (w != null)
                    w.Close();
            }
        }
        /// <summary>
        /// OnFinishedLoading runs only when deserialize returned a profile.
        /// </summary>
        public static AbstractPropertiesProfile deserializeProfileFromString(string serialized)
        {
            object profile = null;
            try
            {
                profile = deserialize(serialized);
            }
            catch
            {
                return null;
            }
            if(profile!=null)
                ((AbstractPropertiesProfile)profile).OnFinishedLoading();
            return (AbstractPropertiesProfile)profile;
        }
        /// <summary>
        /// A missing file, an unreadable file or a parse failure all give null, and the reader is
        /// closed in each case.
        /// </summary>
        public static AbstractPropertiesProfile deserializeProfile(string src)
        {
            object profile = null;
            if (File.Exists(src))
            {
                byte[] key = getKey(SEED1);
                byte[] vector = getVector(SEED2);
                CryptoReader reader = null;
                try
                {
                    reader = new CryptoReader(key, vector, src);
                    string serialized = reader.ReadToEnd();   
                    profile = deserializeProfileFromString(serialized);
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            return (AbstractPropertiesProfile)profile;
        }
        #region internal functions
        /// <summary>
        /// Random with a fixed seed gives the same sequence on each call, so the 32 bytes match
        /// between writing and reading.
        /// </summary>
        private static byte[] getKey(int seed)
        {
            byte[] key = new byte[32];
            Random r = new Random(seed);
            for (byte i = 1; i <= key.Length; ++i)
            {
                key[i-1] = (byte)r.Next(255);
            }
            return key;
        }
        /// <summary>
        /// returns a 16-byte vector
        /// </summary>
        /// <param name="seed"></param>
        /// <returns></returns>
        private static byte[] getVector(int seed)
        {
            // Built the same way as the key, from its own seed.
            byte[] vector = new byte[16];
            Random r = new Random(seed);
            for (byte i = 1; i <= vector.Length; ++i)
            {
                vector[i - 1] = (byte)r.Next(255);
            }
            return vector;
        }
        /// <summary>
        /// Scans from start to the first "{", counts nested braces, and returns the text up to its
        /// matching "}", moving start just past it. With the body "{a..}{b..}}" and start on "{a",
        /// it returns "{a..}" and leaves start on "{b".
        /// </summary>
        internal static string findNextPart(string code, ref int start)
        {
            try
            {
                int startBracket = -1;
                int endBracket = -1;
                int openBrackets = 0;
                for (int i = start; i < code.Length && endBracket < 0; ++i)
                {
                    if (code[i] == '{' && startBracket == -1)
                        startBracket = i;
                    else if (code[i] == '{')
                        openBrackets++;
                    else if (code[i] == '}' && openBrackets > 0)
                        openBrackets--;
                    else if (code[i] == '}')
                        endBracket = i + 1;
                }
                // When no part closes, start becomes -1 and null is returned; deserialize then
                // sets start to the end and leaves its loop.
                start = endBracket;
                if (startBracket >= 0 && endBracket >= 0 && endBracket <= code.Length)
                    return code.Substring(startBracket, endBracket - startBracket);
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }
        #endregion
    }
}
