/*
 * Holds static, writable game settings that any script can read or change at run time.
 */
namespace OrthoIso
{
    /// <summary>
    /// Game settings.
    /// </summary>
    public static class Var
    {
        // scenes
        public static string TitleSceneName = "Title";
        public static string LevelSelectionSceneName = "LevelSelection";
        public static string SettingSceneName = "Setting";
        public static string CreditsSceneName = "Credits";

        // levels: chapters 1 to 3 are the main levels, chapter 4 the extra ones
        public static int lastMainLevelIdx = 30;
        /// <summary>
        /// Together with lastMainLevelIdx, this bounds the extra chapter to indexes above 30 and up
        /// to 40.
        /// </summary>
        public static int lastExtraLevelIdx = 40;
        public static int prevLevelIdx = 0;
        public static bool IsPlayMode = true;

        // level transition
        public static float MosaicStepMin = 1f;
        public static float MosaicStepMax = 500f;
        public static float MosaicTimeIn = 1f;
        public static float MosaicTimeOut = 1f;

        // camera focus
        public static float FocusScale = 0.6f;
        public static float FocusTime = 1f;
        public static float FocusWaitTime = 0.5f;

        // input
        public static float MoveDead = 0.2f;
        public static float UIJoystickDead = 0.5f;
        public static float JoystickRoundAngle = 45f;

        // respawn
        public static float RespawnOffsetY = 0.5f;
        public static bool RespawnPrevBlock = true;

        // texts
        public static string AnyKeyTouch = "any key";
        /// <summary>
        /// {0} is a string.Format placeholder; formatting it with AnyKeyTouch gives "Press any key
        /// to continue".
        /// </summary>
        public static string ToContinueText = "Press {0} to continue";
    }
}
