/*
 * Shows the current question on frontCard and swaps two card objects for animated changes: the new
 * question is built on backCard behind the old one, the old card falls, and the references swap so
 * the fallen card is reused next time. The card type is Answer in reverse mode and Question
 * otherwise.
 */
using UnityEngine;

public class QuestionBlock : MonoBehaviour 
{
    public Card frontCard;
    public Card backCard;

    public ParticleSystem particles;

    public GameplayManager gameplayManager;

    public void ChangeQuestionAnimated(long questionId)
    {
        // Raising the outgoing card to the UI layer at order 200 keeps it drawn above the incoming
        // one while it falls.
        frontCard.zLayer = "UI";
        frontCard.zOrder = 200;
        backCard.zLayer = "Default";
        backCard.zOrder = -1;
        // Clears the position and flip rotation the reused card kept from its last fall.
        backCard.transform.localPosition = Vector3.zero;
        backCard.transform.localEulerAngles = Vector3.zero;
        backCard.flipOrigin.localEulerAngles = Vector3.zero;
        backCard.Init(gameplayManager.isReverseMode ? CardType.Answer : CardType.Question, questionId, -1, "");
        frontCard.Fall();
        particles.Play();
        var buffer = frontCard;
        frontCard = backCard;
        backCard = buffer;
    }
    /// <summary>
    /// Replaces the front card's content in place, with no animation and no swap.
    /// </summary>
    public void ChangeQuestion(long questionId)
    {
        frontCard.zLayer = "Default";
        frontCard.zOrder = 0;
        backCard.zLayer = "Default";
        backCard.zOrder = -1;
        frontCard.Init(gameplayManager.isReverseMode ? CardType.Answer : CardType.Question, questionId, -1, "");
    }
}
