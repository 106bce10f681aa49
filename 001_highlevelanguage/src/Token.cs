/*
 * Wraps the text of one token read by GParser; the object constructor stores data.ToString().
 * Comparing with a string compares that text exactly, which lets Main and the handlers test tokens
 * against keywords.
 */
namespace highlevelanguage
{
    class Token
    {
        public Token(object data)
        {
            value = data.ToString();
        }
        public Token(string value)
        {
            this.value = value;
        }
        public string value { get; set; }
        public override string ToString()
        {
            return value;
        }
        public static bool operator ==(Token token, string value)
        {
            if (token.value == value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public static bool operator !=(Token token, string value)
        {
            if (token.value != value)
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
