/*
 * Static helpers for reading typed values out of loosely typed data, shuffling lists in place,
 * segment and rectangle geometry, hiding or fading UI, reading pointer positions, and spacing out
 * repeated actions. Each reader returns its def argument when a key is missing or its value is
 * unusable, but data itself must be non-null because ContainsKey runs outside the try.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using UnityEngine.UI;
using System.Linq;
using System.Globalization;

public static class Tools
{
    /// <summary>
    /// Returns the stored object only when it casts directly to T and isn't null; casts don't
    /// convert, so a boxed long read as int throws InvalidCastException, which is caught and yields
    /// def.
    /// </summary>
    public static T parseJson<T>(string label, Dictionary<string, object> data, T def)
    {
        if(data.ContainsKey(label))
        {
            try
            {
                T value = (T)data[label];
                if(value != null)
                {
                    return value;
                }
            }
            catch
            {
                //not valid. default;
            }

        }
        return def;
    } 

    /// <summary>
    /// Only string values parse: a boxed int fails the (string) cast and returns def. int.TryParse
    /// uses the current culture, so "12" gives 12 while "12.5" gives def.
    /// </summary>
    public static int getInt(string label, Hashtable data, int def)
    {
        if(data.ContainsKey(label))
        {
            try
            {
                string str = (string)data[label];
                int val;
                if(str != null && int.TryParse(str, out val))
                {
                    return val;
                }
            }
            catch
            {
                //not valid. default;
            }

        }
        return def;
    }

    public static float getFloat(string label, Hashtable data, float def)
    {
        if(data.ContainsKey(label))
        {
            try
            {
                string str = (string)data[label];
                float val;
                // Invariant culture with AllowThousands makes "1,234.5" read as 1234.5 whatever
                // the device locale.
                if(str != null && float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
                {
                    return val;
                }
            }
            catch
            {
                //not valid. default;
            }

        }
        return def;
    }

    /// <summary>
    /// Same parsing as the Hashtable overload; with string values only a missing key, null or
    /// unparsable text falls back to def.
    /// </summary>
    public static int getInt(string label, Dictionary<string, string> data, int def)
    {
        if(data.ContainsKey(label))
        {
            try
            {
                string str = data[label];
                int val;
                if(str != null && int.TryParse(str, out val))
                {
                    return val;
                }
            }
            catch
            {
                //not valid. default;
            }

        }
        return def;
    }

    /// <summary>
    /// Same invariant-culture parsing as the Hashtable float overload, falling back to def on a
    /// missing key, null or bad text.
    /// </summary>
    public static float getFloat(string label, Dictionary<string, string> data, float def)
    {
        if(data.ContainsKey(label))
        {
            try
            {
                string str = data[label];
                float val;
                if(str != null && float.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
                {
                    return val;
                }
            }
            catch
            {
                //not valid. default;
            }

        }
        return def;
    }

    # region Lists

    #region List Shuffles

    /// <summary>
    /// Fisher–Yates pass: slot i swaps with r = i plus a draw from MultiplayerModel.Random.Range(0,
    /// c - i); the loop ends at c - 2 because the last slot has nothing left to swap with.
    /// </summary>
    public static void ShuffleList<T>(this List<T> list)
    {
        int c = list.Count;
        // Lists of zero or one element are left as they are.
        if(c < 2)
        {
            return;
        }

        for(int i = 0; i < c - 1; i++)
        {
            int r = i + MultiplayerModel.Random.Range(0, c - i);

            if (i != r)
            {
                T tmp = list[i];
                list[i] = list[r];
                list[r] = tmp;
            }
        }
    }

    public static void ShuffleListSolo<T>(this List<T> list)
    {
        int c = list.Count;
        if(c < 2)
        {
            return;
        }

        for(int i = 0; i < c - 1; i++)
        {
            // UnityEngine.Random.Range with ints excludes its maximum, so r lies in [i, c-1]; for
            // c = 3, i = 0 picks from 0..2 and i = 1 from 1..2, giving each of the six orders
            // equal chance.
            int r = i + UnityEngine.Random.Range(0, c - i);

            if (i != r)
            {
                T tmp = list[i];
                list[i] = list[r];
                list[r] = tmp;
            }
        }
    }

    public static void ShuffleListSeeded<T>(this List<T> list)
    {
        int c = list.Count;
        if(c < 2)
        {
            return;
        }

        for(int i = 0; i < c - 1; i++)
        {
            // Same pass as ShuffleList, with draws from MultiplayerModel.Random.SeededRange
            // instead.
            int r = i + MultiplayerModel.Random.SeededRange(0, c - i);

            if (i != r)
            {
                T tmp = list[i];
                list[i] = list[r];
                list[r] = tmp;
            }
        }
    }

    public static void Swap<T>(this List<T> list, int i, int j)
    {
        if(i != j)
        {
            var tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static Vector3 ClosestPoint(Vector3 v1, Vector3 v2, Vector3 p)
    {
        var v12 = v2 - v1;
        var m12 = v12.sqrMagnitude;
        // A zero-length segment returns v1, which also avoids dividing by m12 = 0.
        if (m12 <= 0)
        {
            return v1;
        }
        var vp1 = p - v1;
        // t is p's projection along the segment as a fraction of its length, clamped so points
        // past either end snap to that end: v1 = (0,0,0), v2 = (2,0,0), p = (3,1,0) gives 6/4 =
        // 1.5, clamped to 1, returning v2.
        var t = Mathf.Clamp01( Vector3.Dot(v12, vp1) / m12);
        return v1 + t*v12;
    }

    public static float MinDist(Vector3 v1, Vector3 v2, Vector3 p)
    {
        // Distance from p to the nearest point of the segment, not to the infinite line.
        var v = Tools.ClosestPoint(v1, v2, p);
        return (p - v).magnitude;
    }

    /// <summary>
    /// Rects the overlap ports "-1" if no overlap. Otherwise returns Distiance
    /// </summary>
    /// <returns>The overlap.</returns>
    /// <param name="rect1">Rect1.</param>
    /// <param name="rect2">Rect2.</param>
    public static float RectOverlap(Rect rect1, Rect rect2)
    {
        // Strict comparisons mean rects that only share an edge still count as overlapping.
        if (    rect2.xMin > rect1.xMax ||
                rect2.xMax < rect1.xMin ||
                rect2.yMin > rect1.yMax ||
                rect2.yMax < rect1.yMin  )
        {
            return -1;
        }
        else
        {
            // The result is the distance between centers, not the overlap size: two identical
            // rects give 0, and -1 marks no overlap.
            var dv = rect1.center - rect2.center;
            return dv.magnitude;
        }
    }

    public static float RectOverlap(RectTransform trans1, RectTransform trans2)
    {
        Rect rect1 = trans1.worldRect();
        Rect rect2 = trans2.worldRect();
        return Tools.RectOverlap(rect1, rect2);
    }

    /// <summary>
    /// Specifically for UI correction
    /// </summary>
    /// <param name="trans1"></param>
    /// <param name="trans2"></param>
    /// <returns></returns>
    public static float RectOverlap2(RectTransform trans1, RectTransform trans2)
    {
        Rect rect1 = trans1.worldRect();
        Rect rect2 = trans2.worldRect();

        // Each rect from worldRect is shifted by its transform's x and y position before the same
        // test; pos1 = (10, 0) with rect1 spanning (0,0) to (2,2) tests (10,0) to (12,2).
        var pos1 = new Vector2(trans1.position.x, trans1.position.y);
        var min1 = pos1 + rect1.min;
        var max1 = pos1 + rect1.max;

        var pos2 = new Vector2(trans2.position.x, trans2.position.y);
        var min2 = pos2 + rect2.min;
        var max2 = pos2 + rect2.max;

        float dist;

        if (   min2.x > max1.x 
            || max2.x < min1.x 
            || min2.y > max1.y 
            || max2.y < min1.y  )
        {
            dist = -1;
        }
        else
        {    
            var center1 = pos1 + rect1.center;
            var center2 = pos2 + rect2.center;

            var dc = center1 - center2;
            
            dist = dc.magnitude;
        }
        return dist;
    }
    #endregion

    public static void Hide(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // A CanvasGroup takes priority and fades the whole subtree; otherwise a Graphic on the
        // object gets a zero alpha, and an object with neither is left unchanged.
        var group = obj.GetComponent<CanvasGroup>();

        if (group != null)
        {
            group.alpha = 0;
        }
        else
        {
            var item = obj.GetComponent<Graphic>();
            if (item != null)
            {
                Tools.Hide(item);
            }
        }
    }

    public static void Hide(CanvasGroup item)
    {
        if (item != null)
        {
            item.alpha = 0;
        }
    }

    /// <summary>
    /// Null items are ignored, as in every Hide and setAlpha overload.
    /// </summary>
    public static void Hide(Graphic item)
    {
        if (item != null)
        {
            item.color = Colors.alpha(item.color, 0);
        }
    }

    public static void Hide(SpriteRenderer item)
    {
        if (item != null)
        {
            item.color = Colors.alpha(item.color, 0);
        }
    }

    /// <summary>
    /// Gets the touch position.
    /// </summary>
    /// <returns>The touch position.</returns>
    /// <param name="dragFinger">The id of the finger to take the touch from. Useful for tracking a specific touch.</param>
    public static Vector2 getDragInputPos(int dragFinger = -1)
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch t = Input.touches[i];
                // A negative dragFinger takes the first touch; otherwise the touch whose fingerId
                // matches.
                if (dragFinger < 0 || t.fingerId == dragFinger)
                {
                    return t.position;
                }
            }
            //if checks fail, give last touch position
            var t0 = Input.touches[Input.touchCount - 1];
            return t0.position;
        }
        else
        {
            // Without touches the mouse position is returned, with its z dropped by the
            // Vector3-to-Vector2 conversion.
            return Input.mousePosition;
        }
    }

    public static Vector2 getLocalInputPos(Transform xform, Vector2 inputPos, float accelX = 1, float accelY = 1)
    {
        // The parent must be a RectTransform, or the cast throws.
        var parent = (RectTransform)xform.parent;
        Rect rectParent = parent.worldRect();
        // Scale maps screen pixels to the parent's world size, divided by the anchor span when
        // anchors are stretched and multiplied by the accel factors.
        var rectScale = new Vector2(rectParent.width / Screen.width, rectParent.height / Screen.height);

        var dax = parent.anchorMax.x - parent.anchorMin.x;
        if (dax > 0)
        {
            rectScale.x /= dax;
        }

        var day = parent.anchorMax.y - parent.anchorMin.y;
        if (day > 0)
        {
            rectScale.y /= day;
        }

        rectScale.x *= accelX;
        rectScale.y *= accelY;

        // Input is offset by half the parent's world size, then scaled: width 540 on a 1080-wide
        // screen with anchors 0 to 1 gives scale 0.5, so x = 700 becomes (700 - 270) * 0.5 = 215.
        var localInputPos = new Vector2(inputPos.x - 0.5f * rectParent.width, inputPos.y - 0.5f * rectParent.height);
        localInputPos.x *= rectScale.x;
        localInputPos.y *= rectScale.y;
        return localInputPos;
    }

    public static void setAlpha(Graphic item, float alpha)
    {
        if (item == null)
        {
            return;
        }
        item.color = Colors.alpha(item.color, alpha);
    }

    public static void setAlpha(GameObject obj, float alpha)
    {
        if (obj == null)
        {
            return;
        }

        // Same priority as Hide: a CanvasGroup's alpha first, else the Graphic's color alpha.
        var group = obj.GetComponent<CanvasGroup>();
        if (group != null)
        {
            group.alpha = alpha;
        }
        else
        {
            var item = obj.GetComponent<Graphic>();
            setAlpha(item, alpha);
        }
    }

    public static void setAlpha(Transform xform, float alpha)
    {
        if (xform == null)
        {
            return;
        }
        // Forwards to the GameObject overload so the CanvasGroup check applies.
        setAlpha(xform.gameObject, alpha);
    }

    /// <summary>
    /// Handle delay, given last time stamp and min delay, return the delay.
    /// I.E to make sure there can be some delay in between each action.
    /// </summary>
    /// <param name="lastTime">call by reference. and updated.</param>
    /// <param name="minDelay"></param>
    /// <returns></returns>
    public static float getDelayTime(ref float lastTime, float minDelay)
    {
        float delayTime = 0;

        var now = Time.timeSinceLevelLoad; //seconds since scene change.
        var diff = now - lastTime;
        lastTime = Time.timeSinceLevelLoad;

        // Returns how long to wait so actions stay at least minDelay apart, and moves lastTime to
        // the scheduled time so queued calls stack: lastTime 1.0, now 1.3, minDelay 0.5 gives 0.2
        // and lastTime 1.5; a call at 1.4 then gets 0.6 and lastTime 2.0.
        if (minDelay > diff)
        {
            delayTime = minDelay - diff;
            lastTime += delayTime; //when we should actually play the sound.
        }

        return delayTime;
    }

    #endregion
}
