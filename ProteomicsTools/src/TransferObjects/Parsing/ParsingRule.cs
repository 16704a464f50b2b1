using CachingFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProteomicsTools.TransferObjects.Parsing
{
    /// <summary>
    /// A rule is an ordered list of keyword tokens (field names) and split tokens (literal
    /// separators); parsing fills each keyword with the text found between the surrounding
    /// separators.
    /// </summary>
    public class ParsingRule
    {
        public readonly ParsingToken[] parsingTokens = null;
        private string ruleName = null;
        public ParsingRule(ParsingToken[] token, string ruleName)
        {
            parsingTokens = token;
            this.ruleName = ruleName;
        }

        public ParsingRule()
        { }

        public HashSet<string> Keywords
        {
            // Built anew on every call, so changes to the returned set do not affect the rule.
            get
            {
                HashSet<string> keyw = new HashSet<string>();
                foreach(ParsingToken token in parsingTokens)
                {
                    if(token is KeywordToken)
                    {
                        keyw.Add(token.Token);
                    }
                }
                return keyw;
            }
        }

        public string RuleName { get { return ruleName; } set { ruleName = value;  } }

        /// <summary>
        /// Missed-token count is computed but discarded; use the overload with an out parameter to
        /// see it.
        /// </summary>
        public Dictionary<string, string> Parse(string toParse)
        {
            int missedTokens = 0;
            return doParse(toParse, out missedTokens);
        }
        public Dictionary<string, string> Parse(string toParse, out int missedTokens)
        {
            return doParse(toParse, out missedTokens);
        }

        private Dictionary<string, string> doParse(string toParse, out int missedTokens)
        {

            Dictionary<string, string> resultDict = new Dictionary<string, string>();
            // Every keyword is present in the result even when nothing matched, with an empty
            // string as its value.
            foreach(ParsingToken token in parsingTokens)
            {
                if(token is KeywordToken)
                {
                    resultDict[token.Token] = "";
                }
            }

            missedTokens = 0;
            // With no tokens the result is empty and missedTokens stays zero.
            if (parsingTokens.Length > 0)
            {

                int index = 0;
                int currentStartPosition = 0;
                int lastToken = 0;
                int nextToken = 0;

                //Initializing start
                if (parsingTokens[lastToken] is SplitToken)
                {
                    // A leading separator skips everything up to and including its first
                    // occurrence. If it is absent, parsing starts at the beginning.
                    int leading = toParse.IndexOf(parsingTokens[lastToken].Token);
                    currentStartPosition = leading < 0 ? 0 : leading + parsingTokens[lastToken].Token.Length;
                    lastToken++;
                }

                // nextToken starts at 0 and is pre-incremented, so a separator at index 0 is never
                // searched here; only the leading-separator step above handles it.
                while ((nextToken = nextSplitTokenIndex(nextToken + 1)) >= 0 && currentStartPosition <= toParse.Length)
                {
                    index = toParse.IndexOf(parsingTokens[nextToken].Token, currentStartPosition);
                    // A separator not found counts as one miss and leaves the position unchanged,
                    // so the next separator is searched from the same place.
                    missedTokens += (index < 0) ? 1 : 0;
                    // A match is accepted only if no later separator appears earlier in the text,
                    // unless this separator occurs just once in the whole string.
                    if (index >= 0 && (!IsAnyOtherKeywordEarlier(toParse, index, currentStartPosition, nextToken) || IsKeywordTokenUnique(toParse, parsingTokens[nextToken].Token)))
                    {
                        string str = toParse.Substring(currentStartPosition, index - currentStartPosition);
                        // Only the run of keywords directly after the last consumed token gets
                        // this text; the loop stops at the first non-keyword.
                        for (int i = lastToken; i < nextToken && parsingTokens[i] is KeywordToken; i++)
                        {
                            resultDict[parsingTokens[i].Token] = str.Trim();
                        }
                        
                        lastToken = nextToken + 1;
                        // When a later, longer separator begins at this match, the position stays
                        // on the match so that longer separator can still be found there.
                        if (!isLaterKeyword(toParse, index, nextToken))
                        {
                            currentStartPosition = index + parsingTokens[nextToken].Token.Length;

                        }
                        else
                        {
                            currentStartPosition = index;
                        }
                    }
                }
                
                //Last Split, parse the rest
                if (currentStartPosition < toParse.Length)
                {
                    string str = toParse.Substring(currentStartPosition, toParse.Length - currentStartPosition);
                    for (int i = lastToken; i < parsingTokens.Length; i++)
                    {
                        if (i >= 0 && parsingTokens[i] is KeywordToken)
                        {
                            resultDict[parsingTokens[i].Token] = str.Trim();
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            // Keywords left empty count as misses too, on top of separators not found.
            foreach (var kvp in resultDict)
            {
                missedTokens += string.IsNullOrEmpty(kvp.Value) ? 1 : 0;
            }
            return resultDict;
        }

        /// <summary>
        /// Helper to make sure that the current token does not interfere with
        /// a token coming later parsing order.
        /// </summary>
        /// <param name="toParse"> String to be parsed </param>
        /// <param name="position"> Position of current parsing position </param>
        /// <param name="currentToken"> Index of the current token</param>
        /// <returns></returns>
        private bool isLaterKeyword(string toParse, int position, int currentToken)
        {
            // Returns true only when a later separator begins at the position and is longer than
            // the current one.
            int startPos = position;
            bool result = false;
            string subString = toParse.Substring(startPos);
            for (int i = currentToken; i < parsingTokens.Length && !result; i++)
            {
                if (parsingTokens[i] is SplitToken)
                {
                    string token = parsingTokens[i].Token;
                    // The current separator's text followed by the later one.
                    string t = parsingTokens[currentToken].Token + token;
                    result = (subString.StartsWith(token) || subString.StartsWith(t)) && parsingTokens[i].Token.Length > parsingTokens[currentToken].Token.Length;
                }
            }
            return result;
        }

        /// <summary>
        /// Helper Method to see if there is a keyword token before split token in current position, if no other
        /// keyword token exists before, this method returns false, if there are other keyword tokens
        /// before this method returns true.
        /// </summary>
        /// <param name="toParse"> String to be parsed </param>
        /// <param name="position"> Position of the current parse </param>
        /// <param name="stringStartingPosition">Position from the last parsing</param>
        /// <param name="currentToken"> Current token to be parsed</param>
        /// <returns></returns>
        private bool IsAnyOtherKeywordEarlier(string toParse, int position, int stringStartingPosition, int currentToken)
        {

            // Looks only at separators after currentToken. Blank separators are skipped because
            // they would always match at the start position.
            bool result = false;

            for (int j = currentToken+1; j < this.parsingTokens.Length && !result; j++)
            {
                if (parsingTokens[j] is SplitToken && !string.IsNullOrWhiteSpace(parsingTokens[j].Token))
                {
                    int splitindex = toParse.IndexOf(this.parsingTokens[j].Token, stringStartingPosition);

                    if (splitindex >= 0)
                    {
                        result = splitindex < position;
                    }
                }
            }
            return result;
        }

        private bool IsKeywordTokenUnique(string toParse, string currentToken)
        {
            // Unique means the first and last occurrence are the same; an absent token gives -1
            // for both and so also counts as unique.
            var index1 = toParse.IndexOf(currentToken);
            var index2 = toParse.LastIndexOf(currentToken);
            return index1 == index2;
        }

        /// <summary>
        /// Returns the next split token index from the given index (given index is included).
        /// returns -1 if there is no next split token.
        /// </summary>
        /// <param name="currentTokenIndex"></param>
        /// <returns></returns>
        private int nextSplitTokenIndex(int currentTokenIndex)
        {
            if (currentTokenIndex >= 0 && currentTokenIndex < parsingTokens.Length)
            {
                if (parsingTokens[currentTokenIndex] is SplitToken)
                {
                    return currentTokenIndex;
                }
                else
                {
                    return nextSplitTokenIndex(currentTokenIndex + 1);
                }
            }
            else
                return -1;
        }

        /// <summary>
        /// Returns the next keyword token index from the given index (given index is included).
        /// returns -1 if there is no next keyword token.
        /// </summary>
        /// <param name="currentTokenIndex"></param>
        /// <returns></returns>
        private int nextKeywordTokenIndex(int currentTokenIndex)
        {
            if (currentTokenIndex >= 0 && currentTokenIndex < parsingTokens.Length)
            {
                if (parsingTokens[currentTokenIndex] is KeywordToken)
                {
                    return currentTokenIndex;
                }
                else
                {
                    return nextSplitTokenIndex(currentTokenIndex + 1);
                }
            }
            else
                return -1;
        }

        /// <summary>
        /// Keywords are normalised to the "[name]" form so they match the bracketed names in the
        /// rule string. For example, "id" becomes "[id]".
        /// </summary>
        public static ParsingRule generate(string parsingString,  HashSet<string> keywords, char delimiter, string ruleName = "")
        {

            HashSet<string> concatKeywords = new HashSet<string>();
            foreach (var item in keywords)
            {
                var concatItem = item;
                if (!concatItem.StartsWith("["))
                {
                    concatItem = "[" + concatItem;
                }
                if (!concatItem.EndsWith("]"))
                {
                    concatItem = concatItem + "]";
                }
                concatKeywords.Add(concatItem);
            }

            keywords = concatKeywords;

            string[] parseToks = parsingString.Split(delimiter);
            List<ParsingToken> tokens = new List<ParsingToken>();
            for (int i = 0; i < parseToks.Length; i++)
            {
                if (!string.IsNullOrEmpty(parseToks[i]))
                {
                    // KeywordToken drops the brackets, so a field's dictionary key reads, for
                    // example, "id".
                    if (keywords.Contains(parseToks[i]))
                    {
                        tokens.Add(new KeywordToken(parseToks[i]));
                    }
                    else
                    {
                        // Adjacent separator pieces are merged into one separator, but only once
                        // the list already holds two or more tokens.
                        if (tokens.Count > 1 && tokens[tokens.Count-1] is SplitToken)
                        {
                            tokens[tokens.Count - 1] = new SplitToken(tokens[tokens.Count-1].Token + parseToks[i]);
                        }
                        else
                        {
                            tokens.Add(new SplitToken(parseToks[i]));
                        }
                    }
                }
            }

            return new ParsingRule(tokens.ToArray(), ruleName);
        }

        /// <summary>
        /// Keyword tokens hold their names without brackets, so they are written as "[id]", the
        /// form generate reads back.
        /// </summary>
        public string getRuleString(char delimiter)
        {
            string rule = "";

            string parsingDelimiter = delimiter.ToString();
            foreach (ParsingToken token in parsingTokens)
            {
                string toParse = token is KeywordToken ? "[" + token.Token + "]" : token.Token;
                rule += toParse + parsingDelimiter;
            }
            return rule;
        }

        protected static readonly char PARSINGSPLITTER = (char)14; //Shift out
        protected static readonly char BINARYDELIMITOR = (char)18; //Device control 2

        /// <summary>
        /// Layout: keywords joined by BINARYDELIMITOR, PARSINGSPLITTER, the rule string,
        /// PARSINGSPLITTER, the rule name. ParseString reads this same layout.
        /// </summary>
        public virtual string getParsableString()
        {
            string keywords = "";
            string binaryDelimitor = "";
            foreach(var kw in Keywords)
            {
                keywords += binaryDelimitor + kw;
                binaryDelimitor = BINARYDELIMITOR.ToString();
            }
            string ruleString = getRuleString( BINARYDELIMITOR);
            return keywords + PARSINGSPLITTER + ruleString + PARSINGSPLITTER + ruleName;
        }

        public static ParsingRule ParseString(string parsingString)
        { 
            // A missing rule name, with only two parts, is accepted and defaults to empty; fewer
            // than two parts throws.
            string[] parts = parsingString.Split(PARSINGSPLITTER);
            HashSet<string> keywSet = new HashSet<string>(parts[0].Split(BINARYDELIMITOR));
            string ruleName = "";
            if (parts.Length >= 3)
            {
                ruleName = parts[2];
            }
            return generate(parts[1], keywSet, BINARYDELIMITOR, ruleName);
        }

        public ParsingToken[] KeyToken { get { return parsingTokens.Where(x => x is KeywordToken).ToArray(); } }

        /// <summary>
        /// Three sections are written, each preceded by its byte length as an int: the keyword set,
        /// the rule string and the rule name. ParseBytes reads them back in this same order.
        /// </summary>
        public byte[] ToByte()
        {
            MemoryStream stream = new MemoryStream();

            HashSet<string> keyws = new HashSet<string> ( KeyToken.Select(x => x.Token).ToList());

            byte[] temp = BinaryConverter.objectToByte(keyws);

            //Save size of bytearray as int, so that it is readable
            BinaryConverter.write(stream, BinaryConverter.toByte(temp.Length));
            BinaryConverter.write(stream, temp);

            //Save the parsingrule 
            temp = BinaryConverter.toByte(getRuleString(BINARYDELIMITOR));
            //Save size of bytearray as int, so that it is readable
            BinaryConverter.write(stream, BinaryConverter.toByte(temp.Length));
            BinaryConverter.write(stream, temp);

            //Save the ruleName 
            temp = BinaryConverter.toByte(ruleName);
            //Save size of bytearray as int, so that it is readable
            BinaryConverter.write(stream, BinaryConverter.toByte(temp.Length));
            BinaryConverter.write(stream, temp);

            return stream.ToArray();
        }

        public static ParsingRule ParseBytes(byte[] bytes)
        {
            MemoryStream stream = new MemoryStream(bytes);
            byte[] temp = null;

            //Read Keywords
            int arraySize = BinaryConverter.readInt(stream);
            HashSet<string> keywords = (HashSet<string>)BinaryConverter.readObject(BinaryConverter.read(stream, ref temp, arraySize), typeof(HashSet<string>));

            //read Rulestring
            arraySize = BinaryConverter.readInt(stream);
            string ruleString = BinaryConverter.readString(stream, arraySize);

            string ruleName = "";
            // The rule name is read only when bytes remain, so data holding just the first two
            // sections still loads.
            if (stream.Position < stream.Length)
            {
                //read rulename
                arraySize = BinaryConverter.readInt(stream);
                ruleName = BinaryConverter.readString(stream, arraySize);
            }
                
            return generate(ruleString, keywords, BINARYDELIMITOR, ruleName);
        }

    }
}
