using System;

namespace CLParser
{
    /// <summary>
    /// Describes one command-line option. Name is the key under which its value appears in the
    /// dictionary returned by ClParser.Parse, so names should be unique across a parser.
    /// </summary>
    public class Argument
    {
        /// <summary>
        /// Name of the argument. This is an arbitrary name but is needed to associate the values parsed from the command line.
        /// </summary>
        public string Name;
        /// <summary>
        /// Type of the value associated with this argument.
        /// </summary>
        public Type TypeOf;
        /// <summary>
        /// Determines if this argument is required when the application is executed.
        /// </summary>
        public bool Required;
        /// <summary>
        /// Long-hand version of the argument. Starts with two hyphens, i.e.: --hotload.
        /// </summary>
        public string LongArgument;
        /// <summary>
        /// Short-hand version of the argument. Typically starts with a single hyphen, i.e.: -h.
        /// </summary>
        public string ShortArgument;
        /// <summary>
        /// Description of the argument. Can be arbitrarily long.
        /// </summary>
        public string HelpText;
        /// <summary>
        /// Determines if the argument accepts multiple values, i.e.: an array of strings, like a list of file names.
        /// </summary>
        public bool AllowList;
        /// <summary>
        /// Value of this argument when no value is supplied.
        /// </summary>
        public object DefaultValue;

        /// <summary>
        /// allowList and defaultValue are optional. A null defaultValue means no entry is
        /// pre-filled for this option, except that bool options still get false.
        /// </summary>
        public Argument(string name, string shortArgument, string longArgument, Type typeOf, bool required, string helpText, bool allowList = false, object defaultValue = null)
        {
            Name = name;
            ShortArgument = shortArgument;
            LongArgument = longArgument;
            TypeOf = typeOf;
            Required = required;
            AllowList = allowList;
            HelpText = helpText;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Parameterless form for object-initializer use. Every field stays at its default until
        /// set.
        /// </summary>
        public Argument()
        {
        }
    }
}
