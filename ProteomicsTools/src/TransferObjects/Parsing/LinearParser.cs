/*
 * Token types for a parsing rule. The base constructor stores the text after passing it through
 * the virtual checkToken, so split tokens keep their text while keyword tokens lose one enclosing
 * bracket at each end.
 */
using System;

namespace ProteomicsTools.TransferObjects.Parsing

{
    public abstract class ParsingToken
    {
        public readonly string Token;

        public ParsingToken(string token)
        {
            this.Token = checkToken(token);
        }
        protected virtual string checkToken(string token)
        {
            return token;
        }
    }

    public class SplitToken : ParsingToken
    {
        public SplitToken(string text) : base(text)
        {
        }
    }

    public class KeywordToken : ParsingToken
    {
        public KeywordToken(string text) : base(text) { }


        /// <summary>
        /// Strips at most one leading '[' and one trailing ']': "[Gene]" and "[Gene" both become
        /// "Gene", and "[" alone becomes empty.
        /// </summary>
        protected override string checkToken(string token)
        {
            if (token.StartsWith("["))
            {
                token = token.Substring(1, token.Length - 1);
            }
            if (token.EndsWith("]"))
            {
                token = token.Substring(0, token.Length - 1);
            }
            
            return token;
        }
    }
}
