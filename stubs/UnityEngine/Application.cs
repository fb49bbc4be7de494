// Stand-in for UnityEngine.Application (engine): Quit ends the host's run.
namespace UnityEngine
{
    public static class Application
    {
        public static void Quit() { EngineLoop.QuitRequested = true; }
    }
}
