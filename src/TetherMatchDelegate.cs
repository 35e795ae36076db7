using SkillzSDK;
using UnityEngine.SceneManagement;

public class TetherMatchDelegate : SkillzMatchDelegate {
    /// <summary>
    /// Keeps the match info for shared use before loading the game scene for the active config.
    /// </summary>
    public void OnMatchWillBegin(Match matchInfo) {
        TetherSkillzDelegateCommon.lastMatchInfo = matchInfo;

        SceneManager.LoadScene(AppModel.GameScene(AppModel.ActiveConfig));
    }

    /// <summary>
    /// Clears the stored match so no stale match remains once back on the home scene.
    /// </summary>
    public void OnSkillzWillExit() {
        TetherSkillzDelegateCommon.lastMatchInfo = null;

        SceneManager.LoadScene(AppModel.HomeScene);
    }
}
