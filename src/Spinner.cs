using UnityEngine;

public class Spinner : MonoBehaviour
{
    public Vector3 spin;

    // Update is called once per frame
    void Update()
    {
        var delta = spin*Time.deltaTime;
        var euler = transform.eulerAngles;
        // Reading and writing Euler angles lets values wrap to 0..360; spin is degrees per second
        // per axis.
        transform.eulerAngles = euler + delta;
    }
}
