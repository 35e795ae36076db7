/*
 * Builds the home screen. A HomeScreenController stretches over the screen with one panel object
 * for each game's panel list. The scene name then picks at most one title animator, and its arrays
 * are assigned before SceneBuilder.Fill is called on it. promos builds the Poker animator's
 * cross-promo panel, and transforms turns the made objects into Transform arrays for the
 * animators.
 */
using System.Linq;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// The home scenes: the HomeScreenController over the whole screen with one panel for each
	/// game it can show (the config picks), and the title animation of the Blitz, Poker and
	/// Cribbage builds.
	/// </summary>
	static void Home(string scene) {
		HomeScreenController home = SceneBuilder.Add<HomeScreenController>("HomeScreenController");
		Transform root = SceneBuilder.Stretch(home);
		home.klondikePanels = SceneBuilder.Objects("klondikePanels", 1, root);
		home.spiderPanels = SceneBuilder.Objects("spiderPanels", 1, root);
		home.pyramidPanels = SceneBuilder.Objects("pyramidPanels", 1, root);
		home.freecellPanels = SceneBuilder.Objects("freecellPanels", 1, root);
		home.triPeaksPanels = SceneBuilder.Objects("triPeaksPanels", 1, root);
		home.golfPanels = SceneBuilder.Objects("golfPanels", 1, root);
		home.blitz21Panels = SceneBuilder.Objects("blitz21Panels", 1, root);
		SceneBuilder.Fill(home);

		// Only these three names add an animator, so "homeScene" and "homeScene-landscape" get the
		// controller and panels alone.
		if (scene == "homeSceneBlitz") {
			BlitzHomeAnimator blitz = SceneBuilder.Add<BlitzHomeAnimator>("BlitzHomeAnimator", root);
			blitz.cards = transforms("cards", 2, blitz.transform);
			blitz.numbers = transforms("numbers", 2, blitz.transform);
			blitz.letters = transforms("letters", 5, blitz.transform);
			SceneBuilder.Fill(blitz);
		} else if (scene == "homeScenePoker") {
			PokerHomeAnimator poker = SceneBuilder.Add<PokerHomeAnimator>("PokerHomeAnimator", root);
			poker.letterTexas = SceneBuilder.Objects("letterTexas", 5, poker.transform);
			poker.letterSolitaire = SceneBuilder.Objects("letterSolitaire", 9, poker.transform);
			poker.pokerCards = SceneBuilder.Objects("pokerCards", 2, poker.transform);
			poker.bulletImages = SceneBuilder.Sprites("bulletImages", 4);
			// There are four colors, one for each of the four bullet sprites.
			poker.bulletColors = new[] { Color.white, Color.white, Color.white, Color.white };
			poker.crossPromoPanel = promos(poker.transform);
			SceneBuilder.Fill(poker);
		} else if (scene == "homeSceneCribbage") {
			CribbageHomeCardAnimator cards = SceneBuilder.Add<CribbageHomeCardAnimator>("CribbageHomeCardAnimator", root);
			cards.cards = SceneBuilder.Array<HomeCard>("cards", 5, cards.transform);
			cards.referencePosUp = transforms("referencePosUp", 5, cards.transform);
			cards.spriteC = SceneBuilder.Sprites("spriteC", 13);
			cards.spriteD = SceneBuilder.Sprites("spriteD", 13);
			cards.spriteH = SceneBuilder.Sprites("spriteH", 13);
			cards.spriteS = SceneBuilder.Sprites("spriteS", 13);
			// Two hands of five comma-separated codes each, matching the five HomeCard slots.
			cards.handStrings = new[] { "5H,5C,5S,JD,5D", "7H,8C,8S,9D,AC" };
			SceneBuilder.Fill(cards);
			// loadHands is called only after Fill, once the cards, reference positions and sprites
			// are assigned.
			cards.loadHands();
			CribbageHomePegAnimator pegs = SceneBuilder.Add<CribbageHomePegAnimator>("CribbageHomePegAnimator", root);
			pegs.pegsR = transforms("pegsR", 2, pegs.transform);
			pegs.pegsB = transforms("pegsB", 2, pegs.transform);
			// Each peg colour gets a 16-point path.
			pegs.pathR = transforms("pathR", 16, pegs.transform);
			pegs.pathB = transforms("pathB", 16, pegs.transform);
			SceneBuilder.Fill(pegs);
		}
	}

	/// <summary>
	/// The cross-promo panel: a unit for each card-game app in slots a tenth of the width apart
	/// (the slot loadApp reports), titled with the app's name; the build's own unit is pinned.
	/// </summary>
	static PromoSelector promos(Transform parent) {
		PromoSelector panel = SceneBuilder.Add<PromoSelector>("crossPromoPanel", parent);
		// There are six apps here, in slot order.
		AppModel.GameConfig[] apps = { AppModel.GameConfig.Poker, AppModel.GameConfig.Klondike, AppModel.GameConfig.Spider,
			AppModel.GameConfig.Freecell, AppModel.GameConfig.Blitz21, AppModel.GameConfig.Cribbage };
		for (int i = 0; i < apps.Length; i++) {
			PromoUnit unit = SceneBuilder.Make<PromoUnit>("promo" + apps[i], panel.transform);
			unit.gameID = apps[i];
			unit.title.text = AppModel.AppTitle(apps[i]);
			// Slot i spans i*0.1 to i*0.1+0.1 of the width, so Cribbage at i = 5 spans 0.5 to 0.6
			// and all six units cover only the left 0.6.
			Place(unit, new Vector2(i * 0.1f, 0f), new Vector2(i * 0.1f + 0.1f, 1f));
		}
		// The pin is child 0 of the panel, and the loop above makes the Poker unit first.
		panel.pinnedItem = panel.transform.GetChild(0).gameObject;
		SceneBuilder.Fill(panel);
		return panel;
	}

	static Transform[] transforms(string name, int count, Transform parent) {
		// Returns the transforms of the count objects that Objects makes, in the same order.
		return SceneBuilder.Objects(name, count, parent).Select(go => go.transform).ToArray();
	}
}
