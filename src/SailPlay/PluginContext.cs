using Resto.Front.Api;

namespace Plugin.SailPlay
{
    public static class PluginContext
    {
        /// <summary>
        /// The host's operation service, kept for the SailPlay part of the plugin.
        /// </summary>
        public static IOperationService Operations { get; private set; }

        public static void Initialize()
        {
            Operations = Resto.Front.Api.PluginContext.Operations;
        }
    }
}
