/*
 * Provides a Trace method whose body is empty, so messages are discarded.
 */
namespace Support
{
    internal class Tracer
    {
        public static void Trace(string message)
        { }
    }
}
