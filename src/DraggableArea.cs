/*
 * Drop target for one card: PlayCard ignores null or the card already held, otherwise stores it
 * and calls answers.OnCardChanged.
 */
using UnityEngine;

public class DraggableArea : DraggableObject
{
    public AnswersBlock answers;

    protected DraggableCard _card;
    public DraggableCard card
    {
        get
        {
            return _card;
        }
        set
        {
            _card = value;
        }
    }

    public void PlayCard(DraggableCard card)
    {
        if (this.card != card && card != null)
        {
            this.card = card;
            answers.OnCardChanged();
        }
    }

}
