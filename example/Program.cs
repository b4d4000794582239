/*
 * Prints a greeting through Greet, which carries the MyMethod attribute, for each of two names,
 * then prints Done.
 */
using System;

using FirstPSPlugin;

namespace Example
{
    public class Program
    {
        [MyMethod]
        public static void Greet(string name)
        {
            Console.WriteLine("Hi " + name);
        }

        public static void Main()
        {
            Greet("Ann");
            Greet("Bob");
            Console.WriteLine("Done");
        }
    }
}
