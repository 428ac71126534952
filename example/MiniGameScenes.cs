namespace Example
{
    internal static class MiniGameScenes
    {
        public static void BuildFlappyDunk()
        {
        }

        public static void BuildTheDefender()
        {
        }
    }
}
