// Stand-in for the GOLD parsing engine, which no package registry serves. It holds only what
// GParser calls. LoadTables reads a plain-text grammar (terminals as a name and a .NET regular
// expression, rules in BNF with literal terminals quoted), not GOLD Builder's binary tables,
// and Parse runs an Earley recognizer over it; no reduction tree is built.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace GOLD
{
    /// <summary>
    /// Loads a grammar into terminals, rules and the set of nullable rule heads, then recognizes
    /// input one token per Parse call. Open seeds the first Earley set with the start rules. Each
    /// token found by longest match is scanned into a new set, which Close then predicts and
    /// completes. At the end of the text, input is accepted only when a finished start rule began
    /// at the first set. A failed load leaves terminals null, so Open returns early and Parse
    /// reports NotLoadedError.
    /// </summary>
    public enum ParseMessage
    {
        TokenRead, Reduction, Accept, NotLoadedError, LexicalError, SyntaxError, GroupError, InternalError
    }

    /// <summary>
    /// Nothing reads the tree, so a reduction carries no children.
    /// </summary>
    public class Reduction
    {
    }

    public class Position
    {
        public int Line;
        public int Column;
    }

    public class Token
    {
        public object Data;
    }

    public class SymbolList : List<string>
    {
        public string Text()
        {
            return string.Join(", ", this);
        }
    }

    public class Parser
    {
        /// <summary>
        /// The terminal of this name is skipped between tokens and never reported.
        /// </summary>
        const string Whitespace = "Whitespace";
        const string End = "(EOF)";

        class Terminal
        {
            public string Name;
            public Regex Pattern;
            public bool Literal;
        }

        class Rule
        {
            public string Head;
            public string[] Body;
        }

        List<Terminal> terminals;
        List<Rule> rules;
        HashSet<string> nullable;
        string start;

        string text;
        int pos, line, column;
        List<List<(int rule, int dot, int origin)>> sets;
        Token token;
        Position position;
        SymbolList expected;

        /// <summary>
        /// This stub never reads TrimReductions, whereas the GOLD engine uses it to skip reductions
        /// of rules whose body is a single nonterminal.
        /// </summary>
        public bool TrimReductions { get; set; }
        public object CurrentReduction { get; private set; }

        /// <summary>
        /// Reads the grammar: "!" starts a comment line, "Name = regex" defines a terminal,
        /// "&lt;A&gt; ::= ..." a rule, and a line starting with "|" adds alternatives to the last
        /// rule. The first rule's head is the start symbol.
        /// </summary>
        public bool LoadTables(string path)
        {
            terminals = null;
            try
            {
                var found = new List<Terminal>();
                var ruleList = new List<Rule>();
                var alternatives = new List<(string head, string body)>();
                foreach (string raw in File.ReadAllLines(path))
                {
                    string entry = raw.Trim();
                    Match m;
                    if (entry == "" || entry.StartsWith("!"))
                        continue;
                    if ((m = Regex.Match(entry, @"^(<[^>]+>)\s*::=(.*)$")).Success)
                        alternatives.Add((m.Groups[1].Value, m.Groups[2].Value));
                    else if (entry.StartsWith("|") && alternatives.Count > 0)
                        alternatives[^1] = (alternatives[^1].head, alternatives[^1].body + " " + entry);
                    else if ((m = Regex.Match(entry, @"^(\w+)\s*=\s*(.+)$")).Success)
                        found.Add(new Terminal { Name = m.Groups[1].Value, Pattern = new Regex(@"\G(?:" + m.Groups[2].Value + ")") });
                    else
                        return false;
                }
                foreach (var (head, body) in alternatives)
                {
                    var symbols = new List<string>();
                    foreach (Match s in Regex.Matches(body + " |", @"<[^>]+>|'[^']*'|\S+"))
                    {
                        if (s.Value != "|")
                        {
                            symbols.Add(s.Value);
                            continue;
                        }
                        ruleList.Add(new Rule { Head = head, Body = symbols.ToArray() });
                        symbols = new List<string>();
                    }
                }
                foreach (string literal in ruleList.SelectMany(r => r.Body).Where(s => s.StartsWith("'")).Distinct())
                {
                    string value = literal.Substring(1, literal.Length - 2);
                    found.Add(new Terminal { Name = literal, Pattern = new Regex(@"\G" + Regex.Escape(value)), Literal = true });
                }
                var heads = new HashSet<string>(ruleList.Select(r => r.Head));
                if (ruleList.Count == 0 || ruleList.SelectMany(r => r.Body).Any(s => !heads.Contains(s) && !found.Any(t => t.Name == s)))
                    return false;

                nullable = new HashSet<string>();
                bool grown = true;
                while (grown)
                {
                    grown = false;
                    foreach (Rule r in ruleList)
                        if (r.Body.All(nullable.Contains) && nullable.Add(r.Head))
                            grown = true;
                }
                rules = ruleList;
                start = ruleList[0].Head;
                terminals = found;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Open(TextReader reader)
        {
            text = reader.ReadToEnd();
            pos = line = column = 0;
            CurrentReduction = null;
            if (terminals == null)
                return;
            sets = new List<List<(int rule, int dot, int origin)>> { new List<(int rule, int dot, int origin)>() };
            for (int r = 0; r < rules.Count; r++)
                if (rules[r].Head == start)
                    sets[0].Add((r, 0, 0));
            Close();
        }

        public Position CurrentPosition()
        {
            return position;
        }

        public Token CurrentToken()
        {
            return token;
        }

        public SymbolList ExpectedSymbols()
        {
            return expected;
        }

        /// <summary>
        /// Reads the next token by longest match (a literal wins a tie against a pattern) and
        /// advances the recognizer over it.
        /// </summary>
        public ParseMessage Parse()
        {
            if (terminals == null)
                return ParseMessage.NotLoadedError;
            // The GOLD engine returns ParseMessage.Reduction each time a rule is reduced. This
            // loop returns only TokenRead, Accept, LexicalError or SyntaxError, and never
            // Reduction, GroupError or InternalError.
            while (true)
            {
                position = new Position { Line = line, Column = column };
                if (pos == text.Length)
                {
                    token = new Token { Data = End };
                    if (Accepted())
                    {
                        CurrentReduction = new Reduction();
                        return ParseMessage.Accept;
                    }
                    expected = Expected();
                    return ParseMessage.SyntaxError;
                }
                Terminal best = null;
                int length = 0;
                foreach (Terminal t in terminals)
                {
                    Match m = t.Pattern.Match(text, pos);
                    if (m.Success && m.Length > 0 && (m.Length > length || m.Length == length && t.Literal && !best.Literal))
                    {
                        best = t;
                        length = m.Length;
                    }
                }
                if (best == null)
                {
                    token = new Token { Data = text[pos].ToString() };
                    return ParseMessage.LexicalError;
                }
                string read = text.Substring(pos, length);
                Advance(read);
                if (best.Name == Whitespace)
                    continue;
                token = new Token { Data = read };
                if (!Scan(best.Name))
                {
                    expected = Expected();
                    return ParseMessage.SyntaxError;
                }
                return ParseMessage.TokenRead;
            }
        }

        void Advance(string read)
        {
            for (int i = 0; i < read.Length; i++)
            {
                if (read[i] == '\n' || read[i] == '\r' && (i + 1 == read.Length || read[i + 1] != '\n'))
                {
                    line++;
                    column = 0;
                }
                else if (read[i] != '\r')
                {
                    column++;
                }
            }
            pos += read.Length;
        }

        /// <summary>
        /// Moves the items of the current Earley set over the terminal into a new set; false when
        /// none can.
        /// </summary>
        bool Scan(string terminal)
        {
            var next = new List<(int rule, int dot, int origin)>();
            foreach (var (r, dot, origin) in sets[^1])
                if (dot < rules[r].Body.Length && rules[r].Body[dot] == terminal)
                    next.Add((r, dot + 1, origin));
            if (next.Count == 0)
                return false;
            sets.Add(next);
            Close();
            return true;
        }

        /// <summary>
        /// Predicts and completes over the newest set. Moving past a nullable symbol when it is
        /// predicted stands in for completing its empty rules in the same set.
        /// </summary>
        void Close()
        {
            var set = sets[^1];
            var seen = new HashSet<(int, int, int)>(set);
            for (int i = 0; i < set.Count; i++)
            {
                var (r, dot, origin) = set[i];
                string[] body = rules[r].Body;
                var added = new List<(int, int, int)>();
                if (dot == body.Length)
                {
                    foreach (var (r2, dot2, origin2) in sets[origin])
                        if (dot2 < rules[r2].Body.Length && rules[r2].Body[dot2] == rules[r].Head)
                            added.Add((r2, dot2 + 1, origin2));
                }
                else if (body[dot].StartsWith("<"))
                {
                    for (int r2 = 0; r2 < rules.Count; r2++)
                        if (rules[r2].Head == body[dot])
                            added.Add((r2, 0, sets.Count - 1));
                    if (nullable.Contains(body[dot]))
                        added.Add((r, dot + 1, origin));
                }
                foreach (var item in added)
                    if (seen.Add(item))
                        set.Add(item);
            }
        }

        bool Accepted()
        {
            return sets[^1].Any(i => i.origin == 0 && rules[i.rule].Head == start && i.dot == rules[i.rule].Body.Length);
        }

        SymbolList Expected()
        {
            var list = new SymbolList();
            foreach (var (r, dot, _) in sets[^1])
            {
                if (dot < rules[r].Body.Length && !rules[r].Body[dot].StartsWith("<"))
                {
                    string name = rules[r].Body[dot];
                    name = name.StartsWith("'") ? name.Substring(1, name.Length - 2) : name;
                    if (!list.Contains(name))
                        list.Add(name);
                }
            }
            if (Accepted())
                list.Add(End);
            return list;
        }
    }
}
