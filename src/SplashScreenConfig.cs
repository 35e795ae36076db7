/*
 * Holds one color and two names, phone and tablet, drawn on a single inspector row through Odin's
 * shared HorizontalGroup.
 */
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class SplashScreenConfig
{
    [HorizontalGroup("Content"), HideLabel]
    public Color color = Colors.white(1);

    [HorizontalGroup("Content"), LabelWidth(50), LabelText("Phone")]
    public string nameSplashPhone = "white";

    [HorizontalGroup("Content"), LabelWidth(50), LabelText("Tablet")]
    public string nameSplashTablet = "white";
}
