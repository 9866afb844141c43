// Stand-in for Awesome.Iiko.ViewSession, a library (not served) that runs the plug-in's views in
// the POS's window; there is no window here, so both calls do nothing.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize() { }

        public static void Shutdown() { }
    }
}
