/*
 * Scene-wide source of card visuals: it holds a prefab for each rank and suit, blank suit faces,
 * shadow sprites and the highlight and effect prefabs, and exposes itself through instance once
 * Awake has run. Effects and highlights come from a PrefabPool built in Awake. getCard instead
 * instantiates a fresh card on each call and gives it its own Card model and delegate.
 */
using UnityEngine;

public class VisibleCards : MonoBehaviour {
    public static VisibleCards instance;

    public GameObject cardHighlight;
    public GameObject cardHighlightSecondary;
    public GameObject cardHighlightMuggins;
    public GameObject cardScoredPrefab;
    public GameObject cardMugginsPrefab;
    public GameObject cardBurnPrefab;
	
	public GameObject[] cardsClub;
	public GameObject[] cardsDiamond;
	public GameObject[] cardsHeart;
	public GameObject[] cardsSpade;
	
	public GameObject blankClub, blankDiamond, blankHeart, blankSpade;

	public Sprite defaultCardShadow;
	public Sprite leftCardShadow;
	public Sprite topCardShadow;
	
	public const float DefaultAspect = .72015655f;

	public bool useBlanks;
    public bool useSecondaryHighlight;
    private PrefabPool prefabPool;
    
    
    #region Initializations
    // Use this for initialization
    void Awake () {
        instance = this;
        prefabPool = new PrefabPool(transform);
        // Pre-creates five of each highlight and effect and four burn effects, only when secondary
        // highlights are used.
        if (useSecondaryHighlight)
        {
            prefabPool.warmupPrefabPool(cardHighlightMuggins, 5);
            prefabPool.warmupPrefabPool(cardHighlightSecondary, 5);
            prefabPool.warmupPrefabPool(cardScoredPrefab, 5);
            prefabPool.warmupPrefabPool(cardMugginsPrefab, 5);
            prefabPool.warmupPrefabPool(cardBurnPrefab, 4);
        }
	}
	
	#endregion

	#region Public Methods

    /// <summary>
    /// Takes a pooled effect and moves it to the given world position; spawnCardMuggins and
    /// spawnCardBurned do the same for their prefabs.
    /// </summary>
    public void spawnCardScored(Vector3 atPos)
    {
        GameObject clone = prefabPool.getInstance(cardScoredPrefab);
        clone.transform.position = atPos;
    }

    public void spawnCardMuggins(Vector3 atPos)
    {
        GameObject clone = prefabPool.getInstance(cardMugginsPrefab);
        clone.transform.position = atPos;
    }

    public void spawnCardBurned(Vector3 atPos)
    {
        GameObject clone = prefabPool.getInstance(cardBurnPrefab);
        clone.transform.position = atPos;
    }

    public GameObject getHighlightSecondary()
    {
        return prefabPool.getInstance(cardHighlightSecondary);
    }

    public GameObject getHighlightMuggins()
    {
        return prefabPool.getInstance(cardHighlightMuggins);
    }

    /// <summary>
    /// Fades the highlight out over about 0.13 seconds with ease-in-out, then deactivates it.
    /// </summary>
    public void releaseHighlightSecondary( GameObject obj)
    {
        StartCoroutine(Anims.fadeOut(obj, 0.1333f, 0f, Anims.Modes.EaseInOut, delegate{ obj.Deactivate(); }));
    }


    public GameObject getCard( ICardGameDelegate del, Card card ) {
		GameObject reg = null;
        // Arrays are indexed from zero, so a card value of 1 selects element 0 of its suit's
        // array.
        int val = (int)card.val - 1;

		// With useBlanks, one face per suit is used and the card value is ignored.
		if (useBlanks) {
			switch (card.suit) {
			case Card.Suit.Clubs:
				reg = blankClub;
				break;
			case Card.Suit.Diamonds:
				reg = blankDiamond;
				break;
			case Card.Suit.Hearts:
				reg = blankHeart;
				break;
			case Card.Suit.Spades:
				reg = blankSpade;
				break;
			}
		} else {
		
			switch (card.suit) {
			case Card.Suit.Clubs:
				// A value past the end of the suit's array leaves reg null.
				if (val < cardsClub.Length) {
					reg = cardsClub [val];
				}
				break;
			case Card.Suit.Diamonds:
				if (val < cardsDiamond.Length) {
					reg = cardsDiamond [val];
				}
				break;
			case Card.Suit.Hearts:
				if (val < cardsHeart.Length) {
					reg = cardsHeart [val];
				}
				break;
			case Card.Suit.Spades:
				if (val < cardsSpade.Length) {
					reg = cardsSpade [val];
				}
				break;
			}
		}
		

		// When no prefab matched, null is returned instead of a card, so callers must check.
		if (reg != null) {
			GameObject clone = Instantiate (reg);
			PlayingCard pdg = clone.GetComponent<PlayingCard> ();
			if (pdg != null) {
				// The clone gets a new Card built from the value and suit, so it does not share
				// the caller's Card object.
				pdg.setModel (new Card(card.val,card.suit));
				pdg.gameDelegate = del;
			}
			return (clone);
		} else {
			return null;
		}
	}
}
	#endregion
