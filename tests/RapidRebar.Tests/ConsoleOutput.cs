using System;
using System.IO;
using Xunit;

// The stand-in's TaskDialog writes to the console, which the tests read one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RapidRebar.Tests
{
    /// <summary>
    /// Returns what action writes to Console.
    /// </summary>
    internal static class ConsoleOutput
    {
        internal static string Of(Action action)
        {
            TextWriter original = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restored even when the action throws, so later output still reaches the console.
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }
}
