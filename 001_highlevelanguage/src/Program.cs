/*
 * Compiles a small line-oriented command language into a flat list of labelled instructions. Main
 * reads the source file and has GParser group its tokens into Lines. It then sends each Line, by
 * its first token, to a handler that returns ExprResultToken instructions. Assignments run their
 * expressions through exprBreakdown, which turns them into mul, add and sub steps on numbered
 * temporaries. The label counters, their stacks and variableList are static and shared by all
 * handlers, so Lines must be handled in source order, with for/end and if/end if nested properly.
 * After all Lines, dcl instructions for the temporaries are put in front and the result is written
 * out, or the errors are printed instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace highlevelanguage
{
    class Program
    {
        /// <summary>
        /// Label numbers of the innermost open loop and if. Each new block takes the next number
        /// after loopTotal or ifTotal, and the outer block's number comes back at its end.
        /// </summary>
        static int loopCount = 1;
        static int ifCount = 1;
        static int loopTotal = 0;
        static int ifTotal = 0;
        static Stack<int> outerLoops = new Stack<int>();
        static Stack<int> outerIfs = new Stack<int>();
        /// <summary>
        /// Names declared so far, each stored as both key and value; only the presence of a key is
        /// read, through variableExist. Main creates it fresh before any Line is handled.
        /// </summary>
        static Dictionary<string, string> variableList;
        /// <summary>
        /// Reads args[0], compiles it and writes args[1]. With no arguments it uses input.txt and
        /// output.txt; with exactly one argument it does nothing.
        /// </summary>
        static void Main(string[] args)
        {
            GParser parser = new GParser();
            // If the tables fail to load, Parse later stops on NotLoadedError and "Tables not
            // loaded" is printed.
            parser.Setup("maingrammar.egt");
            if (args.Length == 0)
            {
                args = new string[] { "input.txt", "output.txt" };
            }
            if (args.Length >= 2)
            {
                StreamReader sr = new StreamReader(args[0]);
                StreamWriter sw = new StreamWriter(args[1]);
                string line;
                string parsestring = "";
                while ((line = sr.ReadLine()) != null)
                {
                    if (line != "")
                    {
                        // Empty lines are dropped and each line gets a leading space, so parser
                        // line numbers count only non-empty lines; Line #n in errors counts only
                        // lines holding tokens.
                        parsestring = parsestring + " " + line + "\r\n";
                    }
                }
                // On a parse failure only FailMessage is printed, but the output file has already
                // been created by the StreamWriter.
                if (parser.Parse(new StringReader(parsestring)))
                {
                    List<Line> lines = parser.lines;
                    List<ExprResultToken> result_final = new List<ExprResultToken>();
                    List<string> errors = new List<string>();
                    variableList = new Dictionary<string, string>();

                    // Each Line holds one source line's tokens, so a statement must fit on a
                    // single source line. tokenlist[0] exists because GParser creates a Line only
                    // when it adds a token to it.
                    for (int i=0;i<lines.Count;i++)
                    {
                        ExprResultToken[] result = new ExprResultToken[0];
                        try
                        {
                            // The first token's text picks the handler. A line starting with any
                            // other text is taken as an assignment: token 0 is the name and the
                            // expression starts at token 2.
                            switch (lines[i].tokenlist[0].ToString())
                            {
                                case "execute":
                                    result = execute(lines[i]);
                                    break;
                                case "turn":
                                    result = turn(lines[i]);
                                    break;
                                case "sense":
                                    result = sense(lines[i]);
                                    break;
                                case "for":
                                    // The enclosing loop's number is saved, and this loop takes
                                    // the next unused number before startLoop reads it. For
                                    // example, with loopTotal at 2 an inner for becomes loop 3,
                                    // and its end restores the outer number.
                                    outerLoops.Push(loopCount);
                                    loopCount = ++loopTotal;
                                    result = startLoop(lines[i]);
                                    break;
                                case "end":
                                    result = endLoop(lines[i]);
                                    // The pop comes after endLoop so that the jump and the lend
                                    // label use this loop's number. An end with no open for makes
                                    // Pop throw, and that is recorded as an error for this Line.
                                    loopCount = outerLoops.Pop();
                                    break;
                                case "if":
                                    // Same numbering scheme as for, using ifTotal and outerIfs, so
                                    // any else or end if in between uses the innermost open if's
                                    // number.
                                    outerIfs.Push(ifCount);
                                    ifCount = ++ifTotal;
                                    result = ifCMD(lines[i]);
                                    break;
                                case "else":
                                    result = elseCMD(lines[i]);
                                    break;
                                // Matches a first token whose whole text is "end if"; a token
                                // reading just "end" closes a loop instead.
                                case "end if":
                                    result = endIfCMD(lines[i]);
                                    ifCount = outerIfs.Pop();
                                    break;
                                default:
                                    // An unknown name is registered before its expression is
                                    // translated. It therefore counts as existing inside its own
                                    // expression, and it stays declared even if the line fails.
                                    if (!variableExist(lines[i].tokenlist[0].ToString()))
                                    {
                                        variableList.Add(lines[i].tokenlist[0].ToString(), lines[i].tokenlist[0].ToString());
                                        result = initVariable(lines[i]);
                                    } else
                                    {
                                        result = setVariable(lines[i]);
                                    }
                                    break;
                            }
                        } catch(Exception e)
                        {
                            // Handling goes on with the next Line, so every failing Line is
                            // reported.
                            errors.Add("Line #" + (i + 1) + " " + e.Message);
                        }
                        result_final.AddRange(result);
                    }

                    // Temporaries restart at @1 in each exprBreakdown call. The highest @n among
                    // arithmetic, dcl and asg operands is therefore the most temporaries any one
                    // expression needed. For example, lines using @1..@2 and @1..@3 give max 3.
                    int max = 0;
                    foreach (ExprResultToken item in result_final)
                    {
                        if (item.container[0] == "add" || item.container[0] == "sub" || item.container[0] == "mul" || item.container[0]=="dcl" || item.container[0] == "asg") {
                            for (int i = 1; i < item.container.Count; i++){
                                if (item.container[i].ToString()[0] == '@')
                                {
                                    int val = int.Parse(item.container[i].ToString().Substring(1));
                                    if ( val> max)
                                    {
                                        max = val;
                                    }
                                }
                            }
                        }
                        
                    }
                    // Declares @1..@max with the value 0 at the top, so every temporary exists
                    // before its first use.
                    ExprResultToken[] prep = prepend(max);
                    if (max > 0)
                    {
                        result_final.InsertRange(0, prep);
                    }
                    
                    // Output is written only when every Line compiled. Otherwise the errors go to
                    // the console and the output file is closed empty.
                    if (errors.Count == 0)
                    {
                        foreach (ExprResultToken item in result_final)
                        {
                            // These instructions print as the command, a space, then
                            // comma-separated operands and a CRLF, e.g. "add a, @1, @2". All
                            // others print space-separated through ExprResultToken.ToString, e.g.
                            // "cmp a >= b t1 f1".
                            if (item.container[0] == "add" || item.container[0] == "sub" || item.container[0] == "mul" || item.container[0] == "dcl" || item.container[0] == "asg" || item.container[0] == "sns")
                            {                   
                                for (int i=0;i<item.container.Count;i++)
                                {
                                    sw.Write(item.container[i]);
                                    // For i = 0 the space is written; each later operand gets ", "
                                    // except the last, which gets the CRLF. For example, sns x
                                    // with two entries prints "sns x" and a line break.
                                    if (i + 1 != item.container.Count && i != 0) {
                                        sw.Write(", ");
                                    } else if (i==0){
                                        sw.Write(" ");
                                    }else
                                    {
                                        sw.Write("\r\n");
                                    }
                                }
                            }
                            else
                            {
                                sw.WriteLine(item);
                            }
                        }
                    }
                    else
                    {
                        foreach (string item in errors)
                        {
                            Console.WriteLine(item);
                        }
                    }
                }
                else
                {
                    Console.WriteLine(parser.FailMessage);
                }
                sr.Close();
                sw.Close();
            }

        }

        /// <summary>
        /// Tests for the key by letting the indexer throw when it is missing; the value read is
        /// never used.
        /// </summary>
        static bool variableExist(string name)
        {
            try
            {
                string get_val = variableList[name];
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when value parses as an Int32, including signed text such as "-3". Text with a
        /// decimal point or outside the Int32 range counts as not a number.
        /// </summary>
        static bool isNumber(string value)
        {
            try
            {
                int val = int.Parse(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static ExprResultToken[] prepend(int val)
        {
            ExprResultToken[] result = new ExprResultToken[val];
            for (int i = 0; i < val; i++)
            {
                ExprToken a = new ExprToken("raw", "dcl");
                ExprToken b = new ExprToken("raw", "@" + (i+1));
                ExprToken c = new ExprToken("raw", "0");
                ExprResultToken temp = new ExprResultToken(new ExprToken[] { a, b, c});
                result[i] = temp;
            }
            return result;
        }

        static ExprResultToken[] initVariable(Line line)
        {
            // Token 1 is skipped and the expression is everything from token 2 on. A Line with a
            // single token makes GetRange throw.
            List<ExprToken> temp = convertToExprTree(line.tokenlist.GetRange(2, line.tokenlist.Count-2));
            // A single operand is declared directly; longer expressions become temporary steps,
            // then dcl of the name to what exprBreakdown reduced temp to.
            if (temp.Count > 1)
            {
                // exprBreakdown replaces temp with the reduced last group, which normally holds a
                // single temporary. For example, x = a + b * c gives mul b c @1, add a @1 @2, then
                // dcl x @2.
                List<ExprResultToken> result_exprtoken = exprBreakdown(ref temp);
                try
                {
                    // An empty reduced group makes this index throw. The exception is swallowed,
                    // so only the steps are returned and no dcl is added.
                    ExprToken last_token = temp[temp.Count - 1];
                    ExprToken cmd = new ExprToken("raw", "dcl");
                    ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);
                    ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, last_token });
                    result_exprtoken.Add(expr);
                }
                catch (Exception)
                {

                }
                return result_exprtoken.ToArray();
            } else
            {
                List<ExprResultToken> result_exprtoken = new List<ExprResultToken>();
                ExprToken cmd = new ExprToken("raw", "dcl");
                ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);
                // With no tokens after token 1, this index throws and the Line is reported as an
                // error.
                ExprToken value = new ExprToken("raw", line.tokenlist[2].value);
                ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, value });
                result_exprtoken.Add(expr);
                return result_exprtoken.ToArray();
            }
        }

        /// <summary>
        /// Like initVariable but for an existing name, which is set with asg.
        /// </summary>
        static ExprResultToken[] setVariable(Line line)
        {
            List<ExprToken> temp = convertToExprTree(line.tokenlist.GetRange(2, line.tokenlist.Count-2));
            List<ExprResultToken> result_exprtoken;
            if (temp.Count > 1)
            {
                result_exprtoken = exprBreakdown(ref temp);
                try
                {
                    ExprToken last_token = temp[temp.Count - 1];
                    ExprToken cmd = new ExprToken("raw", "asg");
                    ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);
                    ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, last_token });
                    result_exprtoken.Add(expr);
                }
                catch (Exception)
                {

                }
            }
            else
            {
                result_exprtoken = new List<ExprResultToken>();
                ExprToken cmd = new ExprToken("raw", "asg");
                ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);
                ExprToken value = new ExprToken("raw", line.tokenlist[2].value);
                ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, value });
                result_exprtoken.Add(expr);
            }
            return result_exprtoken.ToArray();
        }

        static ExprResultToken[] startLoop(Line line)
        {

            // The whole Line is converted, so the operands are tokens 2 and 4 of the for line.
            // Token 3 is not read: the emitted comparison is always >=.
            List<ExprToken> cmplist = convertToExprTree(line.tokenlist);
            ExprToken loop_begin = new ExprToken("raw", "loop" + loopCount + ":");

            ExprToken cmp = new ExprToken("raw", "cmp");
            ExprToken var1 = cmplist[2];
            ExprToken sign = new ExprToken("raw", ">=");
            ExprToken var2 = cmplist[4];
            ExprToken for_true = new ExprToken("raw", "lt" +loopCount);
            ExprToken for_false = new ExprToken("raw", "lf"+loopCount);

            ExprToken for_true_block = new ExprToken("raw", "lt" + loopCount + ":");
            ExprToken jmp = new ExprToken("raw", "jmp");
            ExprToken for_end = new ExprToken("raw", "lend" + loopCount);
            ExprToken for_false_block = new ExprToken("raw", "lf" + loopCount + ":");

            // For loop n this emits loopn:, cmp a >= b ltn lfn, ltn:, jmp lendn and lfn:. The body
            // follows lfn:, and endLoop closes it with jmp loopn and lendn:, so the ltn branch
            // jumps straight out of the loop.
            ExprResultToken loop = new ExprResultToken(new ExprToken[] {loop_begin });
            ExprResultToken cmp_block = new ExprResultToken(new ExprToken[] {cmp,var1, sign, var2, for_true, for_false});
            ExprResultToken cmp_true_block = new ExprResultToken(new ExprToken[] { for_true_block });
            ExprResultToken cmp_jmp_block = new ExprResultToken(new ExprToken[] {jmp, for_end });
            ExprResultToken cmp_false_block = new ExprResultToken(new ExprToken[] { for_false_block});

            return new ExprResultToken[] { loop, cmp_block, cmp_true_block, cmp_jmp_block, cmp_false_block};
        }
        /// <summary>
        /// Uses loopCount, which Main still holds at this loop's number; Main restores the outer
        /// number only after this returns.
        /// </summary>
        static ExprResultToken[] endLoop(Line line)
        {
            ExprToken jmpcmd = new ExprToken("raw", "jmp");
            ExprToken loop_back = new ExprToken("raw", "loop"+ loopCount);
            ExprToken lend = new ExprToken("raw", "lend" + loopCount +":");

            ExprResultToken jmp_back = new ExprResultToken(new ExprToken[] { jmpcmd, loop_back });
            ExprResultToken lend_block = new ExprResultToken(new ExprToken[] { lend });
            return new ExprResultToken[] { jmp_back, lend_block };
        }
        /// <summary>
        /// Only the second token is checked: "forward" becomes fwd and any other word throws, which
        /// Main records as an error. A line with no second token throws too.
        /// </summary>
        static ExprResultToken[] execute(Line line)
        {
            if (line.tokenlist[1] == "forward")
            {
                ExprToken cmd = new ExprToken("raw", "fwd");
                ExprResultToken result = new ExprResultToken(new ExprToken[] { cmd });
                return new ExprResultToken[] { result };
            } else
            {
                throw new Exception("Cannot find command");
            }
        }
        /// <summary>
        /// Maps left to lft and right to rgt; any other word, or no second token, throws.
        /// </summary>
        static ExprResultToken[] turn(Line line)
        {
            if (line.tokenlist[1] == "left")
            {
                ExprToken cmd = new ExprToken("raw", "lft");
                ExprResultToken result = new ExprResultToken(new ExprToken[] { cmd });
                return new ExprResultToken[] { result };
            } else if (line.tokenlist[1] == "right")
            {
                ExprToken cmd = new ExprToken("raw", "rgt");
                ExprResultToken result = new ExprResultToken(new ExprToken[] { cmd });
                return new ExprResultToken[] { result };
            } else
            {
                throw new Exception("Cannot find command");
            }
        }
        static ExprResultToken[] sense(Line line)
        {
            List<ExprToken> variables = convertToExprTree(line.tokenlist);
            ExprToken cmd = new ExprToken("raw", "sns");
            // The sensed name is token 2 of the whole Line and must already be declared. It
            // becomes the single operand of sns, printed as "sns x".
            if (!variableExist(variables[2].ToString()))
            {
                throw new Exception("Variable " + variables[2]+ " not found");
            }
            ExprResultToken result = new ExprResultToken(new ExprToken[] { cmd , variables[2]});
            return new ExprResultToken[] { result };
        }
        /// <summary>
        /// Uses the same comparison layout as startLoop with tn and fn labels: cmp a &gt;= b tn fn,
        /// then tn: so that the then-body follows. The fn: label is emitted only by elseCMD, and
        /// endn: only by endIfCMD.
        /// </summary>
        static ExprResultToken[] ifCMD(Line line)
        {
            List<ExprToken> cmplist = convertToExprTree(line.tokenlist);
            ExprToken cmp = new ExprToken("raw", "cmp");
            ExprToken var1 = cmplist[2];
            ExprToken sign = new ExprToken("raw", ">=");
            ExprToken var2 = cmplist[4];
            ExprToken for_true = new ExprToken("raw", "t" + ifCount);
            ExprToken for_false = new ExprToken("raw", "f" + ifCount);

            ExprToken for_true_block = new ExprToken("raw", "t"+ ifCount + ":");

            ExprResultToken cmp_block = new ExprResultToken(new ExprToken[] { cmp, var1, sign, var2, for_true, for_false});
            ExprResultToken cmp_true_block = new ExprResultToken(new ExprToken[] { for_true_block });

            return new ExprResultToken[] { cmp_block, cmp_true_block };
        }
        /// <summary>
        /// Ends the then-body with a jump past the else part, then opens the else part at fn:. It
        /// pairs with the innermost open if through ifCount.
        /// </summary>
        static ExprResultToken[] elseCMD(Line line)
        {
            ExprToken jmpcmd = new ExprToken("raw", "jmp");
            ExprToken end_if = new ExprToken("raw", "end" + ifCount);
            ExprToken for_false_block = new ExprToken("raw", "f"+ifCount+":");

            ExprResultToken result = new ExprResultToken(new ExprToken[] { jmpcmd, end_if });
            ExprResultToken false_block = new ExprResultToken(new ExprToken[] { for_false_block });

            return new ExprResultToken[] { result , false_block};
        }
        /// <summary>
        /// Emits jmp endn directly followed by endn:, closing whichever branch came last; Main
        /// restores the outer if's number afterwards.
        /// </summary>
        static ExprResultToken[] endIfCMD(Line line)
        {
            ExprToken jmpcmd = new ExprToken("raw", "jmp");
            ExprToken end_if = new ExprToken("raw", "end" + ifCount);
            ExprToken end_if_decl = new ExprToken("raw", "end" + ifCount + ":");
            ExprResultToken result = new ExprResultToken(new ExprToken[] { jmpcmd, end_if});
            ExprResultToken end_if_block = new ExprResultToken(new ExprToken[] { end_if_decl });
            return new ExprResultToken[] { result, end_if_block };
        }

        /// <summary>
        /// Wraps every Token as a raw ExprToken with the same text, keeping order; no grouping
        /// happens here.
        /// </summary>
        static List<ExprToken> convertToExprTree(List<Token> tokens)
        {
            List<ExprToken> list = new List<ExprToken>();
            for (int i = 0; i < tokens.Count; i++)
            {
                list.Add(new ExprToken("raw", tokens[i].value));
            }
            return list;
        }

        /// <summary>
        /// Splits an infix expression into three-operand steps. A first pass uses a stack to cut
        /// out each parenthesised group when its ")" arrives, queues the group and leaves a nested
        /// token in its place. The leftover top level is queued last, and then each group is
        /// reduced in queue order.
        /// </summary>
        static List<ExprResultToken> exprBreakdown(ref List<ExprToken> line)
        {
            List<ExprResultToken> steps = new List<ExprResultToken>();
            Queue<ExprResultToken> breakupQueue = new Queue<ExprResultToken>();
            Stack<ExprToken> stack = new Stack<ExprToken>();
            // Only raw tokens are examined, and convertToExprTree makes every token raw.
            foreach (ExprToken item in line)
            {
                if (item.getType() == "raw")
                { 
                    // Pops back to the matching "(" and reverses to restore source order. For
                    // example, a * (b + c) queues [b + c] and leaves a, * and a nested token on
                    // the stack. A ")" with no "(" below it empties the stack, and Pop throws.
                    if (item == ")")
                    {
                        List<ExprToken> temp = new List<ExprToken>();
                        ExprToken etoken = stack.Pop();
                        while ( etoken != "(")
                        {
                            temp.Add(etoken);
                            etoken = stack.Pop();
                        }
                        temp.Reverse();
                        ExprResultToken breakdown = new ExprResultToken(temp.ToArray());
                        breakupQueue.Enqueue(breakdown);
                        // The nested token's type is the group's 1-based queue position, not a
                        // temporary number. It is pushed directly, without the name check below.
                        stack.Push(new ExprToken("@"+(breakupQueue.Count), breakdown));
                    }
                    else
                    {
                        // Every other token must be a bracket, an operator, an @ temporary, an
                        // integer or a declared name; anything else fails the whole Line.
                        if (item != "(" && item != "+" && item != "-" && item != "*" && item != "/" && item.ToString()[0] != '@' && !isNumber(item.ToString()) && !variableExist(item.ToString()))
                        {
                            throw new Exception("No variable found error occured for " + item);
                        }
                        stack.Push(item);
                    }
                }
            }
            // What remains on the stack is the top level, with each closed group replaced by its
            // nested token. Popping and then reversing restores left-to-right order.
            List<ExprToken> lastExpr = new List<ExprToken>();
            while (stack.Count !=0)
            {
                ExprToken item = stack.Pop();
                lastExpr.Add(item);
            }
            lastExpr.Reverse();
            ExprResultToken lastBreakup = new ExprResultToken(lastExpr.ToArray());
            breakupQueue.Enqueue(lastBreakup);
            // Each step writes into a temporary of its own, "@" + (counter + 1); a nested group
            // token prints its group, which by then has shrunk to the temporary of its last step.
            int counter = 0;
            // Queue order puts every inner group before any group containing it, because a group
            // is queued when its ")" is read.
            foreach (ExprResultToken item in breakupQueue)
            {
                bool status = false;
                while (!status)
                {
                    bool value_return = false;
                    // Multiplications go first, leftmost first. Each one replaces arg1 * arg2 in
                    // place with the new temporary and records mul arg1 arg2 @n. For example,
                    // [a,+,b,*,c] becomes [a,+,@1].
                    for (int j = 0; j < item.container.Count; j++)
                    {
                        if (item.container[j] == "*")
                        {
                            ExprToken arg1 = item.container[j - 1];
                            ExprToken arg2 = item.container[j + 1];
                            item.container.RemoveAt(j + 1);
                            item.container.RemoveAt(j);
                            item.container[j - 1] = new ExprToken("raw", "@" + (counter + 1));
                            value_return = true;

                            ExprToken cmd = new ExprToken("raw", "mul");
                            ExprToken target = new ExprToken("raw", "@" + (counter + 1));
                            ExprResultToken result_temp = new ExprResultToken(new ExprToken[] { cmd, arg1, arg2, target});
                            steps.Add(result_temp);
                            counter++;
                            // Resetting j restarts the scan after the list shrank by two; the
                            // loop's j++ makes it resume at index 1.
                            j = 0;
                        }
                    }
                    // + and - share one left-to-right scan, so a - b + c becomes sub a b @1, then
                    // add @1 c @2.
                    for (int j = 0; j < item.container.Count; j++)
                    {

                        ExprToken a = item.container[j];
                        if (a == "+")
                        {
                            ExprToken arg1 = item.container[j - 1];
                            ExprToken arg2 = item.container[j + 1];
                            item.container.RemoveAt(j +1);
                            item.container.RemoveAt(j);
                            item.container[j - 1] = new ExprToken("raw","@"+ (counter + 1));
                            value_return = true;

                            ExprToken cmd = new ExprToken("raw", "add");
                            ExprToken target = new ExprToken("raw", "@" + (counter + 1));
                            ExprResultToken result_temp = new ExprResultToken(new ExprToken[] { cmd, arg1, arg2, target });
                            steps.Add(result_temp);
                            counter++;
                            j = 0;
                        }
                        else if (a == "-")
                        {
                            ExprToken arg1 = item.container[j - 1];
                            ExprToken arg2 = item.container[j + 1];
                            item.container.RemoveAt(j + 1);
                            item.container.RemoveAt(j);
                            item.container[j - 1] = new ExprToken("raw", "@"+(counter+1));
                            value_return = true;

                            ExprToken cmd = new ExprToken("raw", "sub");
                            ExprToken target = new ExprToken("raw", "@"+(counter + 1));
                            ExprResultToken result_temp = new ExprResultToken(new ExprToken[] { cmd, arg1, arg2, target });
                            steps.Add(result_temp);
                            counter++;
                            j = 0;
                        }
                        
                    }
                    // The group is scanned again until a full pass makes no reduction.
                    status = !value_return;
                }
            }
            // line is handed back as the reduced last group: the last step's temporary, or the
            // lone operand of a group such as (x) that needed no step.
            line = lastBreakup.container;
            return steps;
        }
    }
}
