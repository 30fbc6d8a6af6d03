/*
 * Holds the played answer card in a drop area and reports each newly placed card to the gameplay
 * manager with a sound. It removes the card either with an animation or at once, returning it to
 * the card pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnswersBlock : MonoBehaviour {
    public GameplayManager gameplayManager;

    public DraggableArea area;

    public Transform answerTarget;

    public DraggableCard currentAnswer
    {
        get
        {
            return area.card;
        }
    }

    public void ClearAnswerWithDelay() {
        // Runs ClearAnswer by name after three quarters of the card hide time.
        Invoke("ClearAnswer", AnimationManager.CardHideTime*0.75f);
    }

    public void ClearAnswer() {
        var card = currentAnswer;
        if (card != null) {
            card.card.overrideEase = Ease.InSine;
            card.card.MoveTo(AnimationManager.CardMoveSpeed, answerTarget.position, () =>
            {
                CardPool.DespawnCard(card.card);
            });
            // The area is emptied at once, while the captured local keeps the card for the despawn
            // callback.
            area.card = null;
        }
    }

    public void ClearAnswerImmediately() {
        var card = currentAnswer;
        if (card != null) {
            CardPool.DespawnCard(card.card);
            area.card = null;
        }
    }

    public void OnCardChanged() {
        // Assumes a card is in the area; an empty area makes currentAnswer null here.
        gameplayManager.OnCardPlayed(currentAnswer.card);
        SoundManager.PlaySound("PlayCard");
    }
}
