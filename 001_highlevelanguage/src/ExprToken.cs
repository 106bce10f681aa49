/*
 * Holds one piece of an expression: either literal source text or a reference to a parenthesised
 * group, chosen by the type string passed to the constructor. Printing and string comparison both
 * go through ToString, so a group token reads and compares as whatever its group currently prints.
 */
using System;

namespace highlevelanguage
{
    /// <summary>
    /// An expression token: "raw" tokens carry source text, any other type carries a nested
    /// ExprResultToken.
    /// </summary>
    class ExprToken
    {
        string type;
        string rval;
        ExprResultToken refVal;
        public ExprToken(string type, string value)
        {
            this.type = type;
            rval = value;
        }
        public ExprToken(string type, ExprResultToken value)
        {
            this.type = type;
            refVal = value;
        }
        public string getType()
        {
            return type;
        }
        public Object getValue()
        {
            if (type == "raw")
            {
                return rval;
            } else
            {
                return refVal;
            }
        }
        public override string ToString()
        {
            if (type == "raw")
            {
                return rval;
            } else
            {
                return refVal.ToString();
            }
        }

        public static bool operator ==(ExprToken token, string value)
        {
            if (token.ToString()==value)
            {
                return true;
            } else
            {
                return false;
            }
        }
        public static bool operator !=(ExprToken token, string value)
        {
            if (token.ToString() != value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
