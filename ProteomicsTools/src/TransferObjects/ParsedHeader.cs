/*
 * A string-to-string dictionary of parsed header fields. It can merge with other headers key by
 * key, joining values with a separator, read a value with a fallback, and render itself as tooltip
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProteomicsTools.TransferObjects
{
    public class ParsedHeader : Dictionary<string, string >
    {
        public ParsedHeader(Dictionary<string,string>dic):base(dic)
        {
        }

        public ParsedHeader()
        {

        }

        /// <summary>
        /// Keeps the values under each key aligned: keys missing from b get an empty value
        /// appended, and keys new from b get a leading separator. Example: {a:"1"} merged with
        /// {b:"2"} gives a:"1;" and b:";2". If this is empty, b is copied without separators, and a
        /// null b is ignored.
        /// </summary>
        public void Merge(ParsedHeader b, string mergeSeparator = ";")
        {
            if (b != null)
            {
                if (this.Count == 0)
                {
                    foreach (var kvp in b)
                    {
                        this[kvp.Key] = kvp.Value;
                    }
                }
                else
                {
                    // Pads a copy, so b itself is left unmodified while the loop below writes into
                    // this.
                    var b2 = new ParsedHeader(b);
                    foreach (var kvp in this)
                    {
                        if (!b2.ContainsKey(kvp.Key))
                        {
                            b2[kvp.Key] = "";
                        }
                    }

                    foreach (var kvp in b2)
                    {
                        string temp = null;
                        if (this.TryGetValue(kvp.Key, out temp))
                        {
                            temp = temp + mergeSeparator + kvp.Value;
                        }
                        else
                        {
                            temp = mergeSeparator + kvp.Value;
                        }
                        this[kvp.Key] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// TryGetValue sets retval to null when the key is absent, so the check below restores the
        /// fallback; an empty stored value also yields the fallback.
        /// </summary>
        public string getValueOrNothing(string key, string nothingValue = "")
        {
            nothingValue = (nothingValue == null) ? "" : nothingValue;
            string retval = nothingValue;
            this.TryGetValue(key, out retval);
            if (string.IsNullOrEmpty(retval))
            {
                retval = nothingValue;
            }
            return retval;
        }

        /// <summary>
        /// Builds a new header from a, leaving both a and b unchanged; the Dictionary copy
        /// constructor throws if a is null.
        /// </summary>
        public static ParsedHeader Merge(ParsedHeader a, ParsedHeader b)
        {
            var retval = new ParsedHeader(a);
            retval.Merge(b);
            return retval;
        }

        /// <summary>
        /// Skips the FASTA meta key and places a newline between entries but not before the first,
        /// in dictionary enumeration order.
        /// </summary>
        public string buildToolTipString()
        {
            string spacer = "";
            StringBuilder sb = new StringBuilder();
            foreach (var kvp in this)
            {
                if (!kvp.Key.Equals(ManagedFASTAFile.FASTAHEADER_META_KEY))
                {
                    sb.Append(spacer + kvp.Key + ": " + kvp.Value);
                    spacer = "\n";
                }
            }
            return sb.ToString();
        }
    }
}
