/*
 * Holds the argument definitions and the rules between them, and turns a command-line token array
 * into a dictionary from argument name to value. Exclusive, mutually dependent and dependency
 * groups are checked by name against the arguments already registered, so they must be added after
 * those arguments. The getters resolve stored names back to Argument objects for the checks. Parse
 * stores defaults first, then validates the raw tokens, then parses bool, single and list values
 * into the same dictionary, and last checks group and dependency rules on the result. Failed
 * checks print a message and end the process rather than returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CLParser.Extensions;

namespace CLParser
{
    public class ClParser
    {
        public List<Argument> Arguments { get; }
        /// <summary>
        /// Rebuilt from Arguments on every read, so name checks see arguments added later; a name
        /// shared by two arguments appears twice.
        /// </summary>
        public List<string> ArgumentNames => Arguments.Select(x => x.Name).ToList();    
        /// <summary>
        /// Each inner list holds argument names of which at most one may appear on the command
        /// line.
        /// </summary>
        private List<List<string>> _mutuallyExclusive;
        /// <summary>
        /// Each inner list holds names that must appear all together or not at all.
        /// </summary>
        private List<List<string>> _mutuallyDependent;
        /// <summary>
        /// Pairs of a dependency name with the names that need it present; checked against parsed
        /// values, not raw tokens.
        /// </summary>
        private List<ValueTuple<string, List<string>>> _dependencies;
        /// <summary>
        /// Each inner list holds names of which at least one must end up with a value.
        /// </summary>
        private List<List<string>> _requiredGroups;
        public string TopHelpText;

        public ClParser(string topHelpText)
        {
            Arguments = new List<Argument>();
            _mutuallyExclusive = new List<List<string>>();
            _mutuallyDependent = new List<List<string>>();
            _dependencies = new List<ValueTuple<string, List<string>>>();
            _requiredGroups = new List<List<string>>();
            TopHelpText = topHelpText;
        }

        public ClParser(IEnumerable<Argument> arguments, string topHelpText)
        {
            // ToList copies the sequence, so later Add calls change this list and not the caller's
            // collection.
            Arguments = arguments.ToList();
            _mutuallyExclusive = new List<List<string>>();
            _mutuallyDependent = new List<List<string>>();
            _dependencies = new List<ValueTuple<string, List<string>>>();
            _requiredGroups = new List<List<string>>();
            TopHelpText = topHelpText;
        }

        public void Add(Argument argument) => Arguments.Add(argument);

        public void AddMutuallyExclusiveGroup(List<string> argumentNames)
        {
            // Every name must already be registered; the first unknown one throws and the group is
            // not stored.
            foreach (var name in argumentNames)
            {
                if (!ArgumentNames.Contains(name))
                {
                    throw new NullReferenceException(string.Format("No argument exists with the name \"{0}\".", name));
                }
            }
            _mutuallyExclusive.Add(argumentNames);
        }

        public void AddMutuallyDependenteGroup(List<string> argumentNames)
        {
            foreach (var name in argumentNames)
            {
                if (!ArgumentNames.Contains(name))
                {
                    throw new NullReferenceException(string.Format("No argument exists with the name \"{0}\".", name));
                }
            }
            _mutuallyDependent.Add(argumentNames);
        }

        public void AddDependencyGroup(string dependency, List<string> dependentNames)
        {
            // The dependency itself is checked along with its dependants.
            foreach (var name in dependentNames.Concat(new List<string>() { dependency }))
            {
                if (!ArgumentNames.Contains(name))
                {
                    throw new NullReferenceException(string.Format("No argument exists with the name \"{0}\".", name));
                }
            }
            _dependencies.Add((dependency, dependentNames));
        }

        /// <summary>
        /// Names here are not checked when added; CheckForRequiredGroups resolves them with Single,
        /// which throws if a name matches no argument or several.
        /// </summary>
        public void AddRequiredGroup(List<string> requiredGroupMemberNames) => _requiredGroups.Add(requiredGroupMemberNames);

        public List<ValueTuple<string, List<string>>> GetDependencies() => _dependencies;

        public List<List<Argument>> GetMutuallyExclusiveGroups()
        {
            var outputGroups = new List<List<Argument>>();
            foreach (var group in _mutuallyExclusive)
            {
                var arguments = new List<Argument>();
                foreach (var arg in group)
                {
                    // Looks up by Name and takes the first argument with that name.
                    arguments.Add(Arguments.Find(x => x.Name == arg));
                }
                outputGroups.Add(arguments);
            }
            return outputGroups;
        }

        public List<List<Argument>> GetMutuallyDependentGroups()
        {
            var outputGroups = new List<List<Argument>>();
            foreach (var group in _mutuallyDependent)
            {
                var arguments = new List<Argument>();
                foreach (var arg in group)
                {
                    arguments.Add(Arguments.Find(x => x.Name == arg));
                }
                outputGroups.Add(arguments);
            }
            return outputGroups;
        }

        public List<List<string>> GetRequiredGroups() => _requiredGroups;

        public Dictionary<string, object> Parse(string[] args)
        {
            // An empty array, or a first token that contains "help" anywhere or equals "h" or "-h"
            // in any case, prints the help screen and ends the process with code 0; later tokens
            // are not looked at for help.
            if (args.Length == 0 || args[0].ToLower().Contains("help") || args[0].ToLower() == "h" || args[0].ToLower() == "-h")
            {
                this.Help();
                Environment.Exit(0);
            }

            var globalArgs = args.ToList();
            var parameters = new Dictionary<string, object>();

            // Defaults go in first so that values parsed below overwrite them.
            parameters.PopulateDefaultArguments(Arguments);
            // These checks look only at the raw tokens, so an argument covered by a default still
            // counts as absent here.
            globalArgs.CheckForRequiredArguments(Arguments);
            globalArgs.CheckForDuplicateArguments(Arguments);
            globalArgs.CheckForMutuallyExclusiveArguments(GetMutuallyExclusiveGroups());
            globalArgs.CheckForMutuallyDependentArguments(GetMutuallyDependentGroups());
            // Bool parsing writes a key for every bool argument; single-value parsing then skips
            // list arguments and list parsing handles only them.
            globalArgs.ParseBooleanArguments(Arguments, parameters);
            globalArgs.ParseNonBooleanArguments(Arguments, parameters);
            globalArgs.ParseNonBooleanListArguments(Arguments, parameters);
            // Group and dependency checks read the parsed keys, so they must run after all
            // parsing. That includes defaults; bool entries are always present and count when true.
            parameters.CheckForRequiredGroups(GetRequiredGroups(), Arguments);
            parameters.CheckDependencies(GetDependencies(), Arguments);

            return parameters;
        }
    }
}
