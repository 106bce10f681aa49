using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace highlevelanguage
{
    class Program
    {
        /// <summary>
        /// Label numbers start at 1, which gives loop1, lt1, lf1, lend1 and so on. loopCount and
        /// ifCount hold the innermost open block's number, so its start and its end share it; a
        /// new block takes the next number after loopTotal or ifTotal, and the outer block's
        /// number comes back at its end.
        /// </summary>
        private static int loopCount = 1;
        private static int ifCount = 1;
        private static int loopTotal = 0;
        private static int ifTotal = 0;
        private static Stack<int> outerLoops = new Stack<int>();
        private static Stack<int> outerIfs = new Stack<int>();
        /// <summary>
        /// Keys are declared variable names. exprBreakdown reads this list to reject undeclared
        /// names.
        /// </summary>
        private static Dictionary<string, string> variableList;
        static void Main(string[] args)
        {
            GParser egtParser = new GParser();
            egtParser.Setup("maingrammar.egt");

            // With no arguments, input.txt and output.txt in the working directory are used.
            if(args.Length == 0)
            args = new string[] { "input.txt", "output.txt" };

            if (args.Length >= 2)
            {
                
                //Get file streams for input and output
                StreamReader reader = new StreamReader(args[0]);
                StreamWriter writer = new StreamWriter(args[1]);

                //Create new reader to be parsed by the parser
                string line = "";
                string input = "";

                //read the stream through a loop and store all the lines as input
                while ((line = reader.ReadLine()) != null)
                {
                    if (line != "")
                    {
                        // Every kept line gets a leading space and a CRLF, and blank lines are
                        // dropped. Parser line numbers therefore count only non-empty lines. An
                        // error reported as "Line #n" counts only lines holding tokens.
                        input = input + " " + line + "\r\n";
                    }
                }

                //parse the file into a StringReader as that is what the parser expects in this case.
                if (egtParser.Parse(new StringReader(input )))
                {
                    //get the current parsed lines
                    List<Line> lineList = egtParser.lines;
                    //this is the return value where a converted assembly token will be stored
                    List<ExprResultToken> AssemblyCode = new List<ExprResultToken>();
                    //stores the errors throw while parsing in forms of a line of text
                    List<string> error = new List<string>();
                    //stores the variable into a dictionary in which the name is the key
                    variableList = new Dictionary<string, string>();

                    for (int i = 0; i < lineList.Count; i++)
                    {
                        //Create temp expression tokens in array form to be found by following switch statements.
                        ExprResultToken[] tokens = new ExprResultToken[] { };
                        try
                        {
                            //Language conversion process through switch cases that obtains the first token in the current line.
                            switch (lineList[i].tokenlist[0].ToString())
                            {
                                //looking for "execute" token in the first token
                                case "execute":
                                    tokens = execute(lineList[i]);
                                    break;

                                //looking for "turn" token in the first token
                                case "turn":
                                    tokens = turn(lineList[i]);
                                    break;

                                //looking for "sense" token in the first token
                                case "sense":
                                    tokens = sense(lineList[i]);
                                    break;

                                //looking for "for" token in the first token
                                case "for":
                                    //Since we need a return value that can be processed in different ways (from dcl @ value to asg @, value)
                                    //We use Expression result that can be broken down into individual commands that can be modified by the expression breakdown function
                                    outerLoops.Push(loopCount);
                                    loopCount = ++loopTotal;
                                    tokens = startLoop(lineList[i]);
                                    break;

                                //looking for "end" token in the first token
                                case "end":
                                    tokens = endLoop(lineList[i]);
                                    loopCount = outerLoops.Pop();
                                    break;

                                //looking for "if" token in the first token
                                case "if":
                                    outerIfs.Push(ifCount);
                                    ifCount = ++ifTotal;
                                    tokens = ifCMD(lineList[i]);
                                    break;

                                //looking for "else" token in the first token
                                case "else":
                                    tokens = elseCMD(lineList[i]);
                                    break;

                                //looking for "end if" token in the first token
                                case "end if":
                                    tokens = endIfCMD(lineList[i]);
                                    ifCount = outerIfs.Pop();
                                    break;

                                //looking for whether it is setting variables or initializing variables.
                                // in this part, we look at the first token in the line and look for the variable with the same name.
                                // if variable does not exist, add it as initialize it
                                // if variable exist set it
                                default:
                                    try
                                    {
                                        // Dictionary.Add throws on a duplicate key, and that throw
                                        // is the test for whether a name was seen before. The
                                        // first use of a name goes to initVariable and every later
                                        // use goes to setVariable. The stored value is just the
                                        // name again and is never read.
                                        variableList.Add(lineList[i].tokenlist[0].ToString(), lineList[i].tokenlist[0].ToString());

                                        //if above proceeded normally, that means variable does not exist. Therefore create variable
                                        tokens = initVariable(lineList[i]);
                                    }
                                    catch (Exception e)
                                    {
                                        //if above throws an exception, that means variable already exist. Therefore just assign value to current variable
                                        tokens = setVariable(lineList[i]);
                                    }
                                    break;
                            }
                        }
                        catch(Exception e)
                        {
                            // Any exception while converting a line, including an unknown variable
                            // or a bad command, becomes a numbered message, and processing moves
                            // on to the next line.
                            error.Add("Line #" + (i+1).ToString() + " " + e.Message);
                        }
                        AssemblyCode.AddRange(tokens);
                    }

                    //look for @number and find the highest number 
                    int prependVariable = 0;

                    // Finds the highest temp number @n used by arithmetic, dcl or asg lines so
                    // that @1..@n can be declared up front. Example: if @1 and @3 appear,
                    // prependVariable ends at 3.
                    foreach(var item in AssemblyCode)
                    {
                        //Search for the maximum value of temp variable in the converted lines.
                        if (item.container[0] == "add" || item.container[0] == "sub" || item.container[0] == "mul" || item.container[0] == "dcl" || item.container[0] == "asg") {
                            for(int i =1; i < item.container.Count; i++)
                            {
                                if (item.container[i].ToString()[0] == '@')
                                {
                                    // Everything after the '@' must parse as an int, or int.Parse
                                    // throws here. That exception is outside the per-line try, so
                                    // it is not turned into a "Line #" error.
                                    int tempNumber = int.Parse(item.container[i].ToString().Substring(1));
                                    if (tempNumber > prependVariable) prependVariable = tempNumber;
                                }
                            }
                        }
                    }

                    //Array for storing prepending variables.
                    ExprResultToken[] prepending = prepend(prependVariable);
                    // With no temps, prepend(0) returns an empty array and nothing is inserted.
                    if (prependVariable > 0)
                    {
                        //Insert the prepending variable to the index 0,0
                        AssemblyCode.InsertRange(0, prepending);
                    }



                    //Only perform if the parser was successful
                    if(error.Count == 0)
                    {
                        //Write each line into a file. Since expression results store lines as array of strings, It needs to be processsed
                        //so the file can be writen in an assembly type format.
                        foreach(var item in AssemblyCode)
                        {
                            // Arithmetic, dcl and asg entries are written as opcode, a space, then
                            // comma-separated operands ending in CRLF. Example: {add, x, y, @1} is
                            // written as "add x, y, @1".
                            if (item.container[0] == "add" || item.container[0] == "sub" || item.container[0] == "mul" || item.container[0] == "dcl" || item.container[0] == "asg")
                            {
                                for (int i = 0; i < item.container.Count; i++)
                                {
                                    //Basically an array holding command and variable indices

                                    writer.Write(item.container[i]);
                                    
                                    //array position 0 is the command. Ex) add or dcl
                                    //array position 1 is the variable. Ex) @1
                                    //array position 2+ can be a variable or a value.  
                                    if (i + 1 != item.container.Count && i != 0)
                                    {
                                        //seperate the different sources with commas.
                                        //This does not occur if 
                                        //* if current line is near the end of the expression future line does not exist.
                                        //* current line is the first line of the array as different formatting is applied
                                        writer.Write(", ");
                                    }
                                    else if(i == 0)
                                    {
                                        writer.Write(" ");
                                    }
                                    else
                                    {
                                        writer.Write("\r\n");
                                    }
                                }
                            }
                            else
                            {
                                // Other entries such as labels, jumps, cmp, fwd and sns use
                                // ExprResultToken.ToString and are joined by single spaces.
                                // Example: "cmp x >= 5 lt1 lf1".
                                writer.WriteLine(item.ToString());
                            }

                        }

                    }
                    else
                    {
                        foreach(string eachLine in error)
                        {
                            Console.WriteLine(eachLine);
                        }
                    }

                    
                }
                else
                {
                    Console.WriteLine(egtParser.FailMessage);
                }
                reader.Close();
                writer.Close();
            }
            // Waits for Enter so the console stays open after the messages are printed.
            Console.ReadLine();
        }

        //Verify if the variable is on the variableList
        private static bool variableExist(string name)
        {
            try
            {
                string exist = variableList[name];
                return true;
            }catch(Exception e)
            {
                return false;
            }
        }

        //A way to verify whether the specific token is numbers or not
        private static bool isNumber(string value)
        {
            try
            {
                int number = int.Parse(value);
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }

        //prepend method that instantiate a integer and relays it to expression result tree.
        private static ExprResultToken[] prepend(int val)
        {
            // Builds one "dcl @k 0" entry for each k from 1 to val, in ascending order. Example:
            // val 2 gives dcl @1 0 and dcl @2 0, which are written as "dcl @1, 0" and "dcl @2, 0".
            ExprResultToken[] prepended = new ExprResultToken[val];

            for (int i = 0; i < val; i++)
            {
                ExprToken cmd = new ExprToken("raw", "dcl");
                ExprToken variable = new ExprToken("raw", "@" + (i+1));
                ExprToken initval = new ExprToken("raw", "0");

                ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, initval });

                prepended[i] = expr;
            }
            return prepended;
        }

        //convert each line to an expression that can converted into assembly syntax
        private static ExprResultToken[] initVariable(Line line)
        {
            // Skips the name and the "=" token, leaving only the right-hand side. A single
            // remaining token takes the else branch as a plain "dcl name value".
            List<ExprToken> toExpr = convertToExprTree(line.tokenlist.GetRange(2, line.tokenlist.Count - 2));
            List<ExprResultToken> converted;
            if (toExpr.Count > 1)
            {
                // exprBreakdown rewrites toExpr through the ref parameter to the expression's
                // result and returns the instructions in the order they must run.
                converted = exprBreakdown(ref toExpr);

                try
                {
                    //Instantiate previous expression result strings to variable
                    ExprToken lastToken = toExpr[toExpr.Count - 1];

                    ExprToken cmd = new ExprToken("raw", "dcl");
                    ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);

                    ExprResultToken instanceExpr = new ExprResultToken(new ExprToken[] { cmd, variable, lastToken });
                    converted.Add(instanceExpr);
                }
                catch(Exception e)
                {

                }
                return converted.ToArray();
            }
            else
            {
                converted = new List<ExprResultToken>();

                ExprToken cmd = new ExprToken("raw", "dcl");
                ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);
                ExprToken value = new ExprToken("raw", line.tokenlist[2].value);

                ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, value });
                converted.Add(expr);
                return converted.ToArray();
            }
           
        }
        private static ExprResultToken[] setVariable(Line line)
        {
            // Same right-hand-side slice as initVariable. The result is stored with asg because
            // the variable already exists.
            List<ExprToken> toExpr = convertToExprTree(line.tokenlist.GetRange(2, line.tokenlist.Count - 2));
            List<ExprResultToken> converted;
            if (toExpr.Count > 1)
            {
                converted = exprBreakdown(ref toExpr);

                try
                {
                    //Instantiate previous expression result strings to variable
                    ExprToken lastToken = toExpr[toExpr.Count - 1];

                    ExprToken cmd = new ExprToken("raw", "asg");
                    ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);

                    ExprResultToken instanceExpr = new ExprResultToken(new ExprToken[] { cmd, variable, lastToken });
                    converted.Add(instanceExpr);
                }
                catch (Exception e)
                {

                }
            }
            else
            {
                converted = new List<ExprResultToken>();

                ExprToken cmd = new ExprToken("raw", "asg");
                ExprToken variable = new ExprToken("raw", line.tokenlist[0].value);
                ExprToken value = new ExprToken("raw", line.tokenlist[2].value);

                ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, variable, value });
                converted.Add(expr);
            }

            return converted.ToArray();
        }

        //create for loop equivalent. First create a condition comparison and a jump statement. Then create entry point in language
        private static ExprResultToken[] startLoop(Line line)
        {
            // Expects the condition variable at token index 2 and the bound at index 4 of the
            // "for" line. The comparison emitted is always ">=".
            List<ExprToken> loopExpr = convertToExprTree(line.tokenlist);

            ExprToken label = new ExprToken("raw", "loop"+ loopCount + ":");
            ExprToken cmd = new ExprToken("raw", "cmp");
            ExprToken var = loopExpr[2];
            ExprToken op = new ExprToken("raw", ">=");
            ExprToken val = loopExpr[4];
            ExprToken t = new ExprToken("raw", "lt" + loopCount);
            ExprToken f = new ExprToken("raw", "lf" + loopCount);
            ExprToken ltt = new ExprToken("raw", "lt" + loopCount + ":");
            ExprToken jmp = new ExprToken("raw", "jmp");
            ExprToken jmpTarget = new ExprToken("raw", "lend" + loopCount);
            ExprToken lff = new ExprToken("raw", "lf" + loopCount + ":");

            ExprResultToken labelExpr = new ExprResultToken(new ExprToken[] { label });
            ExprResultToken condExpr = new ExprResultToken(new ExprToken[] { cmd, var, op, val, t, f });
            ExprResultToken lttExpr = new ExprResultToken(new ExprToken[] { ltt });
            ExprResultToken jmpExpr = new ExprResultToken(new ExprToken[] { jmp, jmpTarget });
            ExprResultToken lffExpr = new ExprResultToken(new ExprToken[] { lff });

            // Order matters: loopN: then cmp var >= val ltN lfN, then ltN: jmp lendN, then lfN:
            // where the body follows. When the compare takes ltN, control jumps past the body to
            // lendN.
            return new ExprResultToken[] { labelExpr, condExpr, lttExpr, jmpExpr, lffExpr };
        }

        //create the end of the loop through jump statements.
        private static ExprResultToken[] endLoop(Line line)
        {
            ExprToken jmp = new ExprToken("raw", "jmp");
            ExprToken jmploop = new ExprToken("raw", "loop" + loopCount);
            ExprToken bridge = new ExprToken("raw", "lend" + loopCount + ":");

            ExprResultToken loopExpr = new ExprResultToken(new ExprToken[] { jmp, jmploop });
            ExprResultToken bridgeExpr = new ExprResultToken(new ExprToken[] { bridge });

            // Jumps back to loopN to re-test the condition, then places the lendN: label that the
            // exit jump in startLoop targets.
            return new ExprResultToken[] { loopExpr, bridgeExpr };
        }

        //management of execute command
        private static ExprResultToken[] execute(Line line)
        {
            //Exampe. 
            //Input
            //execute forward;
            //Output
            //fwd

            //Only accepts forward command.
            if (line.tokenlist[1] == "forward")
            {
                ExprToken cmd = new ExprToken("raw", "fwd");
                ExprResultToken resultexpr = new ExprResultToken(new ExprToken[] { cmd });
                return new ExprResultToken[] { resultexpr };

            }
            else
            {
                throw new Exception("Cannot find command");
            }
        }

        //management of turn command
        private static ExprResultToken[] turn(Line line)
        {
            ///Example
            ///input
            ///turn left;
            ///or right;
            ///put those into corresponding movement.
            if (line.tokenlist[1] == "left")
            {
                ExprToken cmd = new ExprToken("raw", "lft");
                ExprResultToken resultexpr = new ExprResultToken(new ExprToken[] { cmd });
                return new ExprResultToken[] { resultexpr };
            }else if (line.tokenlist[1] == "right")
            {
                ExprToken cmd = new ExprToken("raw", "rgt");
                ExprResultToken resultexpr = new ExprResultToken(new ExprToken[] { cmd });
                return new ExprResultToken[] { resultexpr };
            }
            else
            {
                throw new Exception("Cannot find command");
            }
        }

        //management of sense command
        private static ExprResultToken[] sense(Line line)
        {
            List<ExprToken> sns = convertToExprTree(line.tokenlist);
            ExprToken cmd = new ExprToken("raw", "sns");
            // Emits "sns" followed by the name, the third token of the line.
            ExprResultToken expr = new ExprResultToken(new ExprToken[] { cmd, sns[2] });
            return new ExprResultToken[] { expr };
        }

        //Generate a label for the statement as well as a condition comparison and jump statement
        private static ExprResultToken[] ifCMD(Line line)
        {
            // Like startLoop, this expects the variable at index 2 and the value at index 4 of the
            // "if" line, and it always compares with ">=".
            List<ExprToken> ifexpr = convertToExprTree(line.tokenlist);

            ExprToken cmd = new ExprToken("raw", "cmp");
            ExprToken var = ifexpr[2];
            ExprToken op = new ExprToken("raw", ">=");
            ExprToken val = ifexpr[4];
            ExprToken t = new ExprToken("raw", "t" + ifCount);
            ExprToken f = new ExprToken("raw", "f" + ifCount);
            ExprToken label = new ExprToken("raw", "t" + ifCount + ":");

            ExprResultToken condExpr = new ExprResultToken(new ExprToken[] { cmd, var, op, val, t, f });
            ExprResultToken labelExpr = new ExprResultToken(new ExprToken[] { label });

            // The tN: label directly follows the compare, so the true branch falls through into
            // the lines after the "if".
            return new ExprResultToken[] { condExpr, labelExpr };
        }

        //Generate else command from the language into assembly syntax
        private static ExprResultToken[] elseCMD(Line line)
        {
            ExprToken jmp = new ExprToken("raw", "jmp");
            ExprToken jmpTarget = new ExprToken("raw", "end" + ifCount);
            ExprToken bridge = new ExprToken("raw", "f" + ifCount + ":");

            ExprResultToken jmpExpr = new ExprResultToken(new ExprToken[] { jmp, jmpTarget });
            ExprResultToken bridgeExpr = new ExprResultToken(new ExprToken[] { bridge });

            // Ends the true branch with a jump to endN, then places fN: so the false branch starts
            // here.
            return new ExprResultToken[] { jmpExpr, bridgeExpr};
        }

        //Generate end if command from the language into assembly syntax
        private static ExprResultToken[] endIfCMD(Line line)
        {
            ExprToken jmp = new ExprToken("raw", "jmp");
            ExprToken jmpTarget = new ExprToken("raw", "end" + ifCount);
            ExprToken bridge = new ExprToken("raw", "end" + ifCount + ":");

            ExprResultToken jmpExpr = new ExprResultToken(new ExprToken[] { jmp, jmpTarget });
            ExprResultToken bridgeExpr = new ExprResultToken(new ExprToken[] { bridge });

            // Emits a jump to endN and then the endN: label itself.
            return new ExprResultToken[] { jmpExpr, bridgeExpr };
        }

        //return the tokens as an expression token
        private static List<ExprToken> convertToExprTree(List<Token> tokens)
        {
            List<ExprToken> expr = new List<ExprToken>();
            for (int i = 0; i < tokens.Count; i++)
            {
                expr.Add(new ExprToken("raw", tokens[i].value));
            }
            return expr;
        }

        //breakdown the expression tokens into its derivatives. This includes stripping the parenthesis and extract individual tokens
        private static List<ExprResultToken> exprBreakdown(ref List<ExprToken> line)
        {
            List<ExprResultToken> returnval = new List<ExprResultToken>();
            Queue<ExprResultToken> childExpr = new Queue<ExprResultToken>();
            Stack<ExprToken> stck = new Stack<ExprToken>();

            foreach (ExprToken item in line)
            {
                if (item.getType() == "raw")
                {
                    // On ")", tokens are popped back to the matching "(". This throws if the stack
                    // runs out first.
                    if (item == ")")
                    {
                        //Once arrived at a right parenthesis, stack up expression tokens until left parenthesis is found
                        List<ExprToken> temp = new List<ExprToken>();
                        ExprToken chr = stck.Pop();

                        while (chr != "(")
                        {
                            temp.Add(chr);
                            chr = stck.Pop();
                        }

                        //reverse the list as it is a stack, so last on first out
                        temp.Reverse();

                        //put it into an expression result
                        ExprResultToken prnths = new ExprResultToken(temp.ToArray());

                        //Mark it as an expression result and use it as a temp variable
                        childExpr.Enqueue(prnths);
                        // The group's type string becomes "@" plus the queue length, so the first
                        // group is @1 and the second @2.
                        stck.Push(new ExprToken("@" + childExpr.Count.ToString(), prnths));
                    }
                    else
                    {
                        //Check whether the current token is an seperator
                        if (item != "(" && item != "+" && item != "-" && item != "*" && item != "/" && item.ToString()[0] != '@' && !isNumber(item.ToString()))
                        {
                            //Check whether the current token is a keyword like + or -
                            //This specific section, any variable or number can pass so it is safe to assume that the input is corrupted or variable is not instantiated yet.
                            if (!variableExist(item.ToString()))
                            {
                                throw new Exception("No variable found error occured for " + item);
                            }
                        }

                        //just stack up the tokens with or without parenthesis to pass to next switch case in the for loop
                        stck.Push(item);
                    }
                }
            }

            //Finally stack up the tokens that exist in the child expression result into the main expression result
            List<ExprToken> final = new List<ExprToken>();
            while(stck.Count != 0)
            {
                ExprToken chr = stck.Pop();
                final.Add(chr);
            }
            // Popping reverses the order, so reversing again restores left-to-right order.
            final.Reverse();
            ExprResultToken resultToken = new ExprResultToken(final.ToArray());
            childExpr.Enqueue(resultToken);

            //Second breakdown time
            int stepCount = 0;
            // stepCount counts the steps, and each step writes into a temp of its own,
            // @stepCount+1. A group token prints its group, which by then has shrunk to the
            // temp of its last step, so later expressions refer to it.
            foreach (ExprResultToken item in childExpr)
            {
                //When equal operator is not encountered, iterrate through the expression looking for asterix mark
                //When it arrives, save the two tokens before and after the asterix mark.
                //Replace asterix mark with token with reffed as a temp variable.
                //"variable"(@1) = @1 + "next token"
                bool iter = false;
                while (!iter)
                {
                    bool opDetected = false;
                    // All "*" steps are reduced before any "+" or "-", which gives multiplication
                    // higher precedence. Example: "2 + 3 * x" gives mul 3, x, @1 and then add 2,
                    // @1, @2.
                    for (int i = 0; i < item.container.Count; i++)
                    {
                        ExprToken current = item.container[i];
                        if (current == "*")
                        {
                            
                            // Assumes an operand on each side of the operator. An operator at
                            // either end makes the index go out of range.
                            ExprToken op1 = item.container[i-1];
                            ExprToken op2 = item.container[i+1];

                            //remove the values instead of replacing the values as it will remove the indices of the container
                            item.container.RemoveAt(i +1);
                            item.container.RemoveAt(i);
                            // Example: "a * b * c" gives mul a, b, @1 and then mul @1, c, @2.
                            item.container[i - 1] = new ExprToken("raw", "@" + (stepCount+1));

                            opDetected = true;

                            //store the op1 op2 into a sperate variable with @num referencd as a temp variable to be used as a result
                            ExprToken cmd = new ExprToken("raw", "mul");
                            ExprToken target = new ExprToken("raw", "@" + (stepCount+1));
                            ExprResultToken stepExpr = new ExprResultToken(new ExprToken[] { cmd, op1, op2, target});

                            //Write somewhere as order matters
                            returnval.Add(stepExpr);
                            stepCount++;

                        //When addition operator is not encountered, iterrate through the expression looking for plus mark
                        //When it arrives, save the two tokens before and after the plus mark.
                        //Replace plus mark with token with reffed as a temp variable.
                        //"variable"(@1) = @1 + "next token"
                            //Start from beginning
                            i = 0;
                        }
                    }

                    // "+" and "-" are reduced in one left-to-right scan so they keep equal
                    // precedence. Example: "a - b + c" subtracts first.
                    for (int i = 0; i < item.container.Count; i++)
                    {
                        ExprToken current = item.container[i];
                        if (current == "+")
                        {
                            ExprToken op1 = item.container[i - 1];
                            ExprToken op2 = item.container[i + 1];
                            //remove the values instead of replacing the values as it will remove the indices of the container
                            item.container.RemoveAt(i + 1);
                            item.container.RemoveAt(i);
                           item.container[i - 1] = new ExprToken("raw", "@" + (stepCount+1));

                            opDetected = true;

                            //store the op1 op2 into a sperate variable with @num referencd as a temp variable to be used as a result
                            ExprToken cmd = new ExprToken("raw", "add");
                            ExprToken target = new ExprToken("raw", "@" + (stepCount+1));
                            ExprResultToken stepExpr = new ExprResultToken(new ExprToken[] { cmd, op1, op2, target });

                            //Write somewhere as order matters
                            returnval.Add(stepExpr);
                            stepCount++;

                        //Start from beginning
                            i = 0;
                            //When subtraction operator is not encountered, iterrate through the expression looking for plus mark
                            //When it arrives, save the two tokens before and after the plus mark.
                            //Replace plus mark with token with reffed as a temp variable.
                            //"variable"(@1) = @1 + "next token"
                        }
                        else if (current == "-")
                        {
                            ExprToken op1 = item.container[i - 1];
                            ExprToken op2 = item.container[i + 1];

                            //remove the values instead of replacing the values as it will remove the indices of the container
                            item.container.RemoveAt(i + 1);
                            item.container.RemoveAt(i);
                            item.container[i - 1] = new ExprToken("raw", "@" + (stepCount+1));

                            opDetected = true;

                            //store the op1 op2 into a sperate variable with @num referencd as a temp variable to be used as a result
                            ExprToken cmd = new ExprToken("raw", "sub");
                            ExprToken target = new ExprToken("raw", "@" + (stepCount+1));
                            ExprResultToken stepExpr = new ExprResultToken(new ExprToken[] { cmd, op1, op2, target });

                            //Write somewhere as order matters
                            returnval.Add(stepExpr);
                            stepCount++;

                            //Start from beginning
                            i = 0;                           
                        }
                    }

                    // The loop repeats until a full pass finds no operator, leaving only the
                    // result temp.
                    iter = !opDetected;
                }
            }

            // line is handed back as the reduced last group: the last step's temp, or the lone
            // operand of a group such as (x) that needed no step.
            line = resultToken.container;

            //Return it as an expression result list
            return returnval;
        }
    }

    //Own custom structure for expression result tokens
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
            string s = "";
            for(int i = 0; i < container.Count;i++)
            {
                ExprToken chr = container[i];
                // Grouped tokens print their contents, which exprBreakdown shrinks to the temp
                // holding the group's result.
                s = s + chr;

                if(i+1 != container.Count)
                {
                    s = s + " ";
                }
            }

            return s;
        }
    }
    
    //Own custom structure for expression tokens
    //splits into value or object depending on the expression result
    class ExprToken
    {
        private string type;
        private string rval;

        private ExprResultToken refVal;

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
            return this.type;
        }

        public object getValue()
        {
            if (type == "raw")
            {
                return rval;
            }
            else
            {
                return refVal;
            }
        }

        public override string ToString()
        {
            if (type == "raw")
            {
                return rval;
            }
            else
            {
                return refVal.ToString();
            }

        }

        /// <summary>
        /// Compares by rendered text only, so a raw token and a group that render the same text are
        /// treated as equal.
        /// </summary>
        public static bool operator==(ExprToken token, string value)
        {
            if(token.ToString() == value)
            {
                return true;
            }
            return false;
        }

        public static bool operator!=(ExprToken token, string value)
        {
            if (token.ToString() != value)
            {
                return true;
            }
            return false;
        }
    }

    //Own custom structure for lines
    class Line
    {
        /// <summary>
        /// The parser line number this Line was created for. GParser compares it to tell when a
        /// new line begins.
        /// </summary>
        public int line;
        public List<Token> tokenlist = new List<Token>();
        public Line(int line)
        {
            this.line = line;
        }
        public override string ToString()
        {
            string values = "";
            // Joins the tokens with single spaces and no trailing space.
            for (int i = 0; i < tokenlist.Count; i++)
            {
                values = values + tokenlist[i];

                if (i + 1 != tokenlist.Count)
                {
                    values = values + " ";
                }
            }
            return values;
        }
    }

    //Own custom structure for tokens
    class Token
    {
        public Token(object data)
        {
            // Stores the text form of whatever object the parser hands over.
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
        /// <summary>
        /// Compares against the token's text. The method throws if the token itself is null.
        /// </summary>
        public static bool operator ==(Token token, string value)
        {
            if (token.value == value)
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(Token token, string value)
        {
            if (token.value != value)
            {
                return true;
            }
            return false;
        }
    }

    //Wrapper for the GOLD parser
    class GParser
    {
        GOLD.Parser parser = new GOLD.Parser();

        public GOLD.Reduction Root;
        public string FailMessage;
        public List<Line> lines = new List<Line>();

        //Load table for egt which is a binary file.
        //Egt file is the grammar file for parsing
        public bool Setup(string FilePath)
        { 
            // Returns false when the grammar table file cannot be loaded. Main ignores the result,
            // so a missing file surfaces later as the "Tables not loaded" message.
            return parser.LoadTables(FilePath);
        }

        
        public bool Parse(TextReader reader)
        {
            bool DONE = false;
            bool ACCEPTED = false;

            parser.Open(reader);
            // Trimmed reductions drop single-child rules from the tree. Only the flat token lists
            // are used here anyway.
            parser.TrimReductions = true;

            DONE = false;
            // DONE is the stop flag: it turns true on accept or on any error. Only Accept sets
            // the return value to true.
            while (!DONE)
            {   
                //ParseMessage is the current step of the parser.
                //Lexical error is error in the tokens.
                //Syntax error is error in the current token, expecting specific symbols. From the EGT file.
                //Reduction means that the token is valid.
                //Accept either means that the process is completed.
                //TokenRead is when the token is recognized.
                //InternalError is an unexpected error in the parser.
                switch (parser.Parse())
                {
                    //When lexical error occurs (when the token is not defined in the grammar)
                    case GOLD.ParseMessage.LexicalError:
                        FailMessage = "Lexical Error:\nPosition: " + parser.CurrentPosition().Line + ", " + parser.CurrentPosition().Column + "\nRead: " + parser.CurrentToken().Data;
                        DONE = true;
                        break;
                        
                    //When syntax error occurs (when the next token is undefined in the current token)
                    case GOLD.ParseMessage.SyntaxError:
                        FailMessage = "Syntax Error:\nPosition: " + parser.CurrentPosition().Line + ", " + parser.CurrentPosition().Column + "\nRead: " + parser.CurrentToken().Data + "\nExpecting: " + parser.ExpectedSymbols().Text();
                        DONE = true;
                        break;

                    //Reduction 
                    //the parse following this statement can be seen as an ACCEPT
                    case GOLD.ParseMessage.Reduction:
                        break;

                    //if the message is ACCEPT, you are at the root of the tree    
                    case GOLD.ParseMessage.Accept:
                        // Root is kept for callers, but Main uses only the per-line token lists.
                        Root = (GOLD.Reduction)parser.CurrentReduction;
                        DONE = true;
                        ACCEPTED = true;
                        break;

                    //if the message is TOKEN_READ, the token found is useful, otherwise skip it as it is insignificant     
                    case GOLD.ParseMessage.TokenRead:
                        // Whitespace-only tokens are skipped, so line breaks and spaces never
                        // reach the token lists.
                        if(parser.CurrentToken().Data.ToString().Trim() != "") { 
                            // A new Line is created when the token's parser line differs from the
                            // last Line's, so a line holding only spaces gets no Line.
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

                    //Internal error in the parser, stop parsing
                    case GOLD.ParseMessage.InternalError:
                        DONE = true;
                        break;

                    //Tables not loaded
                    case GOLD.ParseMessage.NotLoadedError:
                        FailMessage = "Tables not loaded";
                        DONE = true;
                        break;

                    //unfinished group (ie: missing a comment terminaor or string ending)
                    case GOLD.ParseMessage.GroupError:
                        FailMessage = "Runaway group";
                        DONE = true;
                        break;
                }
            }

            return ACCEPTED;
        }
    }
}
