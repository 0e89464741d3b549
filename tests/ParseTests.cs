/*
 * Calls Parse in process on valid command lines and checks the dictionary it returns: converted
 * values, defaults, bool flags, list options and group errors for unknown names. NewParser builds
 * a new parser for each call, so no test shares parser state with another. Its eight options cover
 * a string, an int with a default, a double, three bools (one with a default of true), a string
 * list declared as List<string> and an int list declared by its element type.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace CLParser.Tests
{
    /// <summary>
    /// Parses valid command lines in process and checks the returned dictionary.
    /// </summary>
    public class ParseTests
    {
        private static ClParser NewParser()
        {
            var parser = new ClParser("Test parser.");
            parser.Add(new Argument("name", "-s", "--name", typeof(string), false, "A string."));
            parser.Add(new Argument("count", "-c", "--count", typeof(int), false, "An int.", defaultValue: 100));
            parser.Add(new Argument("ratio", "-r", "--ratio", typeof(double), false, "A double."));
            parser.Add(new Argument("verbose", "-v", "--verbose", typeof(bool), false, "A flag."));
            parser.Add(new Argument("quiet", "-q", "--quiet", typeof(bool), false, "A flag."));
            // A bool with a default of true is expected to stay true when it is not given.
            parser.Add(new Argument("color", "-k", "--color", typeof(bool), false, "A flag on by default.", defaultValue: true));
            parser.Add(new Argument("input", "-i", "--input", typeof(List<string>), false, "A list.", allowList: true));
            // The option is declared with its element type int plus allowList, and the test
            // expects a List<int> back.
            parser.Add(new Argument("sizes", "-z", "--sizes", typeof(int), false, "A list declared by its element type.", allowList: true));
            return parser;
        }

        [Fact]
        public void TypedValuesAreConvertedAndDefaultsApply()
        {
            // "5" must come back as a boxed int 5 and "0.5" as a double 0.5, because Assert.Equal
            // compares the boxed values.
            var given = NewParser().Parse(new[] { "-s", "abc", "--count", "5", "-r", "0.5" });
            Assert.Equal("abc", given["name"]);
            Assert.Equal(5, given["count"]);
            Assert.Equal(0.5, given["ratio"]);

            var absent = NewParser().Parse(new[] { "-s", "abc" });
            Assert.Equal(100, absent["count"]);
            // An option with no default that is not given has no key at all, while count gets its
            // default of 100.
            Assert.False(absent.ContainsKey("ratio"));
        }

        [Fact]
        public void BoolFlagsAreTrueWhenGivenElseFalseOrDefault()
        {
            var single = NewParser().Parse(new[] { "--verbose" });
            Assert.Equal(true, single["verbose"]);
            // A bool that is not given is present as false, unlike the absent double.
            Assert.Equal(false, single["quiet"]);
            Assert.Equal(true, single["color"]);

            // Short flags combined as -vq set both verbose and quiet.
            var combined = NewParser().Parse(new[] { "-vq" });
            Assert.Equal(true, combined["verbose"]);
            Assert.Equal(true, combined["quiet"]);
        }

        [Fact]
        public void ListOptionCollectsValuesUpToTheNextOption()
        {
            // -i takes a.csv and b.csv and stops at -z, -z takes 1 and 2 and stops at -s, and -s
            // takes x.
            var parsed = NewParser().Parse(new[] { "-i", "a.csv", "b.csv", "-z", "1", "2", "-s", "x" });
            Assert.Equal(new List<string>() { "a.csv", "b.csv" }, Assert.IsType<List<string>>(parsed["input"]));
            Assert.Equal(new List<int>() { 1, 2 }, Assert.IsType<List<int>>(parsed["sizes"]));
            Assert.Equal("x", parsed["name"]);
        }

        [Fact]
        public void GroupWithAnUnknownNameThrows()
        {
            var parser = NewParser();
            // An unknown name in any position makes the group call itself throw
            // NullReferenceException, before Parse is ever called.
            Assert.Throws<NullReferenceException>(() => parser.AddMutuallyExclusiveGroup(new List<string>() { "verbose", "missing" }));
            Assert.Throws<NullReferenceException>(() => parser.AddMutuallyDependenteGroup(new List<string>() { "missing", "quiet" }));
            Assert.Throws<NullReferenceException>(() => parser.AddDependencyGroup("missing", new List<string>() { "name" }));
            Assert.Throws<NullReferenceException>(() => parser.AddDependencyGroup("name", new List<string>() { "missing" }));
        }
    }
}
