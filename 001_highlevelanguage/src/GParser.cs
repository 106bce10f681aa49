using System;
using System.Collections.Generic;
using System.IO;
using GOLD;

namespace highlevelanguage
{
    /// <summary>
    /// Wraps the GOLD parser and, as it reads, also collects the non-whitespace tokens of each
    /// source line into lines.
    /// </summary>
    class GParser
    {
        // Member variables. 
        private Parser parser = new Parser();
        public List<Line> lines = new List<Line>();
        public Reduction Root;
        public string FailMessage;
        /// <summary> 
        /// Load the visual parsers tables. 
        /// </summary> 
        /// <returns>true if loaded successfuly</returns>
        public bool Setup(string FilePath)
        {
            return parser.LoadTables(FilePath);
        }
        /// <summary> 
        /// Parse the source text 
        /// </summary> 
        /// <param name="reader">Source to parse</param> 
        /// <returns>True if the parse suceeded</returns> 
        public bool Parse(TextReader reader)
        {
            // Done ends the loop on any terminal message; accept is set only by Accept, so every
            // error path returns false.
            bool Done;

            bool accept = false;

            parser.Open(reader);

            // TrimReductions drops single-child reductions, which shrinks the tree kept in Root.
            parser.TrimReductions = true;

            Done = false;
            while (!Done)
            {
                switch (parser.Parse())
                {
                    case (ParseMessage.LexicalError):

                        // Cannot recognize token. 
                        FailMessage = "Lexical Error:\nPosition: " + parser.CurrentPosition().Line + ", " + parser.CurrentPosition().Column + "\nRead: " + parser.CurrentToken().Data;
                        Done = true;
                        break;

                    case (ParseMessage.SyntaxError):

                        // Token is not what was expected. 
                        FailMessage = "Syntax Error:\nPosition: " + parser.CurrentPosition().Line + ", " + parser.CurrentPosition().Column + "\nRead: " + parser.CurrentToken().Data + "\nExpecting: " + parser.ExpectedSymbols().Text();
                        Done = true;
                        break;

                    case (ParseMessage.Accept):

                        // Returns the reduced tree. 
                        Root = (Reduction)parser.CurrentReduction;
                        Done = true;
                        accept = true;
                        break;

                    case (ParseMessage.TokenRead):
                        // Skipping whitespace tokens
                        if (parser.CurrentToken().Data.ToString().Trim() != "")
                        {
                            // A new Line starts when the token's source line differs from the last
                            // Line's, so source lines without tokens get no Line.
                            if (lines.Count == 0 || lines[lines.Count - 1].line != parser.CurrentPosition().Line)
                            {
                                lines.Add(new Line(parser.CurrentPosition().Line));
                                lines[lines.Count - 1].tokenlist.Add(new Token(parser.CurrentToken().Data));
                            }
                            else
                            {
                                lines[lines.Count - 1].tokenlist.Add(new Token(parser.CurrentToken().Data));
                            }
                        }
                        break;

                    // Only tokens are used, so reductions need no handling.
                    case (ParseMessage.Reduction):
                        break;

                    // FailMessage is left unchanged here, so the caller may print an earlier or
                    // null message.
                    case (ParseMessage.InternalError):

                        // Internal parser error 
                        Done = true;
                        break;

                    case (ParseMessage.NotLoadedError):

                        // Tables not loaded 
                        FailMessage = "Tables not loaded";
                        Done = true;
                        break;

                    case (ParseMessage.GroupError):

                        // Group error 
                        FailMessage = "Runaway group";
                        Done = true;
                        break;
                }
            }
            if (accept)
            {
                return true;
            } else
            {
                return false;
            }
            
        }
    }
}
