/*
 * Renders the help screen for a ClParser into a ConsoleStringBuilder as wide as the console
 * window, then prints it. The layout is a banner over the top help text, a banner over a fixed
 * introduction, two column headers, and one block per argument. Each block has four label lines in
 * a left column and the argument's help text in a right column that starts after the widest label
 * plus a gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CLParser
{
    internal static class HelpText
    {
        public static void Help(this ClParser parser)
        {
            var width = Console.WindowWidth;
            var indent = 2;
            var spacer = 4;
            // The right column starts at indent + maxArgLength + spacer; with a widest label of 18
            // characters that is column 24.
            var maxArgLength = GetMaxArgLength(parser.Arguments);

            var console = new ConsoleStringBuilder(width); 
            console.WriteHorizontalLine('=', " ABOUT ");
            console.WriteNice(parser.TopHelpText, indent);
            console.WriteHorizontalLine('=', " PARAMETERS HELP ");
            console.WriteNice("Below you will find information on all the parameters available to this application. The Parameter field is a (hopefully) descriptive name of the parameter which might be referenced when encountering an error. Short form and Long form are how you invoke the parameters on the command line. You can use either form. Required indicates whether the application requires the parameter have a value in order to run.", indent);
            // INFO goes one row down and its underline on the row after.
            console.SetCursorPosition(indent, ++console.CursorTop);
            console.Write("INFO");
            console.SetCursorPosition(indent, ++console.CursorTop);
            console.Write("----");
            // Steps back up one row so DESCRIPTION shares the INFO row, in the right column.
            console.SetCursorPosition(indent + maxArgLength + spacer, --console.CursorTop);
            console.Write("DESCRIPTION");
            console.SetCursorPosition(indent + maxArgLength + spacer, ++console.CursorTop);
            console.Write("-----------");
            // Two row moves leave a blank row between the headers and the first argument.
            console.CursorTop++;
            console.CursorTop++;

            foreach (var arg in parser.Arguments)
            {
                WriteArgumentInfo(console, arg, indent, maxArgLength, spacer);
            }
            console.WriteHorizontalLine('=');
            console.WriteToConsole();
        }

        /// <summary>
        /// Max throws on an empty argument list. Name "verbose" gives "Parameter: verbose", 18
        /// characters; Required prints as True or False.
        /// </summary>
        private static int GetMaxArgLength(List<Argument> arguments)
        {
            var lengths = new List<int>();
            foreach (var item in arguments)
            {
                lengths.Add(string.Format("Parameter: {0}", item.Name).Length);
                lengths.Add(string.Format("Short form: {0}", item.ShortArgument).Length);
                lengths.Add(string.Format("Long form: {0}", item.LongArgument).Length);
                lengths.Add(string.Format("Required: {0}", item.Required).Length);
            }
            return lengths.Max();
        }

        private static void WriteArgumentInfo(ConsoleStringBuilder console, Argument arg, int indent, int maxArgLength, int spacer)
        {
            // Remembers where the block starts so the help text can be written beside the labels.
            var argInfoStartY = console.CursorTop;
            console.WriteNice(string.Format("Parameter: {0}", arg.Name), indent);
            console.WriteNice(string.Format("Short form: {0}", arg.ShortArgument), indent);
            console.WriteNice(string.Format("Long form: {0}", arg.LongArgument), indent);
            console.WriteNice(string.Format("Required: {0}", arg.Required), indent);
            var argInfoEndY = console.CursorTop;
            console.SetCursorPosition(0, argInfoStartY);
            console.WriteNice(arg.HelpText, indent + maxArgLength + spacer);
            // Continues below whichever column ended lower, then adds a blank row between
            // arguments.
            console.SetCursorPosition(0, Math.Max(console.CursorTop, argInfoEndY));
            console.CursorTop++;
        }
    }
}
