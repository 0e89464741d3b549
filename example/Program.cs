/*
 * Builds the example's parser, adds eleven named options, ties them together with four group
 * rules, and prints what Parse returns as name=value lines. Group rules refer to options by their
 * first name, so each Add must come before any group call that names that option: the parse tests
 * expect an unknown name to throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CLParser;

namespace Example
{
    /// <summary>
    /// The library's example: defines the options of a small solver, registers their group rules,
    /// parses the command line and prints each parsed entry as name=value.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var parser = new ClParser("Solves an equation with the chosen method and writes the result.");
            parser.Add(new Argument("verbose", "-v", "--verbose", typeof(bool), false, "Prints each step."));
            parser.Add(new Argument("quiet", "-q", "--quiet", typeof(bool), false, "Prints nothing but errors."));
            parser.Add(new Argument("method", "-m", "--method", typeof(string), true, "Name of the solving method, for example euler."));
            // The parse tests expect this default to appear under steps when -n is not given, for
            // example steps=100.
            parser.Add(new Argument("steps", "-n", "--steps", typeof(int), false, "Number of steps to take.", defaultValue: 100));
            // A list option takes every following token up to the next option, so -i a.csv b.csv
            // gives two files.
            parser.Add(new Argument("input", "-i", "--input", typeof(List<string>), false, "Input files to read the equation from.", allowList: true));
            parser.Add(new Argument("expression", "-e", "--expression", typeof(string), false, "Equation given on the command line."));
            parser.Add(new Argument("output", "-o", "--output", typeof(string), false, "File to write the result to."));
            parser.Add(new Argument("format", "-f", "--format", typeof(string), false, "Format of the output file, for example csv."));
            parser.Add(new Argument("append", "-a", "--append", typeof(bool), false, "Appends the result to the output file."));
            parser.Add(new Argument("lower", "-l", "--lower", typeof(double), false, "Lower bound of the interval."));
            parser.Add(new Argument("upper", "-u", "--upper", typeof(double), false, "Upper bound of the interval."));

            // The example tests expect these errors: -v and -q given together, only one of -l and
            // -u given, -f or -a given without -o, and neither -i nor -e given.
            parser.AddMutuallyExclusiveGroup(new List<string>() { "verbose", "quiet" });
            parser.AddMutuallyDependenteGroup(new List<string>() { "lower", "upper" });
            parser.AddDependencyGroup("output", new List<string>() { "format", "append" });
            parser.AddRequiredGroup(new List<string>() { "input", "expression" });

            foreach (var entry in parser.Parse(args))
            {
                // List values are joined with commas, so -i a.csv b.csv prints input=a.csv,b.csv;
                // a string is not an IList and prints as it is.
                var value = entry.Value is IList list ? string.Join(",", list.Cast<object>()) : entry.Value;
                Console.WriteLine(string.Format("{0}={1}", entry.Key, value));
            }
        }
    }
}
