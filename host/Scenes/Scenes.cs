using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes of the card-game builds, made in code. This file registers them and makes what every
/// scene holds; the home scenes are in HomeScenes.cs and each game's scene in its own
/// Scenes/&lt;Game&gt;Scene.cs, as one method of this class.
/// </summary>
public static partial class Scenes {
	static readonly Dictionary<string, Action> games = new Dictionary<string, Action> {
		{ "solitaireScene", Klondike },
		{ "spiderSolitaireScene", Spider },
		{ "pyramidSolitaireScene", Pyramid },
		{ "freecellSolitaireScene", Freecell },
		{ "triPeaksSolitaireScene", TriPeaks },
		{ "golfSolitaireScene", Golf },
		{ "blitz21GameScene", Blitz21 },
		{ "pokerGameScene", Poker },
		{ "cribbageGameScene", Cribbage },
	};

	static readonly string[] homes = { "homeScene", "homeScene-landscape", "homeSceneBlitz", "homeScenePoker", "homeSceneCribbage" };

	public static void Register() {
		foreach (string home in homes) {
			string scene = home;
			EngineHost.RegisterScene(scene, () => {
				Persistent();
				Home(scene);
			});
		}
		foreach (KeyValuePair<string, Action> game in games) {
			Action build = game.Value;
			EngineHost.RegisterScene(game.Key, () => {
				Persistent();
				Cards();
				build();
			});
		}
	}

	/// <summary>
	/// What the first scene of the app holds, in every scene as Unity's first scene would: the
	/// camera, the popup canvas with the loading screen, and the singletons (the copies in later
	/// scenes remove themselves).
	/// </summary>
	static void Persistent() {
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0f, 0f, -1000f);
		SceneBuilder.Make<GlobalContext>("GlobalContext");
		Canvas popupCanvas = SceneBuilder.Make<Canvas>("PopupCanvas");
		SceneBuilder.Stretch(popupCanvas);
		SceneBuilder.Stretch(SceneBuilder.Make<LoadingScreenView>("LoadingScreenView", popupCanvas.transform));
		SingletonManager singletons = SceneBuilder.Add<SingletonManager>("SingletonManager");
		singletons.popupCanvas = popupCanvas;
		SceneBuilder.Fill(singletons);
		SceneBuilder.Stretch(singletons.transitionViewPerfab);
		SceneBuilder.Make<SharedSignalsInitializer>("SharedSignalsInitializer");
	}

	/// <summary>VisibleCards with its 4 x 13 card prefabs, for the game scenes.</summary>
	static void Cards() {
		VisibleCards visible = SceneBuilder.Add<VisibleCards>("VisibleCards");
		visible.cardsClub = cardPrefabs("cardsClub");
		visible.cardsDiamond = cardPrefabs("cardsDiamond");
		visible.cardsHeart = cardPrefabs("cardsHeart");
		visible.cardsSpade = cardPrefabs("cardsSpade");
		SceneBuilder.Fill(visible);
		SceneBuilder.Prefab(visible.cardHighlight);
		SceneBuilder.Prefab(visible.cardHighlightSecondary);
		SceneBuilder.Prefab(visible.cardHighlightMuggins);
	}

	static GameObject[] cardPrefabs(string name) {
		var prefabs = new GameObject[13];
		for (int i = 0; i < prefabs.Length; i++) {
			prefabs[i] = SceneBuilder.Prefab(SceneBuilder.Make<PlayingCard>(name + "[" + i + "]").gameObject);
		}
		return prefabs;
	}

	/// <summary>A stack with the inspector settings its rules read.</summary>
	public static CardStack Stack(string name, Transform parent, CardStack.StackType type, CardStack.Rule rule,
		CardStack.StackStyle style = CardStack.StackStyle.Flat, bool allowAnyRoot = false, bool moveable = false, bool hasGaps = false) {
		CardStack stack = SceneBuilder.Add<CardStack>(name, parent);
		stack.type = type;
		stack.rule = rule;
		stack.style = style;
		stack.allowAnyRoot = allowAnyRoot;
		stack.moveable = moveable;
		stack.hasGaps = hasGaps;
		SceneBuilder.Fill(stack);
		return stack;
	}

	public static CardStack[] Stacks(string name, int count, Transform parent, CardStack.StackType type, CardStack.Rule rule,
		CardStack.StackStyle style = CardStack.StackStyle.Flat, bool allowAnyRoot = false, bool moveable = false, bool hasGaps = false) {
		var stacks = new CardStack[count];
		for (int i = 0; i < count; i++) {
			stacks[i] = Stack(name + "[" + i + "]", parent, type, rule, style, allowAnyRoot, moveable, hasGaps);
		}
		return stacks;
	}

	/// <summary>The help view's pages, as many as its scroll view has.</summary>
	public static void Help(InstructionsView help) {
		help.pages = SceneBuilder.Array<InstructionPage>("pages", help.scrollView.maxPages, help.scrollView.content);
	}

	/// <summary>A RectTransform anchored between anchorMin and anchorMax of its parent, no margin.</summary>
	public static RectTransform Place(Component c, Vector2 anchorMin, Vector2 anchorMax) {
		RectTransform rt = SceneBuilder.Stretch(c);
		rt.anchorMin = anchorMin;
		rt.anchorMax = anchorMax;
		return rt;
	}
}
