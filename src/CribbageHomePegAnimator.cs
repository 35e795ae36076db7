/*
 * Animates two pairs of pegs, one red and one blue, leapfrogging along their own hole paths
 * forever. Each pair stores its two pegs' hole indices and which peg is in front; on a turn the
 * back peg jumps a random distance past the front one and becomes the new lead, with the colors
 * taking turns. animatePeg picks the move, moveAlongPath slides the peg hole by hole with an eased
 * interpolation, and Anims.scale enlarges it during the move. When a color's front peg already
 * sits on the last hole, that turn resets both colors to the first two holes instead.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System;
using System.Collections;

public class CribbageHomePegAnimator : MonoBehaviour
{
    #region Refs
    [FoldoutGroup("Refs")]
    public Transform[] pegsR;
    [FoldoutGroup("Refs")]
    public Transform[] pegsB;
    #endregion
    
    #region Paths
    [FoldoutGroup("Paths")]
    public Transform[] pathR;
    [FoldoutGroup("Paths")]
    public Transform[] pathB;
    #endregion
    
    #region Animation
    [FoldoutGroup("Animation")]
    public Vector2Int moveRange = new Vector2Int(5, 10);
    
    [FoldoutGroup("Animation")]
    public float pegScaleRest = 1f;
    [FoldoutGroup("Animation")]
    public float pegScaleMove = 1.333f;
    [FoldoutGroup("Animation")]
    public float pegScaleTime = 0.2f;
    [FoldoutGroup("Animation")]
    public Anims.Modes pegScaleMode = Anims.Modes.EaseInOut;
    
    [FoldoutGroup("Animation")]
    public Vector2 pegMoveSpeedRange = new Vector2(0.5f, 2f);
    [FoldoutGroup("Animation")]
    public Vector2Int pegMoveDistRange = new Vector2Int(3, 10);
    #endregion
    
    /// <summary>
    /// Index, 0 or 1, of the peg currently in front for each color.
    /// </summary>
    private int leadPegR = 0;
    private int leadPegB = 0;
    
    private int tgtPegR = 0;
    private int tgtPegB = 0;
    
    private int maxPegs;
    
    /// <summary>
    /// Hole index of each of a color's two pegs; resetPegs overwrites these initial values.
    /// </summary>
    private int[] posR = {1, 0};
    private int[] posB = {1, 0};
    
    void Start ()
    {
        // The hole count comes from the red path alone, and pathB is indexed with the same bound.
        maxPegs = pathR.Length;
        resetPegs();
        
        StartCoroutine(animatePegs());
    }
    IEnumerator animatePegs ()
    {
        int dist;
        bool moveRed = true;
        while (true) {
            dist = (UnityEngine.Random.Range(moveRange.x, moveRange.y));
            
            yield return animatePeg(moveRed, dist);
            
            // Colors alternate even on a turn that only resets the pegs.
            moveRed = !moveRed;
        }
    }
    
    void resetPegs ()
    {
        // Puts peg 1 on hole 1 ahead of peg 0 on hole 0 for both colors, whichever color triggered
        // the reset.
        leadPegR = 1;
        pegsR[0].position = pathR[0].position;
        pegsR[1].position = pathR[1].position;
        posR[0] = 0;
        posR[1] = 1;
        
        leadPegB = 1;
        pegsB[0].position = pathB[0].position;
        pegsB[1].position = pathB[1].position;
        posB[0] = 0;
        posB[1] = 1;
        
    }
    
    IEnumerator animatePeg (bool isRed, int dist)
    {
        int startPeg;
        int newPos;

        Transform leadPeg;
        
        if (isRed) {
            // swap to other peg
            startPeg = posR[leadPegR];
            // A front peg already on the last hole ends this color's race; no peg moves this turn.
            if (posR[leadPegR] >= (maxPegs - 1)) {
                // front peg already at end, reset to start
                resetPegs();
                yield break;
            } else {
                // The target is measured from the front peg but the back peg travels there; e.g.
                // pegs on holes 0 and 1 with peg 1 leading and dist 6 send peg 0 from hole 0 to
                // hole 7, clamped to the last hole.
                newPos = Mathf.Min((maxPegs - 1), startPeg + dist);
                
                // Toggles between 0 and 1, making the back peg the new lead.
                leadPegR = (leadPegR + 1) & 1;
                startPeg = posR[leadPegR];
                posR[leadPegR] = newPos;
                
                leadPeg = pegsR[leadPegR];
            }
        }
        else {
            // swap to other peg
            startPeg = posB[leadPegB];
            if (posB[leadPegB] >= (maxPegs - 1)) {
                // front peg already at end, reset to start
                resetPegs();
                yield break;
            } else {
                newPos = Mathf.Min((maxPegs - 1), startPeg + dist);
                
                leadPegB = (leadPegB + 1) & 1;
                startPeg = posB[leadPegB];
                posB[leadPegB] = newPos;
                
                leadPeg = pegsB[leadPegB];
            }
        }
        
        // The grow animation runs alongside the move rather than being awaited; the shrink starts
        // once the move ends.
        StartCoroutine(Anims.scale(leadPeg, pegScaleRest, pegScaleMove, pegScaleTime, 0, pegScaleMode));
        yield return moveAlongPath(leadPeg, isRed, startPeg, newPos);
        StartCoroutine(Anims.scale(leadPeg, pegScaleMove, pegScaleRest, pegScaleTime, 0, pegScaleMode));
    
    }
    
    IEnumerator moveAlongPath (Transform tf, bool isRed, int fromHole, int toHole)
    {
        float dist = (toHole - fromHole);
        float distPct = Mathf.InverseLerp(pegMoveDistRange.x, pegMoveDistRange.y, dist);
        // With the defaults, a 3-hole jump gives 0.5, a 10-hole jump 2, and a 6.5-hole span 1.25.
        float speed = Mathf.Lerp(pegMoveSpeedRange.x, pegMoveSpeedRange.y, distPct);
        yield return Anims.interp(speed, 0f, Anims.Modes.EaseInOut, (pct) => {
            float realPos = dist * pct;
            float holeFloat = Mathf.Floor(realPos);
            
            // realPos is how far along the jump the peg is, in holes; e.g. from hole 2 over 7
            // holes at pct 0.5, realPos 3.5 places it halfway between holes 5 and 6.
            int lowerHole = fromHole + (int)holeFloat;
            int higherHole = fromHole + Mathf.CeilToInt(realPos);
            // On an exact hole both bounds match, so higherHole is bumped to keep a segment;
            // holePct is 0 there, so the peg sits on lowerHole.
            if (higherHole == lowerHole) {
                higherHole++;
            }
            
            float holePct = realPos - holeFloat;
            
            // Clamping keeps a bump past the last hole inside the path; the lerp then runs between
            // one point and itself.
            lowerHole = Mathf.Clamp(lowerHole, 0, maxPegs - 1);
            higherHole = Mathf.Clamp(higherHole, 0, maxPegs - 1);
            
            if (isRed) {
                if (higherHole < lowerHole) {
                    tf.position = pathR[higherHole].position;
                }
                else {
                    tf.position = Vector3.Lerp(pathR[lowerHole].position, pathR[higherHole].position, holePct);
                }
            }
            else {
                if (higherHole < lowerHole) {
                    tf.position = pathB[higherHole].position;
                }
                else {
                    tf.position = Vector3.Lerp(pathB[lowerHole].position, pathB[higherHole].position, holePct);
                }
            }
            return;
        });
        
        if (isRed) {
            // Snaps the peg exactly onto the destination hole once the interpolation ends.
            tf.position = pathR[toHole].position;
        }
        else {
            tf.position = pathB[toHole].position;
        }
    }
    
}
