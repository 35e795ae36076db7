/*
 * Holds the build-wide settings in a single Unity asset: a splash screen config and a Major,
 * Minor, Build version for each game, the Skillz switch and environment, and which game the build
 * is for. The first time Instance is read, it finds the first such asset under any Resources
 * folder and caches it. Every caller therefore shares the same object, and edits made through
 * setVersion change that shared asset. getVersion, setVersion and getSplashScreenConfig each use a
 * switch to map an AppModel.GameConfig value to its own field, so a new game needs a field plus a
 * case in each switch.
 */
using System;
using Sirenix.OdinInspector;
using SkillzSDK;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Lets a designer create the asset from the editor's Create menu under Tether; Instance only finds
/// it once it sits in a Resources folder.
/// </summary>
[CreateAssetMenu(fileName = "New Config", menuName = "Tether/New Build Config")]
public class TetherBuildConfig : ScriptableObject
{
    /// <summary>
    /// Cache for Instance; it stays null, and the search reruns on each read, until an asset is
    /// found.
    /// </summary>
    private static TetherBuildConfig _instance;
    
    /// <summary>
    /// One field per game; only these are shown in the Inspector, while the hidden ones below keep
    /// any value already serialized and are still returned by getSplashScreenConfig.
    /// </summary>
    [Header("Splash Screens")]
    public SplashScreenConfig splashConfig21Blitz;
    public SplashScreenConfig splashConfigFreecell;
    public SplashScreenConfig splashConfigGolfSolitaire;
    public SplashScreenConfig splashConfigKlondike;
    public SplashScreenConfig splashConfigPyramid;
    public SplashScreenConfig splashConfigSpider;
    public SplashScreenConfig splashConfigPoker;
    public SplashScreenConfig splashConfigCribbage;
    /// <summary>
    /// Hidden from the Inspector, so these can only be set in the serialized asset or from code.
    /// </summary>
    [HideInInspector] public SplashScreenConfig splashConfigBasketball;
    [HideInInspector] public SplashScreenConfig splashConfigBubble;
    [HideInInspector] public SplashScreenConfig splashConfigCubeCube;
    [HideInInspector] public SplashScreenConfig splashConfigGolf;
    [HideInInspector] public SplashScreenConfig splashConfigPipe;
    [HideInInspector] public SplashScreenConfig splashConfigQuestion;
    [HideInInspector] public SplashScreenConfig splashConfigThreeSquare;
    [HideInInspector] public SplashScreenConfig splashConfigWord;
    [HideInInspector] public SplashScreenConfig splashConfigWordRace;
    [HideInInspector] public SplashScreenConfig splashConfigBackgammon;
    [HideInInspector] public SplashScreenConfig splashConfigMatchGame;

    
    /// <summary>
    /// Build switches read from the shared asset; a new asset starts with Skillz on, the Production
    /// environment and Poker as the active game.
    /// </summary>
    public bool SkillzEnabled = true;
    public SkillzSDK.Environment SkillzEnvironment = SkillzSDK.Environment.Production;

    public AppModel.GameConfig ActiveConfig = AppModel.GameConfig.Poker;
    
    /// <summary>
    /// Each Vector3Int packs a version as x = Major, y = Minor, z = Build, so versionPoker's
    /// default (1, 4, 34) reads as 1.4.34.
    /// </summary>
    [Header("App versions: Major, Minor, Build")]
    public Vector3Int version21Blitz = new Vector3Int(1, 6, 37);
    public Vector3Int versionFreecell = new Vector3Int(1, 20, 48);
    public Vector3Int versionKlondike = new Vector3Int(1, 18, 65);
    public Vector3Int versionGolfSolitaire = new Vector3Int(1, 7, 27);
    public Vector3Int versionPoker = new Vector3Int(1, 4, 34);
    public Vector3Int versionPyramid = new Vector3Int(1, 17, 47);
    public Vector3Int versionSpider = new Vector3Int(1, 20, 44);
    public Vector3Int versionCribbage = new Vector3Int(1, 0, 1);
    public Vector3Int versionBackgammon = new Vector3Int(1, 0, 1);
    public Vector3Int versionMatchGame = new Vector3Int(1, 0, 1);
    
    /// <summary>
    /// Hidden versions are still read and written by getVersion and setVersion.
    /// </summary>
    [HideInInspector] public Vector3Int versionBasketball = new Vector3Int(1, 1, 36);
    [HideInInspector] public Vector3Int versionBubble = new Vector3Int(1, 15, 62);
    [HideInInspector] public Vector3Int versionCubeCube = new Vector3Int(1, 16, 79);
    [HideInInspector] public Vector3Int versionGolf = new Vector3Int(1, 8, 38);
    [HideInInspector] public Vector3Int versionPipe = new Vector3Int(1, 11, 50);
    [HideInInspector] public Vector3Int versionQuestion = new Vector3Int(1, 23, 91);
    [HideInInspector] public Vector3Int versionThreeSquare = new Vector3Int(1, 8, 25);
    [HideInInspector] public Vector3Int versionWord = new Vector3Int(1, 11, 60);
    [HideInInspector] public Vector3Int versionWordRace = new Vector3Int(1, 7, 35);

    
    public static TetherBuildConfig Instance
    {
        get
        {
            // The Unity null test also treats a destroyed asset as missing, so the cache is
            // refilled rather than a dead object being returned.
            if (!_instance)
            {
                // An empty path searches every Resources folder; if more than one config exists,
                // whichever comes first in the returned array wins, so which one is used depends
                // on load order.
                var configs = Resources.LoadAll<TetherBuildConfig>(string.Empty);
                if(configs.Length > 0)
                    _instance = configs[0];
            }
            // Can be null when no config asset exists in any Resources folder, so callers reading
            // fields straight off Instance must allow for that.
            return _instance;
        }
    }

    /// <summary>
    /// Returns the version stored for a game; WordMatch maps to versionWordRace and ThreeSQ to
    /// versionThreeSquare, so field names do not always match enum names.
    /// </summary>
    public Vector3Int getVersion(AppModel.GameConfig which)
    {
        switch (which)
        {
            case AppModel.GameConfig.Backgammon:
                return versionBackgammon;
            case AppModel.GameConfig.Basketball:
                return versionBasketball;
            case AppModel.GameConfig.Blitz21:
                return version21Blitz;
            case AppModel.GameConfig.Bubble:
                return versionBubble;
            case AppModel.GameConfig.Cribbage:
                return versionCribbage;
            case AppModel.GameConfig.CubeCube:
                return versionCubeCube;
            case AppModel.GameConfig.Freecell:
                return versionFreecell;
            case AppModel.GameConfig.Golf:
                return versionGolf;
            case AppModel.GameConfig.GolfSolitaire:
                return versionGolfSolitaire;
            case AppModel.GameConfig.Klondike:
                return versionKlondike;
            case AppModel.GameConfig.MatchGame:
                return versionMatchGame;
            case AppModel.GameConfig.Pipe:
                return versionPipe;
            case AppModel.GameConfig.Poker:
                return versionPoker;
            case AppModel.GameConfig.Pyramid:
                return versionPyramid;
            case AppModel.GameConfig.Question:
                return versionQuestion;
            case AppModel.GameConfig.Spider:
                return versionSpider;
            case AppModel.GameConfig.ThreeSQ:
                return versionThreeSquare;
            case AppModel.GameConfig.Word:
                return versionWord;
            case AppModel.GameConfig.WordMatch:
                return versionWordRace;
            // Any game without a case gets (0, 0, 0), which reads as version 0.0.0 rather than
            // raising an error.
            default:
                return Vector3Int.zero;
        }
    }
    
    /// <summary>
    /// Overwrites the version field for a game on this asset, with the same WordMatch and ThreeSQ
    /// field mapping as getVersion.
    /// </summary>
    public void setVersion(AppModel.GameConfig which, Vector3Int vers)
    {
        switch (which)
        {
            case AppModel.GameConfig.Backgammon:
                versionBackgammon = vers;
                break;
            case AppModel.GameConfig.Basketball:
                versionBasketball = vers;
                break;
            case AppModel.GameConfig.Blitz21:
                version21Blitz = vers;
                break;
            case AppModel.GameConfig.Bubble:
                versionBubble = vers;
                break;
            case AppModel.GameConfig.Cribbage:
                versionCribbage = vers;
                break;
            case AppModel.GameConfig.CubeCube:
                versionCubeCube = vers;
                break;
            case AppModel.GameConfig.Freecell:
                versionFreecell = vers;
                break;
            case AppModel.GameConfig.Golf:
                versionGolf = vers;
                break;
            case AppModel.GameConfig.GolfSolitaire:
                versionGolfSolitaire = vers;
                break;
            case AppModel.GameConfig.Klondike:
                versionKlondike = vers;
                break;
            case AppModel.GameConfig.MatchGame:
                versionMatchGame = vers;
                break;
            case AppModel.GameConfig.Pipe:
                versionPipe = vers;
                break;
            case AppModel.GameConfig.Poker:
                versionPoker = vers;
                break;
            case AppModel.GameConfig.Pyramid:
                versionPyramid = vers;
                break;
            case AppModel.GameConfig.Question:
                versionQuestion = vers;
                break;
            case AppModel.GameConfig.Spider:
                versionSpider = vers;
                break;
            case AppModel.GameConfig.ThreeSQ:
                versionThreeSquare = vers;
                break;
            case AppModel.GameConfig.Word:
                versionWord = vers;
                break;
            case AppModel.GameConfig.WordMatch:
                versionWordRace = vers;
                break;
            // A game without a case is ignored, leaving every field unchanged.
            default:
                break;
        }
    }
    
    /// <summary>
    /// Returns the splash config for a game, including the ones hidden from the Inspector, with the
    /// same enum-to-field naming as getVersion.
    /// </summary>
    public SplashScreenConfig getSplashScreenConfig(AppModel.GameConfig which)
    {
        switch (which)
        {
            case AppModel.GameConfig.Backgammon:
                return splashConfigBackgammon;
            case AppModel.GameConfig.Blitz21:
                return splashConfig21Blitz;
            case AppModel.GameConfig.Freecell:
                return splashConfigFreecell;
            case AppModel.GameConfig.GolfSolitaire:
                return splashConfigGolfSolitaire;
            case AppModel.GameConfig.Klondike:
                return splashConfigKlondike;
            case AppModel.GameConfig.MatchGame:
                return splashConfigMatchGame;
            case AppModel.GameConfig.Poker:
                return splashConfigPoker;
            case AppModel.GameConfig.Pyramid:
                return splashConfigPyramid;
            case AppModel.GameConfig.Spider:
                return splashConfigSpider;
            case AppModel.GameConfig.Cribbage:
                return splashConfigCribbage;
            case AppModel.GameConfig.Basketball:
                return splashConfigBasketball;
            case AppModel.GameConfig.Bubble:
                return splashConfigBubble;
            case AppModel.GameConfig.CubeCube:
                return splashConfigCubeCube;
            case AppModel.GameConfig.Golf:
                return splashConfigGolf;
            case AppModel.GameConfig.Pipe:
                return splashConfigPipe;
            case AppModel.GameConfig.Question:
                return splashConfigQuestion;
            case AppModel.GameConfig.ThreeSQ:
                return splashConfigThreeSquare;
            case AppModel.GameConfig.Word:
                return splashConfigWord;
            case AppModel.GameConfig.WordMatch:
                return splashConfigWordRace;
            // Unmapped games get null, so callers must check before using the result.
            default:
                return null;
        }
    }
}
