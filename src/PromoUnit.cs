/*
 * Represents one promoted game tile. When it matches the running game, it changes its text to a
 * rating request and can hide itself. Tapping it records an analytics event and opens that game's
 * tracking link.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class PromoUnit : MonoBehaviour {
    public AppModel.GameConfig gameID;
    
    public Text desc;
    public Text title;

    public bool deactivateOnCurrent = false;
    public string webURL = "www.promo-site.example/welcome/solitaire";

    void Start() {
        if (AppModel.ActiveConfig == gameID) {
            if (title != null) {
                title.text = "Having fun?";
            }
            if (desc != null) {
                desc.text = "Please give us a 5-star rating!";
            }

            if (deactivateOnCurrent) {
                gameObject.Deactivate();
            }
        }
    }

    public void loadApp() {
        RectTransform rt = (RectTransform) transform;

        // The slot comes from the horizontal anchor: an anchorMin.x of 0.2 gives 1 + 2 = slot 3.
        int slot = 1 + Mathf.RoundToInt(rt.anchorMin.x * 10); 

        // The current game's own tile is logged as a ratings view and other tiles as app views.
        if (AppModel.ActiveConfig == gameID) {
            Analytics.track("view Ratings", "App", AppModel.AppTitle(gameID), "slot", slot);
        } else {
            Analytics.track("view App", "App", AppModel.AppTitle(gameID), "slot", slot);
        }

        string trackURL = AppModel.AppTrackingLink(gameID, false);
        Application.OpenURL(trackURL);
    }
}
