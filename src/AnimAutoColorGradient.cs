/*
 * Drives the color of UI graphics and sprites from a gradient while the base class's playing flag
 * is set. Each frame it advances the shared local time, turns the offset time into a percent, and
 * writes the sampled color to every non-null target. setAlpha can later pin the alpha of whatever
 * color was last applied.
 */
using UnityEngine;

public class AnimAutoColorGradient : Tether.AnimAutoBase {	
	[Header("Objects to Color")]
	public UnityEngine.UI.Graphic[] graphics;
	public SpriteRenderer[] sprites;
	
	[Header("Color Gradient")]
    public Gradient gradient;

	[Header("Animation Parameters")]
	// if a change in the parent alpha will influence the animated color alpha
	private bool useAlphaOverride = false;

	/// <summary>
	/// Gradient color before any alpha override, kept so setAlpha can reapply it with a new alpha.
	/// </summary>
	private Color lastColor;
	private float forceAlpha = 1f;

    public override void play()
    {
        base.play();

        localTime = 0f;
        animReverse = false;
    }

    void Update () {
		if (playing) {
			updateLocalTime();
			updateColor();
		}
	}

	void updateColor() {
		float adjustedTime = getOffsetTime();
		float colorPct = Anims.getPct (adjustedTime, animPeriod, animMode, animCurve);

        setAllColors(gradient.Evaluate(colorPct));
	}

    void setAllColors(Color color) {
        lastColor = color;
        if (useAlphaOverride) {
            color = Colors.alpha(color, forceAlpha);
        }

        if (graphics != null) {
		    foreach (UnityEngine.UI.Graphic graphic in graphics) {
                if (graphic != null) {
				    graphic.color = color;
                }
			}
        }

        if (sprites != null) {
            foreach (SpriteRenderer sprite in sprites) {
                if (sprite != null) {
                    sprite.color = color;
                }
            }
        }
    }

	public void setAlpha(float newAlpha) {
		// Once set, the override stays on for every later frame.
		useAlphaOverride = true;
		forceAlpha = newAlpha;
		
        setAllColors(lastColor);
	}
}
