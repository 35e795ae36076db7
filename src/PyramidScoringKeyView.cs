/*
 * Highlights the key row for a card's value and eases rows between inactive and active scale and
 * colour. show picks the row and snaps it to full highlight; Update then moves each row's weight
 * in activeScales up for the active row and down for the others, clamped to 0..1, and lerps scale
 * and colour from that weight. reset clears the active row, so every row fades back.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class PyramidScoringKeyView : MonoBehaviour {
    private int activeIndex = -1;
    private float[] activeScales;
    public float activeScaleUp = 3;
    public float activeScaleDown = 3;
    public float scaleActive = 1.2f;
    public float scaleInactive = 1f;
    public Color colorActive = Colors.white(1.0f);
    public Color colorInactive = Colors.white(0.5f);

    public Graphic[] keyRows;

    void Awake() {
        int numRows = keyRows.Length;
        activeScales = new float[numRows];
        for (int i = 0; i < numRows; i++) {
            activeScales[i] = 0;
        }
    }

    public void show(Card cardModel) {
        activeIndex = 0;
        // Values with no case keep row 0, the King row; keyRows needs at least seven entries for
        // row indexes 0 to 6.
        switch (cardModel.val) {
            case Card.Value.King:
                activeIndex = 0;
                break;
            case Card.Value.Ace:
            case Card.Value.Queen:
                activeIndex = 1;
                break;
            case Card.Value.Two:
            case Card.Value.Jack:
                activeIndex = 2;
                break;
            case Card.Value.Three:
            case Card.Value.Ten:
                activeIndex = 3;
                break;
            case Card.Value.Four:
            case Card.Value.Nine:
                activeIndex = 4;
                break;
            case Card.Value.Five:
            case Card.Value.Eight:
                activeIndex = 5;
                break;
            case Card.Value.Six:
            case Card.Value.Seven:
                activeIndex = 6;
                break;
        }

        keyRows[activeIndex].color = colorActive;
        keyRows[activeIndex].transform.localScale = scaleActive * Vector3.one;
        activeScales[activeIndex] = 1f;
    }

    public void reset() {
        activeIndex = -1;
    }

    void Update() {
        for (int i = 0, ilen = keyRows.Length; i < ilen; i++) {
            
            if (i == activeIndex) {
                // With activeScaleUp at 3, a row goes from 0 to full in about a third of a second,
                // and the default scaleActive then gives it a scale of 1.2.
                activeScales[i] += Time.deltaTime * activeScaleUp;
            }
            else {
                activeScales[i] -= Time.deltaTime * activeScaleDown;
            }
            activeScales[i] = Mathf.Clamp01(activeScales[i]);
            keyRows[i].transform.localScale = Mathf.Lerp(scaleInactive, scaleActive, activeScales[i]) * Vector3.one;
            keyRows[i].color = Color.Lerp(colorInactive, colorActive, activeScales[i]);
        }
    }
}
