using UnityEngine;

public class Pulser : MonoBehaviour
{
    public Vector3 scaleMin;
    public Vector3 scaleMax;
    public float speed = 1.0f;
    // Update is called once per frame
    void Update()
    {
        // Sine ranges -1 to 1 and the lerp is unclamped, so scale swings past scaleMin to scaleMin
        // minus (scaleMax minus scaleMin), not between the two.
        float t = Mathf.Sin(Time.timeSinceLevelLoad*speed);
        transform.localScale = Vector3.LerpUnclamped(scaleMin, scaleMax, t);
    }
}
