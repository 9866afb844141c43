/*
 * Compile-time constants shared by the plugin: the license module id on the entry point's
 * attribute, and the values that tag every log event and Sentry report.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/15";

        public const string ElkUrl = "https://crm4rest.elk.example";

        public const string ReleaseVersion = "10.13.83";

        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-sailplay";

        public const string SourceName = "plugin";

        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
