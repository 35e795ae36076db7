/*
 * Handles Skillz match callbacks: when a match begins, it stores the match and loads the game
 * scene for the active config, and when Skillz exits, it clears the match and loads the home
 * scene.
 */
using SkillzSDK;
using UnityEngine.SceneManagement;

public class TetherSkillzDelegateCommon : SkillzMatchDelegate {
    // the delegate handed to SkillzCrossPlatform.LaunchSkillz, and the match it last began
    public static readonly TetherSkillzDelegateCommon instance = new TetherSkillzDelegateCommon();
    public static Match lastMatchInfo;

    public void OnMatchWillBegin(Match matchInfo) {
        TetherSkillzDelegateCommon.lastMatchInfo = matchInfo;

        SceneManager.LoadScene(AppModel.gameSceneForMode(AppModel.ActiveConfig));
    }

    public void OnSkillzWillExit() {
        TetherSkillzDelegateCommon.lastMatchInfo = null;

        SceneManager.LoadScene(AppModel.HomeScene);
    }
}
