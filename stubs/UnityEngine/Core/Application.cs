// Stand-in for UnityEngine.Application, Debug and Screen (Unity engine, not available here).
// Debug writes to stderr only when the UNITY_LOG environment variable is set.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public static bool isPlaying => Host.Running;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Unity derives this path from the company and product names. Here it comes from
        /// UNITY_PERSISTENT_DATA_PATH or a fixed folder under local application data, and the
        /// folder is created on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    path = Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "OrthoIso");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static void Write(LogType type, string message, string stackTrace)
        {
            if (Environment.GetEnvironmentVariable("UNITY_LOG") != null)
                Console.Error.WriteLine($"[{type}] {message}" + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 at 60 Hz here, whereas Unity reports the real screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
    }
}
