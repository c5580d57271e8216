/*
 * Process-wide paths that can be set and read from anywhere; each stays null until some code
 * assigns it.
 */
namespace ScaleTrainer.Config
{
    public static class CoreConfig
    {
        public static string BasePath { get; set; }
        public static string DatabasePath { get; set; }
        public static string TempPath { get; set; }
    }
}
