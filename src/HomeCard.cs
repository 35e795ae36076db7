/*
 * Animates a single card on the home screen with three motions: a flip about the local y axis, a
 * smoothed spin about z, and a timed move to a position. Awake caches the transform and the front
 * and back objects, and the card starts face up with a target angle of 0. flipFace drives
 * flipTransform through an Anims coroutine and swaps the front and back as the face turns away
 * from camTransform. setTargetAngle sets the angle that Update eases spinTransform towards every
 * frame, and setTargetPos moves the root transform. Awake must run before any of these calls.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class HomeCard : MonoBehaviour
{
    [FoldoutGroup("Refs")]
    public Image front;
    [FoldoutGroup("Refs")]
    public Image back;
    GameObject frontParent;
    GameObject backParent;
    [FoldoutGroup("Refs")]
    public Transform spinTransform;
    [FoldoutGroup("Refs")]
    public Transform flipTransform;
    [FoldoutGroup("Refs")]
    public Transform camTransform;
    Transform mTransform;

    float targetAng;
    float angVel;

    [Title("Angle", null, TitleAlignments.Left, true, true)]
    [FoldoutGroup("Animation")]
    public float angleSmoothTime = 0.1333f;

    [FoldoutGroup("Animation")]
    public AnimationCurve moveCurve;
    [Title("Moving", null, TitleAlignments.Left, true, true)]
    [FoldoutGroup("Animation")]
    public float moveTime = 1f;
    [FoldoutGroup("Animation")]
    public Anims.Modes moveMode = Anims.Modes.EaseInOut;

    bool faceUp;

    [Title("Flipping", null, TitleAlignments.Left, true, true)]
    [FoldoutGroup("Animation")]
    public float flipHeightScale = 1.5f;
    [FoldoutGroup("Animation")]
    public float flipSpeed = 0.25f;
    [FoldoutGroup("Animation")]
    public Anims.Modes flipMode = Anims.Modes.EaseOut;

    public float flipHeight = 50;

    // Use this for initialization
    void Awake()
    {
        mTransform = transform;
        faceUp = true;
        targetAng = 0;
        frontParent = front.gameObject;
        backParent = back.gameObject;
    }

    public void setSprite(Sprite newSprite)
    {
        front.sprite = newSprite;
    }

    /// <summary>
    /// Picks the side that faces the camera from the sign of the dot product between the front
    /// image's forward axis and the vector from it to camTransform. A negative dot shows the front,
    /// and anything else shows the back. Returns true only when it actually swapped the two
    /// objects.
    /// </summary>
    bool setVisibleSide()
    {
        Vector3 toFrontFace = camTransform.position - front.transform.position;
        float dot = Vector3.Dot(toFrontFace, front.transform.forward);
        if (dot < 0)
        {
            if (!frontParent.activeSelf)
            {
                frontParent.Activate();
                backParent.Deactivate();
                return true;
            }
        }
        else
        {
            if (frontParent.activeSelf)
            {
                frontParent.Deactivate();
                backParent.Activate();
                return true;
            }
        }
        return false;
    }

    public void flipFace(bool newFaceUp, bool animated)
    {
        // A request that matches the current side does nothing, so a flip that is already running
        // is not restarted.
        if (newFaceUp == faceUp)
        {
            return;
        }
        faceUp = newFaceUp;
        if (animated)
        {
            float startAng;
            float endAng;

            float posMax = flipHeight;
            float angSpin = 180;
            if (faceUp)
            {
                startAng = angSpin;
                endAng = 0;
            }
            else
            {
                startAng = 0;
                endAng = angSpin;
            }
            // Each step lerps the y angle from startAng to endAng and lifts the card along local z
            // by half of |sin(angle)| times flipHeight. With flipHeight 50 the lift is 0 at 0° and
            // 180° and peaks at 25 at 90°. Sides are chosen again on every step, so the back
            // appears once the face has turned past the camera.
            StartCoroutine(Anims.interp(flipSpeed, 0f, flipMode, delegate (float pct)
            {
                float ang = Mathf.Lerp(startAng, endAng, pct);
                flipTransform.localEulerAngles = ang * Vector3.up;
                Vector3 localScale = mTransform.localPosition;
                localScale.z = 0.5f * Mathf.Abs(Mathf.Sin(ang * Mathf.Deg2Rad) * posMax);
                mTransform.localPosition = localScale;
                setVisibleSide();
            }));
        }
        else
        {
            flipTransform.localEulerAngles = faceUp ? Vector3.zero : new Vector3(0, 180, 0);
            frontParent.SetActive(faceUp);
            backParent.SetActive(!faceUp);
        }
    }

    public void setTargetAngle(float newAng, bool animated)
    {
        targetAng = newAng;
        // Zeroing the velocity stops the speed of an earlier turn from carrying into the new one.
        angVel = 0;
        if (!animated)
        {
            spinTransform.localEulerAngles = new Vector3(0, 0, targetAng);
        }
    }

    void updateAngle()
    {
        Vector3 euler = spinTransform.localEulerAngles;
        // SmoothDampAngle takes the shortest way round, so turning from 10 to a target of 350
        // passes through 0 rather than back through 180.
        float z = Mathf.SmoothDampAngle(euler.z, targetAng, ref angVel, angleSmoothTime);
        euler.z = z;

        spinTransform.localEulerAngles = euler;
    }

    public void setTargetPos(Vector3 pos, bool animated)
    {
        if (animated)
        {
            Vector3 startPos = mTransform.position;
            // startPos is captured when the call is made. interp supplies linear timing and getPct
            // reshapes it with moveMode and moveCurve. Because LerpUnclamped is used, the card
            // overshoots pos whenever the eased value leaves the 0..1 range.
            StartCoroutine(Anims.interp(moveTime, 0f, Anims.Modes.Linear, delegate (float linearPct)
            {
                float pct = Anims.getPct(linearPct, 1f, moveMode, moveCurve);
                mTransform.position = Vector3.LerpUnclamped(startPos, pos, pct);
            }));
        }
        else
        {
            mTransform.position = pos;
        }
    }

    // Update is called once per frame
    void Update()
    {
        updateAngle();
    }
}
