namespace Assets.Scripts.Debug
{
    /// <summary>
    /// Writes the game's own messages to Unity's log.
    /// </summary>
    public class DebugHandler
    {
        public static readonly DebugHandler Instance = new DebugHandler();

        public void Log(string message)
        {
            // Inside this namespace Debug names the namespace, so Unity's class is written in full.
            UnityEngine.Debug.Log(message);
        }
    }
}
