using System;
using System.Collections.Generic;
using System.Linq;

namespace highlevelanguage
{
    /// <summary>
    /// One emitted instruction or label: an ordered list of tokens, written to the output as one
    /// line.
    /// </summary>
    class ExprResultToken
    {
        public List<ExprToken> container;
        public ExprResultToken(ExprToken[] contains)
        {
            container = new List<ExprToken>();
            container.AddRange(contains);
        }

        public override string ToString()
        {
            string result = "";
            for (int i = 0; i < container.Count; i++)
            {
                ExprToken item = container[i];

                // Nested tokens print their group, which exprBreakdown shrinks to the "@n"
                // temporary that holds its result.
                result += item;
                if (i + 1 != container.Count)
                {
                    result += " ";
                }
            }
            return result;
        }
    }
}
