/*
 * Collects the tokens GParser read from one source line, together with that line's number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace highlevelanguage
{
    class Line
    {
        public int line;
        public List<Token> tokenlist = new List<Token>();
        public Line(int line)
        {
            this.line = line;
        }
        /// <summary>
        /// Joins the token texts with single spaces and leaves no trailing space.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            for (int i = 0; i < tokenlist.Count; i++)
            {
                result += tokenlist[i];
                if (i + 1 != tokenlist.Count)
                {
                    result += " ";
                }
            }
            return result;
        }
    }
}
