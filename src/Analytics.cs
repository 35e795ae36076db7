/*
 * Sends named events with optional key-value properties to both the Amplitude SDK and Unity
 * Analytics through static track overloads. A one-time Init, run lazily by the first track call,
 * picks the Amplitude init key string from AppModel.ActiveConfig. Static flags shared by all
 * overloads decide whether tracking runs, whether Init has already happened and whether a platform
 * entry is added. The instance singleton keeps no state of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class Analytics
{
    /// <summary>
    /// Becomes true once Amplitude.init has run, and stops Init from running the SDK setup a second
    /// time.
    /// </summary>
    static bool trackingInitiated = false;
    static bool trackingEnabled = true;
    static string trackingPlatform = "debug";
    /// <summary>
    /// Defaults to false; when true, each track call adds a "platform" entry holding
    /// trackingPlatform.
    /// </summary>
    static bool trackPlatform;

    static Analytics instance;

    public Analytics()
    {
    }

    public static Analytics Instance
    {
        get
        {
            return instance != null ? instance : (instance = new Analytics());
        }
    }

    public static void Init()
    {
        // Returns early, so repeated calls don't reinitialize the SDK.
        if (trackingInitiated) return;

        var Amplitude = global::Amplitude.Instance;
        Amplitude.logging = false;

        // Init overwrites both values whatever they were before, so the branch below always runs
        // and trackingPlatform is replaced.
        trackingEnabled = true;
        trackingPlatform = "Android";

        if (trackingEnabled)
        {
            // Each config picks its own key string. ThreeSQ and TwoSQ share one, and Klondike
            // shares the default branch, so any config not listed here gets that key too.
            switch (AppModel.ActiveConfig)
            {
                case AppModel.GameConfig.All:
                    Amplitude.init ("AMPLITUDE_API_KEY_ALL");
                    break;

                case AppModel.GameConfig.Pyramid:
                    Amplitude.init ("AMPLITUDE_API_KEY_PYRAMID");
                    break;

                case AppModel.GameConfig.Spider:
                    Amplitude.init ("AMPLITUDE_API_KEY_SPIDER");
                    break;

                case AppModel.GameConfig.Freecell:
                    Amplitude.init ("AMPLITUDE_API_KEY_FREECELL");
                    break;

                case AppModel.GameConfig.Question:
                    Amplitude.init ("AMPLITUDE_API_KEY_QUESTION");
                    break;

                case AppModel.GameConfig.ThreeSQ:
                    Amplitude.init ("AMPLITUDE_API_KEY_SQ");
                    break;

                case AppModel.GameConfig.TwoSQ:
                    Amplitude.init ("AMPLITUDE_API_KEY_SQ");
                    break;

                case AppModel.GameConfig.Bubble:
                    Amplitude.init ("AMPLITUDE_API_KEY_BUBBLE");
                    break;

                case AppModel.GameConfig.CubeCube:
                    Amplitude.init ("AMPLITUDE_API_KEY_CUBECUBE");
                    break;

                case AppModel.GameConfig.CubeArena:
                    Amplitude.init ("AMPLITUDE_API_KEY_CUBEARENA");
                    break;

                case AppModel.GameConfig.Word:
                    Amplitude.init ("AMPLITUDE_API_KEY_WORD");
                    break;

                case AppModel.GameConfig.WordMatch:
                    Amplitude.init ("AMPLITUDE_API_KEY_WORDMATCH");
                    break;

                case AppModel.GameConfig.Golf:
                    Amplitude.init ("AMPLITUDE_API_KEY_GOLF");
                    break;

                case AppModel.GameConfig.Pipe:
                    Amplitude.init ("AMPLITUDE_API_KEY_PIPE");
                    break;

                case AppModel.GameConfig.GolfSolitaire:
                    Amplitude.init ("AMPLITUDE_API_KEY_GOLFSOLITAIRE");
                    break;

                case AppModel.GameConfig.TriPeaks:
                    Amplitude.init ("AMPLITUDE_API_KEY_TRIPEAKS");
                    break;
                    
                case AppModel.GameConfig.Blitz21:
                    Amplitude.init ("AMPLITUDE_API_KEY_BLITZ21");
                    break;

                case AppModel.GameConfig.Poker:
                    Amplitude.init ("AMPLITUDE_API_KEY_POKER");
                    break;

                case AppModel.GameConfig.Cribbage:
                    Amplitude.init ("AMPLITUDE_API_KEY_CRIBBAGE");
                    break;

                case AppModel.GameConfig.Klondike:
                default:
                    Amplitude.init ("AMPLITUDE_API_KEY_KLONDIKE");
                    break;

            }
            // Set after the switch, so if init throws, the flag stays false and the next track
            // call runs Init again.
            trackingInitiated = true;
        }
    }

    /// <summary>
    /// Sends an event with no properties except the optional platform entry; both services receive
    /// the same dictionary object.
    /// </summary>
    public static void track(string evt)
    {
        if (!Analytics.trackingEnabled)
            return;

        // Because of this lazy call, callers need not run Init first; the first track from any
        // overload does it.
        if (!Analytics.trackingInitiated)
            Analytics.Init();

        var dict = new Dictionary<string, object>();

        if (Analytics.trackPlatform)
            dict.Add("platform", Analytics.trackingPlatform);

        global::Amplitude.Instance.logEvent(evt, dict);

        global::UnityEngine.Analytics.Analytics.CustomEvent(evt, dict);
    }

    /// <summary>
    /// Adds platform directly to the caller's dictionary, so the caller sees the extra key
    /// afterwards. Dictionary.Add throws ArgumentException if props already holds a "platform" key.
    /// </summary>
    public static void track(string evt, Dictionary<string, object> props)
    {
        if (!Analytics.trackingEnabled)
            return;

        if (!Analytics.trackingInitiated)
            Analytics.Init();

        if (Analytics.trackPlatform)
            props.Add("platform", Analytics.trackingPlatform);

        global::Amplitude.Instance.logEvent(evt, props);

        global::UnityEngine.Analytics.Analytics.CustomEvent(evt, props);
    }

    /// <summary>
    /// Example: track("win", "moves", 42) sends {moves: 42}, plus platform when trackPlatform is
    /// set.
    /// </summary>
    public static void track(string evt, string label, object val)
    {
        if (!Analytics.trackingEnabled)
            return;

        if (!Analytics.trackingInitiated)
            Analytics.Init();

        var dict = new Dictionary<string, object>();

        if (Analytics.trackPlatform)
            dict.Add("platform", Analytics.trackingPlatform);

        // Add throws if label is null or, when trackPlatform is on, equals "platform"; nothing is
        // sent in that case.
        dict.Add(label, val);

        global::Amplitude.Instance.logEvent(evt, dict);

        global::UnityEngine.Analytics.Analytics.CustomEvent(evt, dict);
    }

    public static void track(string evt, string label1, object val1, string label2, object val2)
    {
        if (!Analytics.trackingEnabled)
            return;

        if (!Analytics.trackingInitiated)
            Analytics.Init();

        var dict = new Dictionary<string, object>();

        if (Analytics.trackPlatform)
            dict.Add("platform", Analytics.trackingPlatform);

        // Equal labels make the second Add throw ArgumentException before either service receives
        // the event.
        dict.Add(label1, val1);
        dict.Add(label2, val2);

        global::Amplitude.Instance.logEvent(evt, dict);

        global::UnityEngine.Analytics.Analytics.CustomEvent(evt, dict);
    }

    /// <summary>
    /// Same flow with three pairs; all labels must be distinct and non-null, or Add throws and the
    /// event is dropped.
    /// </summary>
    public static void track(string evt, string label1, object val1, string label2, object val2, string label3, object val3)
    {
        if (!Analytics.trackingEnabled)
            return;

        if (!Analytics.trackingInitiated)
            Analytics.Init();

        var dict = new Dictionary<string, object>();

        if (Analytics.trackPlatform)
            dict.Add("platform", Analytics.trackingPlatform);

        dict.Add(label1, val1);
        dict.Add(label2, val2);
        dict.Add(label3, val3);

        global::Amplitude.Instance.logEvent(evt, dict);

        global::UnityEngine.Analytics.Analytics.CustomEvent(evt, dict);
    }
}
