using UnityEngine;

public class Pulser : MonoBehaviour
{
    public Vector3 scaleMin;
    public Vector3 scaleMax;
    public float speed = 1.0f;
    // Update is called once per frame
    void Update()
    {
        // Sine's -1 to 1 is mapped to 0 to 1, so scale swings between scaleMin and scaleMax.
        float t = 0.5f + 0.5f * Mathf.Sin(Time.timeSinceLevelLoad*speed);
        transform.localScale = Vector3.LerpUnclamped(scaleMin, scaleMax, t);
    }
}
