/*
 * Runs the built example as a child process and checks its exit code and standard output. Run
 * starts Example.dll under dotnet with the given arguments and returns the exit code and the full
 * output. AssertError expects exit code 1 and output that begins with the given error text.
 * Outside the help test, each call passes -m and one of -i or -e unless their absence is the point
 * of the test, so only the rule under test can fail.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CLParser.Tests
{
    /// <summary>
    /// Parse ends the process on help and on errors, so these run the example program as a child
    /// process and read its output and exit code.
    /// </summary>
    public class ExampleTests
    {
        private static (int ExitCode, string Output) Run(params string[] args)
        {
            // Redirecting output needs UseShellExecute off; standard error is not redirected, so
            // the expected help and error text must be written to standard output.
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            // Example.dll is expected to be in the same directory as the test assembly.
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            foreach (var arg in args)
            {
                // ArgumentList passes each argument as its own entry, so no quoting or escaping is
                // needed.
                info.ArgumentList.Add(arg);
            }
            using (var process = Process.Start(info))
            {
                // The output is read to the end before waiting, so a child that fills the pipe
                // buffer cannot block while the test waits for it to exit.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        private static void AssertError(string expected, params string[] args)
        {
            var (exitCode, output) = Run(args);
            Assert.Equal(1, exitCode);
            // StartsWith requires the error message to be the first thing printed.
            Assert.StartsWith(expected, output);
        }

        [Fact]
        public void HelpPageListsEveryParameterAndExitsZero()
        {
            // No arguments, --help and -h are each expected to print the same help page and exit
            // 0.
            foreach (var args in new[] { new string[0], new[] { "--help" }, new[] { "-h" } })
            {
                var (exitCode, output) = Run(args);
                Assert.Equal(0, exitCode);
                Assert.Contains("= ABOUT =", output);
                Assert.Contains("Solves an equation with the chosen method and writes the result.", output);
                Assert.Contains("= PARAMETERS HELP =", output);
                foreach (var name in new[] { "verbose", "quiet", "method", "steps", "input", "expression", "output", "format", "append", "lower", "upper" })
                {
                    // The trailing space makes each name match as a whole name, not as the start
                    // of a longer one.
                    Assert.Contains(string.Format("Parameter: {0} ", name), output);
                }
            }
        }

        [Fact]
        public void RequiredOptionAbsentIsAnError()
        {
            // -i satisfies the required group, so the missing -m is the only error.
            AssertError("ERROR: method is a required argument and is not present.", "-i", "a.csv");
        }

        [Fact]
        public void DuplicateOptionIsAnError()
        {
            // The short and long forms of one option count as a duplicate, and the message names
            // -m, the form given first.
            AssertError("ERROR: -m is present more than once.", "-m", "x", "--method", "y", "-i", "a.csv");
        }

        [Fact]
        public void MissingValueIsAnError()
        {
            AssertError("ERROR: No value supplied for -o.", "-m", "x", "-i", "a.csv", "-o");
            // -m followed by -n is treated as having no value, and the message differs from the
            // one for -o at the end of the line.
            AssertError("ERROR: No value supplied for -m or the value was incorrectly formatted.", "-m", "-n", "5", "-i", "a.csv");
        }

        [Fact]
        public void MutuallyExclusiveOptionsTogetherAreAnError()
        {
            AssertError("ERROR: The following arguments are mutually exclusive: -v, -q", "-m", "x", "-i", "a.csv", "-v", "-q");
        }

        [Fact]
        public void MutuallyDependentOptionsComeTogether()
        {
            // Giving only -u fails; the second run gives both -l and -u and succeeds.
            AssertError("ERROR: The following arguments are mutually depent: -l, -u.", "-m", "x", "-i", "a.csv", "-u", "2");
            var (exitCode, output) = Run("-m", "x", "-i", "a.csv", "-l", "0.5", "-u", "2");
            Assert.Equal(0, exitCode);
            Assert.Contains("lower=0.5\n", output);
            // The double 2 prints as 2, not 2.0.
            Assert.Contains("upper=2\n", output);
        }

        [Fact]
        public void DependantNeedsItsDependency()
        {
            AssertError("ERROR: output is required for the following argument(s): -f", "-m", "x", "-i", "a.csv", "-f", "csv");
            // A bool dependant that is given, here -a, needs -o in the same way as -f does.
            AssertError("ERROR: output is required for the following argument(s): -a", "-m", "x", "-i", "a.csv", "-a");
            // A bool dependant that is not given is false, and needs no dependency.
            Assert.Equal(0, Run("-m", "x", "-i", "a.csv").ExitCode);
            // The dependency may come after its dependant on the command line.
            var (exitCode, output) = Run("-m", "x", "-i", "a.csv", "-f", "csv", "-o", "r.txt");
            Assert.Equal(0, exitCode);
            Assert.Contains("format=csv\n", output);
        }

        [Fact]
        public void RequiredGroupWithNoMemberIsAnError()
        {
            // Neither -i nor -e is given, so the required group fails.
            AssertError("ERROR: At least one of the following arguments is required: -i, -e", "-m", "x");
        }
    }
}
