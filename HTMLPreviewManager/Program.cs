/*
 * Starts the preview server, serves until a key is pressed, then stops it.
 */
using System;

namespace HTMLPreviewManager
{
    class Program
    {
        static void Main(string[] args)
        {
            var server = new HTTPServer();
            server.Run();

            Console.WriteLine("A simple webserver. Press a key to quit.");
            Console.ReadKey();

            server.Stop();
        }
    }
}
