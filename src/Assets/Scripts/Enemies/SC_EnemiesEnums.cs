/*
 * Enemy behaviour states, alpha colour names and alpha states. The game manager forwards alpha
 * state changes to the canvas manager.
 */
namespace Assets.Scripts.Enemies
{
    public enum SC_EEnemyState
    {
        WANDERING,
        ALERTED,
        CHASING,
        ATTACKING
    }

    public enum SC_EAlphaColors
    {
        ALPHA_WHITE,
        EUCLYDIAN_YELLOW,
        NEON_BLUE,
        DARK_RED,
        DEEP_BLACK,
        NEON_BLUE_EXTRA,
        EUCLYDIAN_YELLOW_EXTRA,
        DARK_RED_EXTRA,
    }

    public enum SC_EAlphaState
    {
        NONE,
        ASLEEP,
        AWOKEN,
        ANGRY,
    }
}
