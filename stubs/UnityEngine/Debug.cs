// Stand-in for Unity's Debug log so the scripts' messages reach the console (and tests) without the engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        // Every logged line, prefix included, for the host and the tests.
        public static event Action<string> Logged;

        public static void Log(object message) { Write(Console.Out, "[Log] ", message); }

        public static void LogWarning(object message) { Write(Console.Out, "[Warning] ", message); }

        public static void LogError(object message) { Write(Console.Error, "[Error] ", message); }

        public static void LogException(Exception exception) { Write(Console.Error, "[Exception] ", exception); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        static void Write(TextWriter writer, string prefix, object message)
        {
            // Unity prints a null message as "Null".
            string line = prefix + (message == null ? "Null" : message.ToString());
            writer.WriteLine(line);
            Logged?.Invoke(line);
        }
    }
}
