/*
 * Declares the scene kinds and an in-game step enum, both defaulting to NONE (0).
 */
namespace GlobalData
{
    public enum eSceneType
    {
        NONE,

        /// <summary>
        /// Implicit numbering gives INIT_SCENE 1, MAINUI_SCENE 2, INGAME_SCENE 3.
        /// </summary>
        INIT_SCENE,
        MAINUI_SCENE,
        INGAME_SCENE,

    }
    public enum INGAME_STEP
    {
        NONE,
    }
}
