/*
 * Pairs a base ParsingRule with an inference token that must be one of that rule's keywords. The
 * token's value in a parsed metadata dictionary gives the inference group of an entry. The rule is
 * written as the token, the ParsingRule splitter, and then the base rule's own parsable string.
 * ParseString reverses this by cutting at the first splitter and passing the rest to
 * ParsingRule.ParseString. ToByte and ParseBytes carry the same string through BinaryConverter,
 * and equality compares these serialized strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProteomicsTools.TransferObjects.Parsing;
using CachingFramework;

namespace ProteomicsTools.TransferObjects.Parsing
{
    public class FASTAParsingRule : ParsingRule
    {
        string inferenceToken = null;

        public FASTAParsingRule(ParsingRule baseRule, string inferenceKey) : base(baseRule.parsingTokens, baseRule.RuleName)
        {
            inferenceToken = inferenceKey;
            // The field is assigned first, but an unknown key still aborts construction, so no
            // instance exists whose token is missing from Keywords.
            if(!this.Keywords.Contains(inferenceKey))
            {
                throw new InvalidOperationException("Parsing rule does not contain selected inference key");
            }
        }



        /// <summary>
        /// Returns null when meta has no entry for the token, because TryGetValue leaves the out
        /// value at its default.
        /// </summary>
        public string getInferenceGroup(Dictionary<string, string> meta)
        {
            String inferenceGroup = null;
            meta.TryGetValue(inferenceToken, out inferenceGroup);
            return inferenceGroup;
        }

        public string InferenceToken
        {
            get { return this.inferenceToken; }
            set
            {
                // Same keyword check as the constructor; when it fails the previous token is kept.
                if (!this.Keywords.Contains(value))
                {
                    throw new InvalidOperationException("Parsing rule does not contain selected inference key");
                }
                this.inferenceToken = value;
            }
        }

        /// <summary>
        /// Two rules are equal only when their token and base rule serialize to the same text; any
        /// other type, including a plain ParsingRule, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is FASTAParsingRule)
            {
                return this.getParsableString().Equals( ((FASTAParsingRule)obj).getParsableString());
            }
            return false;
        }
        public override string getParsableString()
        {
            string baseString = base.getParsableString();

            string parseString = this.inferenceToken + ParsingRule.PARSINGSPLITTER + baseString;

            FASTAParsingRule test = FASTAParsingRule.ParseString(parseString);
            return parseString;
        }

        /// <summary>
        /// Needs at least three splitter-separated segments, otherwise returns null. The text
        /// before the first splitter becomes the token and everything after it is parsed as the
        /// base rule, so the base text keeps its own splitters. The constructor still throws if the
        /// token is not among the parsed rule's keywords.
        /// </summary>
        public static FASTAParsingRule ParseString(string parsingString)
        {
            string[] tokens = parsingString.Split(ParsingRule.PARSINGSPLITTER);
            string inferenceToken = null;
            if (tokens.Length >= 3)
            {
                inferenceToken = tokens[0];

                int remStart = parsingString.IndexOf(ParsingRule.PARSINGSPLITTER) + 1;

                ParsingRule baseRule = ParsingRule.ParseString(parsingString.Substring(remStart, parsingString.Length - remStart));

                return new FASTAParsingRule(baseRule, inferenceToken);
            }
            return null;
        }

        /// <summary>
        /// The parsable string as bytes, with the inference token, which ParseBytes reads back.
        /// </summary>
        public new byte[] ToByte()
        {
            return CachingFramework.BinaryConverter.toByte(getParsableString());
        }

        /// <summary>
        /// Reverses ToByte and returns null under the same conditions as ParseString.
        /// </summary>
        public static FASTAParsingRule ParseBytes(byte[] buffer)
        {
            string decoded = CachingFramework.BinaryConverter.readString(buffer);
            return FASTAParsingRule.ParseString(decoded);
        }
    }
}
