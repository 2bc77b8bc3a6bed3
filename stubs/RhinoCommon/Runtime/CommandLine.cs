// Part of the host program's engine (stand-in): the command line's tokenizer and the prompt line
// written to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Rhino.Runtime
{
    internal static class CommandLine
    {
        /// <summary>Splits a line at spaces; a double-quoted part may hold spaces (quotes are
        /// removed). An empty line is one empty token: Enter.</summary>
        internal static List<string> Tokenize(string line)
        {
            var tokens = new List<string>();
            var current = new StringBuilder();
            bool inQuotes = false, hasToken = false;
            foreach (char c in line ?? string.Empty)
            {
                if (c == '"') { inQuotes = !inQuotes; hasToken = true; continue; }
                if (!inQuotes && char.IsWhiteSpace(c))
                {
                    if (hasToken) { tokens.Add(current.ToString()); current.Clear(); hasToken = false; }
                    continue;
                }
                current.Append(c);
                hasToken = true;
            }
            if (hasToken) tokens.Add(current.ToString());
            if (tokens.Count == 0) tokens.Add(string.Empty);
            return tokens;
        }

        internal static bool IsInteractive(TextReader reader) =>
            reader != null && ReferenceEquals(reader, Console.In) && !Console.IsInputRedirected;

        internal static void WritePrompt(string prompt) => Console.Out.Write(prompt + ": ");

        internal static void EchoInput(string text) => Console.Out.WriteLine(text);

        internal static void EndPromptLine() => Console.Out.WriteLine();
    }
}
