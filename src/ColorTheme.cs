/*
 * A Unity component that holds a theme's background, gradient, text, highlight and grid colors,
 * plus the randomHStep, randomSat, randomVal and randomOffset settings and a keyColors array.
 */
using UnityEngine;


public class ColorTheme : MonoBehaviour
{
    public Color background;
    public Color backgroundGradient1;
    public Color backgroundGradient2;
    public Color textPrimary;
    public Color textSecondary;
    public Color textHightlight;
    public Color gridColor;

    public float randomHStep = .05f;
    public float randomSat = .725f;
    public float randomVal = .9f;
    public float randomOffset;
    public Color[] keyColors;
}
