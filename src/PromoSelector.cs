/*
 * Fills a promo panel with a pinned item plus randomly chosen PromoUnit children, up to
 * itemsToShow. The object deactivates itself in Awake, so it stays hidden until something else
 * activates it. Start then runs on that first activation.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

public class PromoSelector : MonoBehaviour {
    public GameObject pinnedItem;
    public int itemsToShow = 3;
    
    void Awake() {
        gameObject.Deactivate();
    }

    void Start() {
        PromoUnit[] units = this.GetComponentsInChildren<PromoUnit>(true);
        List<PromoUnit> randUnits = new List<PromoUnit>(units.Length + 1); 

        for (int i = 0; i < units.Length; i++) {
            PromoUnit unit = units[i];
            unit.gameObject.Deactivate();
            // The unit for the running game is never picked at random.
            if (unit.gameID != AppModel.ActiveConfig) {
                randUnits.Add(unit);
            }
        }

        Tools.ShuffleList<PromoUnit>(randUnits);
        
        int remainingItems = itemsToShow;

        // first, pin the pinned item if there is one
        if (pinnedItem != null) {
            pinnedItem.Activate();
            // Moving each shown item to the last sibling orders the items by activation, with the
            // pinned item first.
            pinnedItem.transform.SetAsLastSibling();
            remainingItems--;
        }

        for (int i = 0; i < randUnits.Count; i++) {
            if (randUnits[i].gameObject != pinnedItem) {
                randUnits[i].gameObject.Activate();
                randUnits[i].transform.SetAsLastSibling();
                remainingItems--;
            }
            if (remainingItems <= 0) {
                break;
            }
        }
    }
}
