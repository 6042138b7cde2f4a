using System;
using ZeroHub.Engine;

namespace ZeroHub
{
    class Program
    {
        static void Main()
        {
            Console.Title = "ZeroHub";

            // The engine receives only this configuration object, so every listening, persistence
            // and extension setting it uses comes from the Configuration class.
            Engine.Engine engine = new Engine.Engine(Configuration.Default());
            engine.Start();

            // Blocks the main thread so the process stays alive while the engine serves clients;
            // any key press ends the host.
            Console.ReadKey();
        }
    }
}
