namespace Example
{
    internal static class GameScene
    {
        public static void Build()
        {
        }
    }
}
