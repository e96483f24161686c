/*
 * Keeps one game mode that any code can read or change; it starts at Menu.
 */
namespace Assets.Scripts
{
    public static class GameState
    {
        public enum GameMode
        {
            Playing,
            Drawing,
            Start,
            Menu,
            End,
            LevelUp
        }

        public static GameMode Mode = GameMode.Menu;
    }
}
