/// <summary>
/// Contract through which card input picks up, drags, drops and taps cards and queries the current
/// drag.
/// </summary>
public interface ICardGameDelegate
{
    bool pickupCard(PlayingCard card, bool forcedPickUp = false);

    void dragCard(PlayingCard card);

    void dropCard(PlayingCard card, bool onlyToParent = false);

    bool tapCard(PlayingCard card);

    bool dragAllowed();

    bool isDraggingCard();

    PlayingCard getDragCard();
}
