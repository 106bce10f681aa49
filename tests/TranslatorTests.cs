/*
 * Runs the two built translator programs, 001_highlevelanguage and 002_highlevelanguage, as child
 * processes on small source texts and compares what they print with the listing they write. Run
 * prepares a fresh temporary folder holding the grammar tables and input.txt, and starts the
 * program there. It returns the console output together with the trimmed, non-empty lines of
 * output.txt. Each theory runs its cases against both programs, except one error message that is
 * checked only for 001. Success cases expect silent console output and an exact listing; error
 * cases expect a console message and an empty listing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace highlevelanguage.Tests
{
    /// <summary>
    /// Starts each built program as a user does, in a fresh folder holding maingrammar.egt and the
    /// input, and reads what it prints and writes.
    /// </summary>
    public class TranslatorTests
    {
        /// <summary>
        /// Reads output.txt unconditionally, so a program that exits without creating it makes the
        /// test throw rather than fail an assertion. The error tests therefore need the program to
        /// write an empty output.txt. With arguments false, the program must fall back to input.txt
        /// and output.txt in its working folder.
        /// </summary>
        static (string printed, string[] listing) Run(string part, string input, bool grammar = true, bool arguments = true)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            if (grammar)
                File.Copy(Path.Combine(AppContext.BaseDirectory, "maingrammar.egt"), Path.Combine(folder, "maingrammar.egt"));
            File.WriteAllText(Path.Combine(folder, "input.txt"), input);
            var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, part))
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            if (arguments)
            {
                start.ArgumentList.Add("input.txt");
                start.ArgumentList.Add("output.txt");
            }
            using var process = Process.Start(start)!;
            // Closing standard input means a program that reads the console gets an immediate end
            // of input instead of hanging.
            process.StandardInput.Close();
            // Output is drained before WaitForExit, because waiting first could deadlock once the
            // redirected pipe's buffer fills.
            string printed = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            string written = File.ReadAllText(Path.Combine(folder, "output.txt"));
            // Trimming each entry strips a trailing carriage return, so "fwd\r\n\r\n" yields just
            // "fwd".
            return (printed, written.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void TranslatesTheReadmeExample(string part)
        {
            var (printed, listing) = Run(part, "x = 5\n  \nz = (x - 1) * 3\nexecute forward\nturn left\nturn right\nsense ( z )\n");
            Assert.Equal("", printed);
            // Temporaries are declared first, one for each arithmetic step of the most demanding
            // statement: (x - 1) * 3 needs @1 for the subtraction and @2 for the product. The
            // whitespace-only line adds nothing to the listing.
            Assert.Equal(new[] { "dcl @1, 0", "dcl @2, 0", "dcl x, 5", "sub x, 1, @1", "mul @1, 3, @2", "dcl z, @2", "fwd", "lft", "rgt", "sns z" }, listing);
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void WithNoArgumentsReadsInputAndWritesOutput(string part)
        {
            Assert.Equal(new[] { "fwd" }, Run(part, "execute forward\n", arguments: false).listing);
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void ParseErrorsArePrintedInsteadOfAListing(string part)
        {
            // Here the second = arrives where an expression is expected. Below, $ matches no
            // terminal, and without maingrammar.egt the tables cannot load.
            var (printed, listing) = Run(part, "x = = 3\n");
            Assert.Contains("Syntax Error:", printed);
            Assert.Contains("Position:", printed);
            Assert.Contains("Read: =", printed);
            Assert.Contains("Expecting:", printed);
            Assert.Empty(listing);

            (printed, listing) = Run(part, "x = 5 $ 3\n");
            Assert.Contains("Lexical Error:", printed);
            Assert.Contains("Read: $", printed);
            Assert.Empty(listing);

            (printed, listing) = Run(part, "x = 5\n", grammar: false);
            Assert.Contains("Tables not loaded", printed);
            Assert.Empty(listing);
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void UnbalancedBlocksDoNotParse(string part)
        {
            // The grammar must reject both a for with no end and an if whose end if comes without
            // an else branch.
            Assert.Contains("Syntax Error:", Run(part, "x = 0\nfor ( x < 3 )\nexecute forward\n").printed);
            Assert.Contains("Syntax Error:", Run(part, "x = 0\nif ( x >= 3 )\nturn left\nend if\n").printed);
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void TranslatesALoop(string part)
        {
            var (_, listing) = Run(part, "x = 0\nfor ( x < 3 )\nexecute forward\nx = x + 1\nend\n");
            // The loop test x < 3 is emitted as its negation x >= 3, whose true branch lt1 jumps
            // out to lend1 while lf1 falls into the body. The value of x + 1 goes through @1
            // before the asg.
            Assert.Equal(new[] { "dcl @1, 0", "dcl x, 0", "loop1:", "cmp x >= 3 lt1 lf1", "lt1:", "jmp lend1", "lf1:", "fwd", "add x, 1, @1", "asg x, @1", "jmp loop1", "lend1:" }, listing);

            (_, listing) = Run(part, "x = 0\nfor ( x < 3 )\nfor ( x < 2 )\nexecute forward\nend\nturn left\nend\nfor ( x < 4 )\nend\n");
            // Loop numbers follow the order in which loops open, so the sibling loop after the
            // nested pair gets 3. With no arithmetic, no temporaries are declared.
            Assert.Equal(new[] { "dcl x, 0", "loop1:", "cmp x >= 3 lt1 lf1", "lt1:", "jmp lend1", "lf1:",
                "loop2:", "cmp x >= 2 lt2 lf2", "lt2:", "jmp lend2", "lf2:", "fwd", "jmp loop2", "lend2:", "lft", "jmp loop1", "lend1:",
                "loop3:", "cmp x >= 4 lt3 lf3", "lt3:", "jmp lend3", "lf3:", "jmp loop3", "lend3:" }, listing);
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void TranslatesIfsEachWithItsOwnLabels(string part)
        {
            var (_, listing) = Run(part, "x = 5\nif ( x >= 5 )\nturn left\nelse\nturn right\nend if\n" +
                "for ( x < 9 )\nif ( 7 >= x )\nexecute forward\nelse\nend if\nend\n");
            // If labels t, f and end are numbered separately from loop labels. Each branch ends
            // with a jmp to its end label, even when the branch is empty.
            Assert.Equal(new[] { "dcl x, 5", "cmp x >= 5 t1 f1", "t1:", "lft", "jmp end1", "f1:", "rgt", "jmp end1", "end1:",
                "loop1:", "cmp x >= 9 lt1 lf1", "lt1:", "jmp lend1", "lf1:",
                "cmp 7 >= x t2 f2", "t2:", "fwd", "jmp end2", "f2:", "jmp end2", "end2:", "jmp loop1", "lend1:" }, listing);

            (_, listing) = Run(part, "x = 5\nif ( x >= 1 )\nif ( x >= 2 )\nelse\nend if\nelse\nend if\n");
            // The inner if takes number 2, and its whole block comes before the outer jmp end1.
            Assert.Equal(new[] { "dcl x, 5", "cmp x >= 1 t1 f1", "t1:", "cmp x >= 2 t2 f2", "t2:", "jmp end2", "f2:", "jmp end2", "end2:",
                "jmp end1", "f1:", "jmp end1", "end1:" }, listing);
        }

        [Theory]
        [InlineData("001_highlevelanguage")]
        [InlineData("002_highlevelanguage")]
        public void EachStepHasItsOwnTemporaryAndReassignmentUsesAsg(string part)
        {
            var (_, listing) = Run(part, "x = 5\ny = 2\nz = x * y + y * 3\nw = (x + y) * (x - 1)\nx = 7\nv = (x * y + 1) * ((x + y))\nu = (x)\nu = (y)\n");
            // Temporaries restart at @1 for each statement, and four are declared because v needs
            // four. A first assignment is emitted as dcl and a later one as asg, while a
            // parenthesized lone variable is used directly.
            Assert.Equal(new[] { "dcl @1, 0", "dcl @2, 0", "dcl @3, 0", "dcl @4, 0", "dcl x, 5", "dcl y, 2",
                "mul x, y, @1", "mul y, 3, @2", "add @1, @2, @3", "dcl z, @3",
                "add x, y, @1", "sub x, 1, @2", "mul @1, @2, @3", "dcl w, @3", "asg x, 7",
                "mul x, y, @1", "add @1, 1, @2", "add x, y, @3", "mul @2, @3, @4", "dcl v, @4", "dcl u, x", "asg u, y" }, listing);
        }

        [Theory]
        [InlineData("001_highlevelanguage", "Line #2 No variable found error occured for q")]
        [InlineData("002_highlevelanguage", "Line #2 No variable found error occured for q")]
        [InlineData("001_highlevelanguage", "Line #3 Cannot find command")]
        [InlineData("002_highlevelanguage", "Line #3 Cannot find command")]
        [InlineData("001_highlevelanguage", "Line #4 Variable w not found")]
        public void LineErrorsArePrintedInsteadOfAListing(string part, string error)
        {
            // A single bad line is enough to suppress the whole listing.
            var (printed, listing) = Run(part, "x = 5\ny = x + q\nturn up\nsense ( w )\n");
            Assert.Contains(error, printed);
            Assert.Empty(listing);
        }
    }
}
