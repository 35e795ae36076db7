/*
 * Maps each game configuration to its per-game build and runtime settings: a numeric game id,
 * store and social app ids, bundle and merchant identifiers, entitlement file names, titles,
 * icons, launch colours, orientation and scene names. The static properties read the current game
 * from TetherBuildConfig.Instance on every access and use that value. The lookup methods take the
 * configuration as a parameter, so they answer for any game, not just the active one. Each lookup
 * is a switch, and any member a switch does not list gets that switch's default. A lazily created
 * singleton instance also offers a check that a parsed JSON dictionary holds an apiData key.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class which contains all configrations and App properties
/// </summary>
public class AppModel
{
    #region Enums

    /// <summary>
    /// Members without an explicit value are numbered from zero in declaration order (Klondike 0,
    /// Spider 1, and so on to MatchGame 24), while Unset is pinned to -1; inserting or moving a
    /// member shifts the integer value of every member after it. No switch in this class lists
    /// every member, so each member falls back to that switch's default wherever it is not listed.
    /// </summary>
    public enum GameConfig
    {
        Klondike,
        Spider,
        Pyramid,
        Freecell,
        CubeCube,
        CubeArena,
        Question,
        ThreeSQ,
        TwoSQ,
        Bubble,
        Word,
        /// <summary>
        /// All sits between real games in the numbering; HomeScene is the only switch that lists
        /// it, and every other lookup treats it as unlisted and returns its default.
        /// </summary>
        All,
        WordMatch,
        Golf,
        Pipe,
        GolfSolitaire,
        TriPeaks,
        Blitz21,
        Basketball,
        Football,
        Gunswinger,
        Poker,
        Backgammon,
        Cribbage,
        MatchGame,
        /// <summary>
        /// No switch lists Unset, so every lookup returns its default for it: GameID gives the
        /// Klondike number, gameSceneForMode gives the Klondike scene, AppTitle gives "Other" and
        /// FacebookAppID gives an empty string.
        /// </summary>
        Unset = -1
    }

    #endregion Enums

    #region public variables

    /// <summary>
    /// Nothing is cached here. Every read goes back to TetherBuildConfig.Instance, so GameID,
    /// HomeScene, TrainingGameScene, TrainingHubScene, GameScene and HelpScene all pick up the
    /// configuration that is current at the moment they are read.
    /// </summary>
    public static GameConfig ActiveConfig
    {
        get { return TetherBuildConfig.Instance.ActiveConfig; }
    }

    /// <summary>
    /// Forwards the flag from TetherBuildConfig.Instance on each read, with no local copy.
    /// </summary>
    public static bool SkillzEnabled
    {
        get { return TetherBuildConfig.Instance.SkillzEnabled; }
    }

    /// <summary>
    /// Forwards the SkillzSDK environment value from TetherBuildConfig.Instance unchanged on each
    /// read.
    /// </summary>
    public static SkillzSDK.Environment SkillzEnvironment
    {
        get { return TetherBuildConfig.Instance.SkillzEnvironment; }
    }

    /// <summary>
    /// Returns a fixed integer for the active configuration. All, Gunswinger and Unset are not
    /// listed, so they take the default, which is the same number as Klondike. TwoSQ is listed here
    /// even though it is missing from several other lookups.
    /// </summary>
    public static int GameID
    {
        get
        {
            // Switches on ActiveConfig rather than taking a parameter, so the result changes
            // whenever the build config's active game changes.
            switch (ActiveConfig)
            {
                case GameConfig.Spider:
                    return 1853;
                case GameConfig.Pyramid:
                    return 1877;
                case GameConfig.Freecell:
                    return 1917;
                case GameConfig.CubeCube:
                    return 1894;
                case GameConfig.Question:
                    return 1579;
                case GameConfig.Klondike:
                    return 1801;
                case GameConfig.ThreeSQ:
                    return 1964;
                case GameConfig.TwoSQ:
                    return 1987;
                case GameConfig.Bubble:
                    return 2026;
                case GameConfig.Word:
                    return 2306;
                case GameConfig.WordMatch:
                    return 2763;
                case GameConfig.Golf:
                    return 3060;
                case GameConfig.CubeArena:
                    return 2461;
                case GameConfig.Pipe:
                    return 3396;
                case GameConfig.GolfSolitaire:
                    return 3888;
                case GameConfig.TriPeaks:
                    return 3889;
                case GameConfig.Blitz21:
                    return 4428;
                case GameConfig.Basketball:
                    return 4721;
                case GameConfig.Football:
                    // Football is the only case in this table that yields 0.
                    return 0;
                case GameConfig.Poker:
                    return 4615;
                case GameConfig.Backgammon:
                    return 5384;
                case GameConfig.Cribbage:
                    return 5434;
                case GameConfig.MatchGame:
                    // MatchGame returns the same number as TriPeaks, so GameID alone cannot tell
                    // these two configurations apart.
                    return 3889;
                // Reached by All, Gunswinger and Unset, each of which gets the same value as
                // Klondike.
                default:
                    return 1801;
            }
        }
    }

    /// <summary>
    /// Returns a fixed store id string per configuration. TwoSQ, All and Unset are not listed and
    /// get the default string. AppTrackingLink appends this result directly to a link, so each
    /// value must be the bare id with no prefix.
    /// </summary>
    public static string AppID(GameConfig config, bool iOS = true)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "YOUR_APP_STORE_ID_KLONDIKE";
            case GameConfig.Spider:
                return "YOUR_APP_STORE_ID_SPIDER";
            case GameConfig.Pyramid:
                return "YOUR_APP_STORE_ID_PYRAMID";
            case GameConfig.Freecell:
                return "YOUR_APP_STORE_ID_FREECELL";
            case GameConfig.CubeCube:
                return "YOUR_APP_STORE_ID_CUBECUBE";
            case GameConfig.CubeArena:
                return "YOUR_APP_STORE_ID_CUBEARENA";
            case GameConfig.Question:
                return "YOUR_APP_STORE_ID_QUESTION";
            case GameConfig.ThreeSQ:
                return "YOUR_APP_STORE_ID_THREESQ";
            case GameConfig.Bubble:
                return "YOUR_APP_STORE_ID_BUBBLE";
            case GameConfig.Word:
                return "YOUR_APP_STORE_ID_WORD";
            case GameConfig.WordMatch:
                return "YOUR_APP_STORE_ID_WORDMATCH";
            case GameConfig.Golf:
                return "YOUR_APP_STORE_ID_GOLF";
            case GameConfig.Pipe:
                return "YOUR_APP_STORE_ID_PIPE";
            case GameConfig.GolfSolitaire:
                return "YOUR_APP_STORE_ID_GOLFSOLITAIRE";
            case GameConfig.TriPeaks:
                return "YOUR_APP_STORE_ID_TRIPEAKS";
            case GameConfig.Blitz21:
                return "YOUR_APP_STORE_ID_BLITZ21";
            case GameConfig.Gunswinger:
                return "YOUR_APP_STORE_ID_GUNSWINGER";
            case GameConfig.Football:
                return "YOUR_APP_STORE_ID_FOOTBALL";
            case GameConfig.Basketball:
                return "YOUR_APP_STORE_ID_BASKETBALL";
            case GameConfig.Poker:
                return "YOUR_APP_STORE_ID_POKER";
            case GameConfig.Backgammon:
                return "YOUR_APP_STORE_ID_BACKGAMMON";
            case GameConfig.Cribbage:
                return "YOUR_APP_STORE_ID_CRIBBAGE";
            case GameConfig.MatchGame:
                return "YOUR_APP_STORE_ID_MATCHGAME";
            default:
                return "YOUR_APP_STORE_ID_DEFAULT";
        }
    }

    /// <summary>
    /// Returns a per-game social app id. Nine members have no case (CubeArena, TwoSQ, All,
    /// TriPeaks, Football, Gunswinger, Backgammon, MatchGame and Unset) and get string.Empty, so
    /// any code that uses the result must handle an empty id.
    /// </summary>
    public static string FacebookAppID(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "YOUR_FACEBOOK_APP_ID_KLONDIKE";
            case GameConfig.Spider:
                return "YOUR_FACEBOOK_APP_ID_SPIDER";
            case GameConfig.Pyramid:
                return "YOUR_FACEBOOK_APP_ID_PYRAMID";
            case GameConfig.Freecell:
                return "YOUR_FACEBOOK_APP_ID_FREECELL";
            case GameConfig.CubeCube:
                return "YOUR_FACEBOOK_APP_ID_CUBECUBE";
            case GameConfig.Question:
                return "YOUR_FACEBOOK_APP_ID_QUESTION";
            case GameConfig.ThreeSQ:
                return "YOUR_FACEBOOK_APP_ID_THREESQ";
            case GameConfig.Bubble:
                return "YOUR_FACEBOOK_APP_ID_BUBBLE";
            case GameConfig.Word:
                return "YOUR_FACEBOOK_APP_ID_WORD";
            case GameConfig.WordMatch:
                return "YOUR_FACEBOOK_APP_ID_WORDMATCH";
            case GameConfig.Golf:
                return "YOUR_FACEBOOK_APP_ID_GOLF";
            case GameConfig.Pipe:
                return "YOUR_FACEBOOK_APP_ID_PIPE";
            case GameConfig.GolfSolitaire:
                return "YOUR_FACEBOOK_APP_ID_GOLFSOLITAIRE";
            case GameConfig.Blitz21:
                return "YOUR_FACEBOOK_APP_ID_BLITZ21";
            case GameConfig.Basketball:
                return "YOUR_FACEBOOK_APP_ID_BASKETBALL";
            case GameConfig.Poker:
                return "YOUR_FACEBOOK_APP_ID_POKER";
            case GameConfig.Cribbage:
                return "YOUR_FACEBOOK_APP_ID_CRIBBAGE";
            // An empty string rather than a shared fallback id, unlike AppID and BundleID, which
            // return a catch-all value.
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Chooses between two tables of reverse-domain identifiers. Most games share the same final
    /// segments in both tables and differ only in the prefix, but Question and Poker also use
    /// different final segments. For example, BundleID(Question, RuntimePlatform.IPhonePlayer) is
    /// not Android, so it takes the second table and returns the Question-specific identifier from
    /// there.
    /// </summary>
    public static string BundleID(GameConfig config, RuntimePlatform platform)
    {
        // This is an exact equality test against Android only, so every other RuntimePlatform
        // value, including the editor platforms and iOS, uses the second table.
        if (platform == RuntimePlatform.Android)
        {
            switch (config)
            {
                case GameConfig.Klondike:
                    return "com.brightdeck.solitaire.klondike";
                case GameConfig.Spider:
                    return "com.brightdeck.solitaire.spider";
                case GameConfig.Pyramid:
                    return "com.brightdeck.solitaire.pyramid";
                case GameConfig.Freecell:
                    return "com.brightdeck.solitaire.freecell";
                case GameConfig.CubeCube:
                    return "com.brightdeck.cubecube";
                case GameConfig.CubeArena:
                    return "com.brightdeck.cubearena";
                case GameConfig.Question:
                    return "com.brightdeck.PicksixTrivia";
                case GameConfig.ThreeSQ:
                    return "com.brightdeck.threesq";
                case GameConfig.Bubble:
                    return "com.brightdeck.bubble";
                case GameConfig.Word:
                    return "com.brightdeck.word";
                case GameConfig.WordMatch:
                    return "com.brightdeck.wordmatch";
                case GameConfig.Golf:
                    return "com.brightdeck.golf";
                case GameConfig.Pipe:
                    return "com.brightdeck.pipe";
                case GameConfig.GolfSolitaire:
                    return "com.brightdeck.solitaire.golf";
                case GameConfig.TriPeaks:
                    return "com.brightdeck.solitaire.tripeaks";
                case GameConfig.Blitz21:
                    return "com.brightdeck.blitz21";
                case GameConfig.Gunswinger:
                    return "com.brightdeck.gunswinger";
                case GameConfig.Football:
                    return "com.brightdeck.football";
                case GameConfig.Basketball:
                    return "com.brightdeck.basketball";
                case GameConfig.Poker:
                    return "com.brightdeck.pokerblitz";
                case GameConfig.Backgammon:
                    return "com.brightdeck.backgammon";
                case GameConfig.Cribbage:
                    return "com.brightdeck.cribbage";
                case GameConfig.MatchGame:
                    return "com.brightdeck.match";
                // Reached on Android by TwoSQ, All and Unset, which share the catch-all solitaire
                // identifier.
                default:
                    return "com.brightdeck.solitaire.all";
            }
        }
        else
        {
            switch (config)
            {
                case GameConfig.Klondike:
                    return "com.garmedex.solitaire.klondike";
                case GameConfig.Spider:
                    return "com.garmedex.solitaire.spider";
                case GameConfig.Pyramid:
                    return "com.garmedex.solitaire.pyramid";
                case GameConfig.Freecell:
                    return "com.garmedex.solitaire.freecell";
                case GameConfig.CubeCube:
                    return "com.garmedex.cubecube";
                case GameConfig.CubeArena:
                    return "com.garmedex.cubearena";
                case GameConfig.Question:
                    return "com.garmedex.QuestionCube";
                case GameConfig.ThreeSQ:
                    return "com.garmedex.threesq";
                case GameConfig.Bubble:
                    return "com.garmedex.bubble";
                case GameConfig.Word:
                    return "com.garmedex.word";
                case GameConfig.WordMatch:
                    return "com.garmedex.wordmatch";
                case GameConfig.Golf:
                    return "com.garmedex.golf";
                case GameConfig.Pipe:
                    return "com.garmedex.pipe";
                case GameConfig.GolfSolitaire:
                    return "com.garmedex.solitaire.golf";
                case GameConfig.TriPeaks:
                    return "com.garmedex.solitaire.tripeaks";
                case GameConfig.Blitz21:
                    return "com.garmedex.blitz21";
                case GameConfig.Gunswinger:
                    return "com.garmedex.gunswinger";
                case GameConfig.Football:
                    return "com.garmedex.football";
                case GameConfig.Basketball:
                    return "com.garmedex.basketball";
                case GameConfig.Poker:
                    return "com.garmedex.brightdeckpoker";
                case GameConfig.Backgammon:
                    return "com.garmedex.backgammon";
                case GameConfig.Cribbage:
                    return "com.garmedex.cribbage";
                case GameConfig.MatchGame:
                    return "com.garmedex.match";
                // Reached on non-Android platforms by TwoSQ, All and Unset, which share that
                // table's catch-all identifier.
                default:
                    return "com.garmedex.solitaire.all";
            }
        }
    }

    /// <summary>
    /// Returns only a file name, with no directory. TwoSQ, All, Football, Gunswinger and Unset are
    /// not listed and get string.Empty.
    /// </summary>
    public static string EntitlementsFile(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "klondike.entitlements";
            case GameConfig.Spider:
                return "spider.entitlements";
            case GameConfig.Pyramid:
                return "pyramid.entitlements";
            case GameConfig.Freecell:
                return "freecell.entitlements";
            case GameConfig.CubeCube:
                return "cubecube.entitlements";
            case GameConfig.CubeArena:
                return "cubearena.entitlements";
            case GameConfig.Question:
                return "QuestionCube.entitlements";
            case GameConfig.ThreeSQ:
                return "threesq.entitlements";
            case GameConfig.Bubble:
                return "bubble.entitlements";
            case GameConfig.Word:
                return "word.entitlements";
            case GameConfig.WordMatch:
                return "wordmatch.entitlements";
            case GameConfig.Golf:
                return "golf.entitlements";
            case GameConfig.Pipe:
                return "pipe.entitlements";
            // GolfSolitaire returns the same file name as Golf, so both configurations use the
            // same entitlements file.
            case GameConfig.GolfSolitaire:
                return "golf.entitlements";
            case GameConfig.TriPeaks:
                return "tripeaks.entitlements";
            case GameConfig.Blitz21:
                return "blitz21.entitlements";
            case GameConfig.Basketball:
                return "basketball.entitlements";
            case GameConfig.Poker:
                return "pokerblitz.entitlements";
            case GameConfig.Backgammon:
                return "backgammon.entitlements";
            case GameConfig.Cribbage:
                return "cribbage.entitlements";
            case GameConfig.MatchGame:
                return "match.entitlements";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Most entries equal "merchant." followed by the Android BundleID for the same game. Question
    /// does not: its merchant id ends in a different segment from its Android bundle id. TwoSQ,
    /// All, Gunswinger, Football and Unset take the default, which is "merchant." plus the Android
    /// catch-all bundle id.
    /// </summary>
    public static string MerchantID(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "merchant.com.brightdeck.solitaire.klondike";
            case GameConfig.Spider:
                return "merchant.com.brightdeck.solitaire.spider";
            case GameConfig.Pyramid:
                return "merchant.com.brightdeck.solitaire.pyramid";
            case GameConfig.Freecell:
                return "merchant.com.brightdeck.solitaire.freecell";
            case GameConfig.CubeCube:
                return "merchant.com.brightdeck.cubecube";
            case GameConfig.CubeArena:
                return "merchant.com.brightdeck.cubearena";
            case GameConfig.Question:
                return "merchant.com.brightdeck.QuestionCube";
            case GameConfig.ThreeSQ:
                return "merchant.com.brightdeck.threesq";
            case GameConfig.Bubble:
                return "merchant.com.brightdeck.bubble";
            case GameConfig.Word:
                return "merchant.com.brightdeck.word";
            case GameConfig.WordMatch:
                return "merchant.com.brightdeck.wordmatch";
            case GameConfig.Golf:
                return "merchant.com.brightdeck.golf";
            case GameConfig.Pipe:
                return "merchant.com.brightdeck.pipe";
            case GameConfig.GolfSolitaire:
                return "merchant.com.brightdeck.solitaire.golf";
            case GameConfig.TriPeaks:
                return "merchant.com.brightdeck.solitaire.tripeaks";
            case GameConfig.Blitz21:
                return "merchant.com.brightdeck.blitz21";
            case GameConfig.Basketball:
                return "merchant.com.brightdeck.basketball";
            case GameConfig.Poker:
                return "merchant.com.brightdeck.pokerblitz";
            case GameConfig.Backgammon:
                return "merchant.com.brightdeck.backgammon";
            case GameConfig.Cribbage:
                return "merchant.com.brightdeck.cribbage";
            case GameConfig.MatchGame:
                return "merchant.com.brightdeck.match";
            default:
                return "merchant.com.brightdeck.solitaire.all";
        }
    }

    /// <summary>
    /// Only Golf and TriPeaks return true; every other member, including All and Unset, returns
    /// false. This matches HomeScene, which gives TriPeaks a landscape home scene.
    /// </summary>
    public static bool OrientationLandscape(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Golf:
            case GameConfig.TriPeaks:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Builds a link by appending the AppID result to a base path. On the iOS branch every
    /// configuration uses the same store path. On the other branch, configurations are grouped by
    /// family. For example, CubeArena with iOS false falls in the same group as CubeCube, so it
    /// gets that group's path followed by CubeArena's own AppID string. Unlisted games such as
    /// Blitz21, Poker and Cribbage fall through to the generic welcome path.
    /// </summary>
    public static string AppTrackingLink(GameConfig config, bool iOS = true)
    {
        if (iOS)
        {
            // AppID is called with its default iOS argument here.
            return "https://itunes.apple.com/us/app/id" + AppID(config);
        }
        else
        {
            switch (config)
            {
                case GameConfig.Klondike:
                case GameConfig.Spider:
                case GameConfig.Pyramid:
                case GameConfig.Freecell:
                case GameConfig.GolfSolitaire:
                case GameConfig.TriPeaks:
                    return "http://www.garmedex.example/welcome/solitaire?app=id" + AppID(config, false);
                case GameConfig.CubeCube:
                case GameConfig.CubeArena:
                    return "http://www.garmedex.example/welcome/cubecube?app=id" + AppID(config, false);
                case GameConfig.Question:
                    return "http://www.garmedex.example/welcome/questioncube?app=id" + AppID(config, false);
                case GameConfig.ThreeSQ:
                    return "http://www.garmedex.example/welcome/threesquare?app=id" + AppID(config, false);
                case GameConfig.Bubble:
                    return "http://www.garmedex.example/welcome/bubble?app=id" + AppID(config, false);
                case GameConfig.Word:
                    return "http://www.garmedex.example/welcome/word?app=id" + AppID(config, false);
                case GameConfig.WordMatch:
                    return "http://www.garmedex.example/welcome/race?app=id" + AppID(config, false);
                case GameConfig.Golf:
                    return "http://www.garmedex.example/welcome/golf?app=id" + AppID(config, false);
                case GameConfig.Pipe:
                    return "http://www.garmedex.example/welcome/pipe?app=id" + AppID(config, false);
                // Reached by every member not grouped above, including TwoSQ, Blitz21, Basketball,
                // Football, Gunswinger, Poker, Backgammon, Cribbage, MatchGame, All and Unset.
                default:
                    return "http://www.garmedex.example/welcome?app=id" + AppID(config, false);
            }
        }
    }

    /// <summary>
    /// Returns a short label per game. It lists the same twenty-four members as ProductName; All
    /// and Unset are the only ones that fall back to "Other". For some games the label differs from
    /// the product name, for example Basketball.
    /// </summary>
    public static string AppTitle(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "Klondike";
            case GameConfig.Spider:
                return "Spider";
            case GameConfig.Pyramid:
                return "Pyramid";
            case GameConfig.Freecell:
                return "Freecell";
            case GameConfig.CubeCube:
                return "CubeCube";
            case GameConfig.CubeArena:
                return "CubeArena";
            case GameConfig.Question:
                return "Question";
            case GameConfig.ThreeSQ:
                return "Threesquare";
            case GameConfig.TwoSQ:
                return "Twosquare";
            case GameConfig.Bubble:
                return "Bubble";
            case GameConfig.Word:
                return "Word";
            case GameConfig.WordMatch:
                return "WordMatch";
            case GameConfig.Golf:
                return "Golf";
            case GameConfig.Pipe:
                return "Pipe";
            case GameConfig.TriPeaks:
                return "TriPeaks";
            case GameConfig.GolfSolitaire:
                return "Golf Solitaire";
            case GameConfig.Gunswinger:
                return "Gunswinger";
            case GameConfig.Football:
                return "Football";
            case GameConfig.Basketball:
                return "Basketball";
            case GameConfig.Blitz21:
                return "Blitz";
            case GameConfig.Poker:
                return "Poker";
            case GameConfig.Backgammon:
                return "Backgammon";
            case GameConfig.Cribbage:
                return "Cribbage";
            case GameConfig.MatchGame:
                return "Match";
            default:
                return "Other";
        }
    }

    /// <summary>
    /// Returns the display name. For some games this is unrelated to the short title, for example
    /// Golf, WordMatch and Poker. All and Unset return "Other".
    /// </summary>
    public static string ProductName(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "Solitaire Cube";
            case GameConfig.Spider:
                return "Spider Solitaire Cube";
            case GameConfig.Pyramid:
                return "Pyramid Solitaire Cube";
            case GameConfig.Freecell:
                return "Freecell Solitaire Cube";
            case GameConfig.CubeCube:
                return "Cube Cube";
            case GameConfig.CubeArena:
                return "Cube Cube Arena";
            case GameConfig.Question:
                return "Question Cube";
            case GameConfig.ThreeSQ:
                return "Threesquare";
            case GameConfig.TwoSQ:
                return "Twosquare";
            case GameConfig.Bubble:
                return "Bubble Cube";
            case GameConfig.Word:
                return "Word Cube";
            case GameConfig.WordMatch:
                return "Word Race";
            case GameConfig.Golf:
                return "Mini Golf King";
            case GameConfig.Pipe:
                return "Pipe Cube";
            case GameConfig.TriPeaks:
                return "TriPeaks Solitaire";
            case GameConfig.GolfSolitaire:
                return "Golf Solitaire Cube";
            case GameConfig.Blitz21:
                return "Blitz";
            case GameConfig.Gunswinger:
                return "Gunswinger";
            case GameConfig.Football:
                return "Football";
            case GameConfig.Basketball:
                return "Moneyball";
            case GameConfig.Poker:
                return "Texas Solitaire";
            case GameConfig.Backgammon:
                return "Backgammon Blitz";
            case GameConfig.Cribbage:
                return "Cribbage Blitz";
            case GameConfig.MatchGame:
                return "Match Cube";
            default:
                return "Other";
        }
    }


    /// <summary>
    /// Returns asset paths with no file extension, all under Assets/Textures/AppIcon. TwoSQ reuses
    /// ThreeSQ's path. Gunswinger, Football, Basketball, Backgammon, MatchGame, All and Unset are
    /// not listed and take the default, which is the same path as CubeCube.
    /// </summary>
    public static string AppIcon(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.ThreeSQ:
                return "Assets/Textures/AppIcon/iTunesArtwork-3sqv10";
            case GameConfig.Bubble:
                return "Assets/Textures/AppIcon/iTunesArtwork-bubble";
            case GameConfig.CubeCube:
                return "Assets/Textures/AppIcon/iTunesArtwork-cube3";
            case GameConfig.Pipe:
                return "Assets/Textures/AppIcon/iTunesArtwork-pipe-cube-512";
            case GameConfig.Golf:
                return "Assets/Textures/AppIcon/golf-simple-icon-512";
            case GameConfig.Klondike:
                return "Assets/Textures/AppIcon/baseicon-kl";
            case GameConfig.Spider:
                return "Assets/Textures/AppIcon/baseicon-sp";
            case GameConfig.Pyramid:
                return "Assets/Textures/AppIcon/baseicon-py";
            case GameConfig.Freecell:
                return "Assets/Textures/AppIcon/baseicon-fc";
            case GameConfig.GolfSolitaire:
                return "Assets/Textures/AppIcon/baseicon-go";
            case GameConfig.TriPeaks:
                return "Assets/Textures/AppIcon/Seasonal/Spring/spring-kl";
            case GameConfig.Word:
                return "Assets/Textures/AppIcon/Seasonal/WordCube_Winter_1024";
            case GameConfig.WordMatch:
                return "Assets/Textures/AppIcon/Seasonal/WordRace_Winter_1024";
            case GameConfig.Question:
                return "Assets/Textures/AppIcon/Seasonal/QuestionCube_Winter_1024";
            case GameConfig.CubeArena:
                return "Assets/Textures/AppIcon/iTunesArtwork-cubeArena2";
            case GameConfig.TwoSQ:
                return "Assets/Textures/AppIcon/iTunesArtwork-3sqv10";
            case GameConfig.Blitz21:
                return "Assets/Textures/AppIcon/21Blitz-1024";
            case GameConfig.Poker:
                return "Assets/Textures/AppIcon/TetherPoker_ChipCards_02b";
            case GameConfig.Cribbage:
                return "Assets/Textures/AppIcon/CribbageSolitaireCube_1024";
            default:
                return "Assets/Textures/AppIcon/iTunesArtwork-cube3";
        }
    }

    /// <summary>
    /// Returns a colour-set name. Bubble and ThreeSQ share White; every member not listed returns
    /// Green.
    /// </summary>
    public static string LaunchImageSet(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.CubeCube:
                return "Purple";
            case GameConfig.Blitz21:
                return "Charcoal";
            case GameConfig.Golf:
                return "GrayGreen";
            case GameConfig.Bubble:
                return "White";
            case GameConfig.ThreeSQ:
                return "White";
            default:
                return "Green";
        }
    }

    /// <summary>
    /// Returns a per-game home scene name for ActiveConfig. All is listed here and nowhere else, so
    /// it gets its own free home scene.
    /// </summary>
    public static string HomeScene
    {
        get
        {
            switch (ActiveConfig)
            {
                case GameConfig.WordMatch:
                    return "homeSceneWordRace";
                case GameConfig.Word:
                    return "homeSceneWord-light";
                case GameConfig.Pipe:
                    return "homeScenePipe";
                case GameConfig.Golf:
                    return "homeSceneGolf";
                case GameConfig.CubeCube:
                    return "homeSceneCube";
                case GameConfig.All:
                    return "freeHomeScene";
                case GameConfig.TriPeaks:
                    return "homeScene-landscape";
                case GameConfig.Blitz21:
                    return "homeSceneBlitz";
                case GameConfig.Poker:
                    return "homeScenePoker";
                case GameConfig.Backgammon:
                    return "homeSceneBackgammon";
                case GameConfig.Cribbage:
                    return "homeSceneCribbage";
                // These four solitaire cases return the same name as the default branch, so other
                // unlisted modes (Spider-like or not) also land on that scene.
                case GameConfig.Klondike:
                case GameConfig.Spider:
                case GameConfig.Pyramid:
                case GameConfig.Freecell:
                    return "homeScene";
                default:
                    return "homeScene";
            }
        }
    }

    /// <summary>
    /// The switch has only a Pipe case and no default, so every other configuration leaves the
    /// switch and falls back to gameSceneForMode. For example, Poker resolves to its poker game
    /// scene, while CubeCube, which gameSceneForMode does not list, resolves to the Klondike
    /// solitaire scene.
    /// </summary>
    public static string TrainingGameScene
    {
        get
        {
            switch (ActiveConfig)
            {
                case GameConfig.Pipe:
                    return "pipeCubeTrainingGameScene";
            }

            //Use standard game scene if this mode does not have a tutorial
            return gameSceneForMode(ActiveConfig);
        }
    }

    /// <summary>
    /// Only Pipe has its own training hub; every other configuration leaves the switch and gets the
    /// same result as HomeScene for the active configuration.
    /// </summary>
    public static string TrainingHubScene
    {
        get
        {
            switch (ActiveConfig)
            {
                case GameConfig.Pipe:
                    return "homeScenePipeTraining";
            }

            //Use standard hub scene if this mode does not have a tutorial
            return HomeScene;
        }
    }

    /// <summary>
    /// Gives the same result as calling gameSceneForMode with ActiveConfig, read at the time of the
    /// call.
    /// </summary>
    public static string GameScene
    {
        get
        {
            return gameSceneForMode(ActiveConfig);
        }
    }

    /// <summary>
    /// Lists nine card modes. Every other member, including non-card games such as CubeCube, Golf,
    /// Word and Pipe, gets the Klondike scene through the default branch.
    /// </summary>
    public static string gameSceneForMode(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Klondike:
                return "solitaireScene";
            case GameConfig.Spider:
                return "spiderSolitaireScene";
            case GameConfig.Pyramid:
                return "pyramidSolitaireScene";
            case GameConfig.Freecell:
                return "freecellSolitaireScene";
            case GameConfig.TriPeaks:
                return "triPeaksSolitaireScene";
            case GameConfig.GolfSolitaire:
                return "golfSolitaireScene";
            case GameConfig.Blitz21:
                return "blitz21GameScene";
            case GameConfig.Poker:
                return "pokerGameScene";
            case GameConfig.Cribbage:
                return "cribbageGameScene";
            default:
                return "solitaireScene";
        }
    }

    /// <summary>
    /// Gives the same result as calling helpSceneForMode with ActiveConfig at the time of the read.
    /// </summary>
    public static string HelpScene
    {
        get
        {
            return helpSceneForMode(ActiveConfig);
        }
    }

    /// <summary>
    /// Pipe is the only mode with a help scene. Every other configuration leaves the switch and
    /// gets string.Empty, so any code that uses the result must check for an empty scene name
    /// before trying to load it.
    /// </summary>
    public static string helpSceneForMode(GameConfig config)
    {
        switch (config)
        {
            case GameConfig.Pipe:
                return "pipeCubeIntroScene";
        }
        // default return nothing
        return string.Empty;
    }
    #endregion public variables
    /// <summary>
    /// Holds the shared instance; it stays null until Instance is first read.
    /// </summary>
    private static AppModel instance;

    /// <summary>
    /// The first read creates the object through the null-coalescing assignment; every later read
    /// returns that same object.
    /// </summary>
    public static AppModel Instance
    {
        get { return instance ?? (instance = new AppModel()); }
    }

    #region Functions

    /// <summary>
    /// Checks if the response contains the api data
    /// </summary>
    /// <param name="apiData"></param>
    public void loadFromJson(Dictionary<string, object> apiData)
    {
        // Only the top level of the passed dictionary is searched for an apiData key. Calling
        // ContainsKey on a null dictionary throws a NullReferenceException before this check can
        // log anything.
        if (!apiData.ContainsKey("apiData"))
        {
            // Logs through Unity's Debug.Log and returns without throwing, so a response missing
            // the key goes no further in this method.
            Debug.Log(@"Attempting to load JSON with no API DATA");
            return;
        }
    }

    #endregion Functions
}
