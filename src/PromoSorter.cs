/*
 * Deactivates itself in Awake and does nothing in Start. Two helpers rearrange PromoUnit children
 * by their anchors. One shuffles the anchor rectangles among the units. The other swaps the
 * running game's unit into the first unit's anchors.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class PromoSorter : MonoBehaviour {
    public int minLoads = 2;

    void Awake() {
        Debug.Log("No Promo on Android Yet");
        gameObject.Deactivate();
    }

    void Start() {
    }

    void randomize() {
        PromoUnit[] units = this.gameObject.GetComponentsInChildren<PromoUnit>();
        // At least two units are needed for anything to be swapped.
        if (units != null && units.Length > 1) {
            List<Rect> anchors = new List<Rect>(units.Length);

            for (int i = 0; i < units.Length; i++) {
                RectTransform rt = (RectTransform) units[i].transform;
                // The Rect serves only as a pair: position carries anchorMin and size carries
                // anchorMax, which is why they are read back the same way below.
                anchors.Add(new Rect(rt.anchorMin, rt.anchorMax));
            }

            Tools.ShuffleList<Rect>(anchors);

            for (int i = 0; i < units.Length; i++) {
                RectTransform rt = (RectTransform) units[i].transform;
                rt.anchorMin = anchors[i].position;
                rt.anchorMax = anchors[i].size;
            }
        }
    }

    void placeCurrentFirst() {
        PromoUnit[] units = this.gameObject.GetComponentsInChildren<PromoUnit>();
        if (units != null && units.Length > 1) {
            for (int i = 0; i < units.Length; i++) {
                // Only a unit after index 0 is swapped, so if the current game is already first
                // its anchors stay as they are.
                if (units[i].gameID == AppModel.ActiveConfig && i != 0) {
                    RectTransform w1 = (RectTransform) units[0].transform;
                    RectTransform w2 = (RectTransform) units[i].transform;
                    
                    Vector2 temp1 = w1.anchorMin;
                    Vector2 temp2 = w1.anchorMax;

                    w1.anchorMin = w2.anchorMin;
                    w1.anchorMax = w2.anchorMax;

                    w2.anchorMin = temp1;
                    w2.anchorMax = temp2;
                }
            }
        }
    }
}
