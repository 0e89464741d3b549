/*
 * Provides the steps Parse runs: validation of the raw token list, conversion of tokens into named
 * values, and checks on the resulting dictionary. A token matches an argument only by exact
 * equality with its short or long form, except for strings of combined short flags, which bool
 * parsing and list parsing also recognise. Validation failures go through ExitOnError, which
 * prints to standard output and ends the process with code 1. A non-bool value is the token after
 * the first form of its argument; list values run on until the next recognised argument token.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CLParser.Extensions
{
    internal static class Extensions
    {
        /// <summary>
        /// Checks that each group has at least one member among the parsed keys. Those keys include
        /// defaults, and every bool option, which counts only when true. Single requires exactly
        /// one argument per name.
        /// </summary>
        public static void CheckForRequiredGroups(this Dictionary<string, object> parameters, List<List<string>> requiredGroups, List<Argument> arguments)
        {
            var parameterNames = parameters.Keys;

            foreach (var group in requiredGroups)
            {
                var atLeastOne = 0;
                // Single throws if a group name matches no argument or more than one; these short
                // forms are used only in the error text.
                var groupShortArguments = group.Select(x => arguments.Where(y => y.Name == x).Select(y => y.ShortArgument).Single()).ToList(); 

                foreach (var arg in group)
                {
                    if (parameterNames.Contains(arg) && !false.Equals(parameters[arg]))
                    {
                        atLeastOne++;
                    }
                } 
                if (atLeastOne < 1)
                {
                    ExitOnError(string.Format("ERROR: At least one of the following arguments is required: {0}", groupShortArguments.BuildStringFromList()));
                }
            }
        }

        /// <summary>
        /// For each dependant present, the dependency must also be present, or the process exits.
        /// For example, with dependency "out" and dependants ["fmt"], supplying fmt without out
        /// fails. A bool option is always among the keys, so it counts as present only when true.
        /// </summary>
        public static void CheckDependencies(this Dictionary<string, object> parameters, List<ValueTuple<string, List<string>>> dependencies, List<Argument> arguments)
        {
            var parameterNames = parameters.Keys;

            foreach ((var dependency, var dependants) in dependencies)
            {
                var requirementsNotMetBy = new List<string>();

                foreach (var dependant in dependants)
                {
                    if (parameterNames.Contains(dependant) && !false.Equals(parameters[dependant]))
                    {
                        // An absent dependency, or one whose value is false, fails the dependant.
                        if (!parameterNames.Contains(dependency) || false.Equals(parameters[dependency]))
                        {
                            requirementsNotMetBy.Add(dependant);
                        }
                    }
                }

                if (requirementsNotMetBy.Count > 0)
                {
                    // The error text lists the dependants by short form, while the dependency is
                    // printed by its Name.
                    var missingDependants = requirementsNotMetBy.Select(x => arguments.Where(y => y.Name == x).Select(y => y.ShortArgument).First()).ToList().BuildStringFromList();
                    ExitOnError(string.Format("ERROR: {0} is required for the following argument(s): {1}", dependency, missingDependants));
                }
            }
        }

        public static void CheckForMutuallyExclusiveArguments(this List<string> clArgs, List<List<Argument>> mutuallyExclusiveArguments)
        {
            foreach (var group in mutuallyExclusiveArguments)
            {
                var found = 0;
                foreach (var arg in group)
                {
                    // Each member counts once, whether given by short form, long form or both.
                    if (clArgs.Contains(arg.ShortArgument) | clArgs.Contains(arg.LongArgument))
                    {
                        found++;
                    }
                }                
                // Zero or one member present passes; two or more exit.
                if (found > 1)
                {
                    var groupString = group.Select(x => x.ShortArgument).ToList().BuildStringFromList();
                    ExitOnError(string.Format("ERROR: The following arguments are mutually exclusive: {0}", groupString));
                }
            }
        }

        public static void CheckForMutuallyDependentArguments(this List<string> clArgs, List<List<Argument>> mutuallyDependentArguments)
        {
            foreach (var group in mutuallyDependentArguments)
            {
                var found = 0;
                foreach (var arg in group)
                {
                    if (clArgs.Contains(arg.ShortArgument) | clArgs.Contains(arg.LongArgument))
                    {
                        found++;
                    }
                }
                // Passes when none or every member is present; with three members, two present
                // exits.
                if (found != 0 && found != group.Count)
                {
                    var groupString = group.Select(x => x.ShortArgument).ToList().BuildStringFromList();
                    ExitOnError(string.Format("ERROR: The following arguments are mutually depent: {0}.", groupString));
                }
            }
        }

        public static void CheckForRequiredArguments(this List<string> clArgs, List<Argument> arguments)
        {
            foreach (var arg in arguments)
            {
                if (arg.Required)
                {
                    // Looks only at the raw tokens, so a default value does not satisfy a required
                    // argument.
                    if (!(clArgs.Contains(arg.ShortArgument) | clArgs.Contains(arg.LongArgument)))
                    {
                        ExitOnError(string.Format("ERROR: {0} is a required argument and is not present. Please include it using {1} or {2}.", arg.Name, arg.ShortArgument, arg.LongArgument));
                    }
                }
            }
        }

        public static void CheckForDuplicateArguments(this List<string> clArgs, List<Argument> arguments)
        {
            foreach (var arg in arguments)
            {
                // Counts every token equal to either form, so "-v --verbose" counts as two and
                // exits.
                if (clArgs.Where(x => x == arg.ShortArgument | x == arg.LongArgument).Select(x => 1).Sum() > 1)
                {
                    ExitOnError(string.Format("ERROR: {0} is present more than once. Please check the following arguments and ensure you have only included a single instance: {1} {2}.", arg.ShortArgument, arg.ShortArgument, arg.LongArgument));
                }
            }
        }

        public static void ParseBooleanArguments(this List<string> clArgs, List<Argument> arguments, Dictionary<string, object> parameters)
        {
            foreach (var argument in arguments)
            {
                // Every bool argument gets a key: true when a form is present, else its default
                // when that is not null, else false.
                if (argument.TypeOf.Equals(typeof(bool)))
                {
                    if (clArgs.Contains(argument.ShortArgument) | clArgs.Contains(argument.LongArgument))
                    {
                        parameters[argument.Name] = true;
                    }
                    else if (argument.DefaultValue != null)
                    {
                        parameters[argument.Name] = argument.DefaultValue;
                    }
                    else
                    {
                        parameters[argument.Name] = false;
                    }
                    
                }
            }

            // Second pass for combined flags. For example, "-ab" sets both a and b to true when
            // both are short bool options.
            foreach (var clArg in clArgs)
            {
                if (IsStringOfShortArgs(clArg, arguments))
                {
                    foreach (var singleChar in clArg)
                    {
                        if (singleChar != '-')
                        {
                            // Short forms may be stored as "a" or "-a"; Single throws if both
                            // spellings exist for one letter. Non-bool letters inside a combined
                            // string are skipped.
                            var argument = arguments.Where(x => x.ShortArgument == singleChar.ToString() || x.ShortArgument == string.Concat("-", singleChar.ToString())).Single();
                            if (argument.TypeOf.Equals(typeof(bool)))
                            {
                                parameters[argument.Name] = true;
                            }
                        }
                    }
                }
            }
        }

        public static bool IsStringOfShortArgs(string clArg, List<Argument> arguments)
        {
            var shortArgs = arguments.Select(x => x.ShortArgument).ToList();
            var longArgs = arguments.Select(x => x.LongArgument).ToList();

            // An exact argument form is a single token, not a combined string.
            if (shortArgs.Contains(clArg) || longArgs.Contains(clArg))
            {
                return false;
            }
            // Every character must be a hyphen or a letter with a short form, so with short forms
            // -a and -b, "-ab" and also "ab" pass while "-ax" fails; an empty token passes.
            foreach (var singleChar in clArg)
            {
                if (!(singleChar == '-' | shortArgs.Contains(singleChar.ToString()) | shortArgs.Contains(string.Concat("-", singleChar.ToString()))))
                {
                    return false;
                }
            }
            return true;
        }

        public static Dictionary<string, int> GetNonBooleanArgumentIndices(this List<string> clArgs, List<Argument> arguments)
        {
            var indices = new Dictionary<string, int>();

            foreach (var arg in arguments)
            {
                if (!arg.TypeOf.Equals(typeof(bool)))
                {
                    if (clArgs.Contains(arg.ShortArgument) | clArgs.Contains(arg.LongArgument))
                    {
                        // Only the first occurrence is used; for ["-n", "5"] this maps n to index
                        // 1.
                        var indexOfValue = clArgs.FindIndex(x => x == arg.ShortArgument | x == arg.LongArgument) + 1;

                        if (indexOfValue >= clArgs.Count)
                        {
                            ExitOnError(string.Format("ERROR: No value supplied for {0}.", arg.ShortArgument));
                        }

                        // A value starting with a hyphen is treated as missing, so negative
                        // numbers cannot be passed this way.
                        if (clArgs[indexOfValue].StartsWith("-"))
                        {
                            ExitOnError(string.Format("ERROR: No value supplied for {0} or the value was incorrectly formatted. If value was supplied, ensure it does not start with a hyphen.", arg.ShortArgument));
                        }

                        indices.Add(arg.Name, indexOfValue);
                    }
                }
            }
            return indices;
        }

        /// <summary>
        /// Converts the single token after each present non-bool, non-list argument with
        /// Convert.ChangeType, which throws rather than exits on text the type cannot parse, such
        /// as "abc" for int.
        /// </summary>
        public static void ParseNonBooleanArguments(this List<string> clArgs, List<Argument> arguments, Dictionary<string, object> parameters)
        {
            var clArgIndices = GetNonBooleanArgumentIndices(clArgs, arguments);
            
            foreach (var arg in arguments)
            {
                if (clArgs.Contains(arg.ShortArgument) | clArgs.Contains(arg.LongArgument))
                {
                    if (!arg.AllowList && !arg.TypeOf.Equals(typeof(bool)))
                    {
                        var value = clArgs[clArgIndices[arg.Name]];
                        parameters[arg.Name] = Convert.ChangeType(value, arg.TypeOf);
                    }
                }
            }
        }

        public static void ParseNonBooleanListArguments(this List<string> clArgs, List<Argument> arguments, Dictionary<string, object> parameters)
        {
            // Indices are computed again here; any error would already have ended the process in
            // the earlier call.
            var clArgIndices = GetNonBooleanArgumentIndices(clArgs, arguments);
            List<string> values;
            var shortArgs = arguments.Select(x => x.ShortArgument);
            var longArgs = arguments.Select(x => x.LongArgument);            
            // Every short and long form, used to find where a list ends.
            var argumentForms = shortArgs.Union(longArgs).ToList();

            foreach (var arg in arguments)
            {
                if (clArgs.Contains(arg.ShortArgument) | clArgs.Contains(arg.LongArgument))
                {
                    values = new List<string>();
                    if (!arg.TypeOf.Equals(typeof(bool)))
                    {
                        if (arg.AllowList)
                        {
                            for (var i = clArgIndices[arg.Name]; i < clArgs.Count; i++)
                            {
                                // Collection stops at the first token that is an argument form or
                                // a combined-flag string; ["-f", "a", "b", "-v"] gives ["a", "b"]
                                // for -f.
                                if (!argumentForms.Contains(clArgs[i]) && !IsStringOfShortArgs(clArgs[i], arguments))
                                {
                                    values.Add(clArgs[i]);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // A generic type such as List<string> holds values of its type argument; any
                            // other type, such as int, is the type of each value.
                            var elementType = arg.TypeOf.IsGenericType ? arg.TypeOf.GetGenericArguments()[0] : arg.TypeOf;
                            // Builds a List of the element type by reflection, so a List<int>
                            // argument yields a typed List<int> rather than strings.
                            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                            // Each value is converted on its own, and one value that cannot be
                            // converted throws.
                            values.ForEach(x => list.Add(Convert.ChangeType(x, elementType)));
                            parameters[arg.Name] = list;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only non-null defaults are stored, so an argument with no default that is not supplied
        /// has no key unless it is a bool.
        /// </summary>
        public static void PopulateDefaultArguments(this Dictionary<string, object> parameters, List<Argument> arguments)
        {
            foreach (var arg in arguments)
            {
                if (arg.DefaultValue != null)
                {
                    parameters[arg.Name] = arg.DefaultValue;
                }
            }
        }

        /// <summary>
        /// True when the second type equals the first or derives from it; IsSubclassOf does not
        /// count implemented interfaces.
        /// </summary>
        public static bool IsSameOrSubclass(Type potentialBase, Type potentialDescendant)
        {
            return potentialDescendant.IsSubclassOf(potentialBase) || potentialDescendant == potentialBase;
        }

        /// <summary>
        /// Environment.Exit ends the process, so callers never continue past this call.
        /// </summary>
        public static void ExitOnError(string exitMessage)
        {
            Console.WriteLine(exitMessage);
            Environment.Exit(1);
        }

        /// <summary>
        /// Writes the items comma-separated with no trailing newline; Last throws on an empty list.
        /// </summary>
        public static void WriteList<T>(this List<T> listToWrite)
        {
            for (var i = 0; i < listToWrite.Count - 1; i++)
            {
                Console.Write("{0}, ", listToWrite[i]);
            }
            Console.Write(listToWrite.Last());
        }

        /// <summary>
        /// ["-a", "-b", "-c"] gives "-a, -b, -c"; an empty list throws from Last.
        /// </summary>
        public static string BuildStringFromList<T>(this List<T> list)
        {
            var output = "";
            for (var i = 0; i < list.Count - 1; i++)
            {
                output += string.Format("{0}, ", list[i].ToString());
            }
            output += list.Last().ToString();
            return output;
        }
    }
}
