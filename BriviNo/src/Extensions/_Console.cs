/*
 * Writes a prompt, the default or a given one, then blocks until a key is pressed.
 */
using System;

namespace BriviNo.Extensions
{
    public static class _Console
    {
        public static void WaitForKey ( string message = "Press any key to continue..." )
        {
            Console.Write ( message );
            Console.ReadKey ();
        }
    }
}
