/*
 * Lets an Image overflow its parent vertically so that it fills the parent's width at the sprite
 * texture's aspect ratio. When the image's height times that aspect is narrower than the parent's
 * width, the AspectRatioFitter is turned off and the bottom offset is pushed down. Otherwise
 * nothing changes.
 */
using UnityEngine;

public class AspectFill : MonoBehaviour
{
    private UnityEngine.UI.Image img;

    public void SetScaleToFill()
    {
		// The Image is looked up once and cached. Without one, the method does nothing.
		if(img == null)
			img = this.gameObject.GetComponent<UnityEngine.UI.Image>();
		
		if(img == null)
			return;
		
        RectTransform t =(RectTransform)transform;

        Rect r = transform.worldRect();
        Rect pr = transform.parent.worldRect();

        int pixelsW = img.sprite.texture.width;
        int pixelsH = img.sprite.texture.height;

        // A 200x100 texture gives an aspect of 2.
        float aspect = (float) pixelsW / pixelsH;

        float h = r.height * aspect;

        if(h < pr.width)
        {
            var ARF = this.gameObject.GetComponent<UnityEngine.UI.AspectRatioFitter>();
            if(ARF)
            {
                // The fitter would otherwise keep resizing the rect over the offsets set below.
                ARF.enabled = false;
            }

            Rect prr = ((RectTransform)transform.parent).rect;

            // With a 400x100 parent and an aspect of 2, scaledH is 200 and diff is 100, so the
            // bottom edge sits 100 below its anchor.
            float scaledH = prr.width / aspect;
            float diff = scaledH - prr.height;

            t.offsetMin= new Vector2(0, -diff);
            t.offsetMax = new Vector2(0, 0);

            
        }
        else
        {

        }


    }
}
