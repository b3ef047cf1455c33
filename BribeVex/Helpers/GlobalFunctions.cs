using System;

namespace BribeVex.Helpers
{
    public static class GlobalFunctions
    {
        /// <summary>
        /// Reports a caught exception with its sender to the console. It never throws, so it is safe
        /// inside any catch block.
        /// </summary>
        public static void RegisterUnhandledException(object sender, Exception ex)
        {
            try
            {
                Console.WriteLine($"Unhandled exception in {sender?.GetType().FullName}: {ex}");
            }
            catch
            {
            }
        }
    }
}
