/*
 * Process-wide setting that tells which program is running; the console example sets it to
 * ActAssembly.
 */
namespace CECommon
{
    public enum ExecutingAssembly
    {
        ActAssembly,
        Designer
    }

    public static class Global
    {
        public static ExecutingAssembly ExecutingAssembly { get; set; }
    }
}
