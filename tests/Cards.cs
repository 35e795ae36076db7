using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Cards and stacks as a scene holds them, inactive so that no messages run. A card is named "AH", "TD" (T for
// ten), "-7C" (a leading '-' for face down); a stack lists its cards bottom to top, "KS -QH JC".
static class Cards
{
	public static Card model(string name)
	{
		return new Card(Card.StringToVal(name[0]), Card.StringToSuit(name[1]));
	}

	public static PlayingCard card(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		PlayingCard pc = go.AddComponent<PlayingCard>();
		pc.faceUp = name[0] != '-';
		pc.model = model(name.TrimStart('-'));
		return pc;
	}

	public static CardStack stack(params PlayingCard[] cards)
	{
		GameObject go = new GameObject("stack");
		go.SetActive(false);
		CardStack s = go.AddComponent<CardStack>();
		s.cards = new List<PlayingCard>(cards);
		return s;
	}

	public static CardStack stack(string cards, CardStack.Rule rule = CardStack.Rule.SuitInOrderAK)
	{
		CardStack s = stack(cards.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(card).ToArray());
		s.rule = rule;
		return s;
	}

	// a fresh engine with the build config asset that the sessions read
	public static void config()
	{
		EngineHost.Reset();
		EngineHost.RegisterAsset(ScriptableObject.CreateInstance<TetherBuildConfig>(), "TetherBuildConfig");
	}
}
