/*
 * Keeps one instance alive across scene loads and sets up shared services on it. A later copy
 * brings the transition view forward on its own popupCanvas, then destroys itself. Start adds a
 * DeviceMonitor configured from the two inspector fields, iOS haptics, and the transition view.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class SingletonManager : MonoBehaviour
{
    static SingletonManager instance = null;

    [FoldoutGroup("Refs")]
    public Canvas popupCanvas;

    [FoldoutGroup("Prefabs")]
    public TransitionView transitionViewPerfab;

    public float deviceMonitorUpdateDelay = 0.2f;
    public bool deviceMonitorAlwaysOn = true;

    void Awake()
    {
        // The first instance to wake claims the static slot; every later one takes the else
        // branch.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {       
            InitializeTransitionView(popupCanvas);
            Destroy(this.gameObject);
            return;
        }
    }

    // Start is called once
    void Start()
    {
        DeviceMonitor dm = this.gameObject.AddComponent<DeviceMonitor>();
        dm.updateDelay = deviceMonitorUpdateDelay;
        dm.alwaysOn = deviceMonitorAlwaysOn;

        // initialize iOS haptics
        this.gameObject.AddComponent<iOSHapticController>();

        //initialize transition view
        InitializeTransitionView(popupCanvas);
    }

    /// <summary>
    /// Initialize the transition view
    /// </summary>
    /// <param name="popupCanvas"></param>
    private void InitializeTransitionView(Canvas popupCanvas)
    {
        // Passing true also finds inactive views, so a hidden one is reused rather than
        // duplicated; moving it to last sibling draws it above the canvas's other children.
        TransitionView transition = popupCanvas.transform.GetComponentInChildren<TransitionView>(true);
        if(transition != null)
        {
            //set as active and bring to front
            transition.gameObject.SetActive(true);
            transition.transform.SetAsLastSibling();
        }
        else
        {
            //create it and bring to front.
            transition = GameObject.Instantiate(transitionViewPerfab, Vector3.zero, Quaternion.identity, popupCanvas.transform);
            transition.transform.SetAsLastSibling();
        }
    }
}
