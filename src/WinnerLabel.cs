/*
 * Announces a round or game winner on a ribbon. Init fills in the text and picks a scale from the
 * aspect ratio. Show grows the ribbon and then widens it to fit the text, and Hide narrows it back
 * and shrinks it away. Goats and a hovering bob appear only for a game win.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinnerLabel : MonoBehaviour
{
    /// <summary>
    /// Maps screen height-to-width ratio to ribbon scale; only the 16/9 ratio shrinks the ribbon.
    /// </summary>
    protected Dictionary<float, float> blockScale = new Dictionary<float, float>
    {   
        {4 / 3f, 1},
        {3 / 2f, 1},
        {16 / 9f, 0.87f}
    };
    
    public Image ribbon;
    public Text textLabel;
    public string winText = "{0} \n{1}";
    public string winRoundKey = "gameplay_won_round";
    public string winGameKey = "gameplay_won_game";
    
    public Image leftGoat;
    public Image rightFoat;

    public float showTime = 0.25f;
    public float stayTime = 2;

    protected Vector3 scale = Vector3.one;
    
    protected Tween hoverTween;
    
    public Vector3 initialPosition;

    public void ResetTransform()
    {
        // This kills tweens on this transform only; tweens on the ribbon keep running.
        transform.DOKill();
        
        transform.localScale = Vector3.zero;
        transform.localPosition = initialPosition;
    }

    public void Init(string playerName, bool round)
    {
        float screenRatio = (Screen.height * 1f) / Screen.width;
        float nearestKey = this.GetNearestKey(screenRatio);
        float nearestScale = 1;
        this.blockScale.TryGetValue(nearestKey, out nearestScale);
        this.scale = Vector3.one * nearestScale;

        // Goats show only for a game win, and Show checks leftGoat.enabled to decide whether to
        // start the hover.
        this.leftGoat.enabled = !round;
        this.rightFoat.enabled = !round;
        
        var localizedText = LocalizationDatabase.GetLocalizedString(round? winRoundKey : winGameKey);

        // winText puts the upper-cased name on the first line and the localized win phrase on the
        // second.
        textLabel.text = string.Format(winText, playerName.ToUpper(), localizedText);
    }
    
    protected float GetNearestKey(float val)
    {
        float nearestKey = val;
        float minDif = float.PositiveInfinity;
        
        foreach (var pair in blockScale)
        {
            float dif = Mathf.Abs(pair.Key - val);
            if (dif < minDif)
            {
                nearestKey = pair.Key;
                minDif = dif;
            }
        }

        return nearestKey;
    }

    public void Show(float delay = 0, TweenCallback showCalback = null)
    { 
        this.ribbon.rectTransform.localScale = Vector3.zero;
        
        // The callback fires once the ribbon has finished growing, just as Unfold starts, not
        // after the unfolding ends.
        ribbon.rectTransform.DOScale(scale, this.showTime).SetEase(Ease.Linear).SetDelay(delay).OnComplete(() =>
        {
            this.Unfold();
            
            if (showCalback != null)
                showCalback();
        });

        if (leftGoat.enabled)
        {
            // Loops without end until Fold kills it.
            hoverTween = ribbon.rectTransform.DOLocalMoveY(10, showTime * 4).SetRelative().SetLoops(-1, LoopType.Yoyo);
        }
    }

    protected void Unfold()
    {
        float width = this.textLabel.rectTransform.sizeDelta.x;
        // The ribbon is 216 wider than the text; Hide narrows it back to that same 216 before
        // Fold.
        width += 216;
        
        ribbon.rectTransform.DOSizeDelta(new Vector2(width, this.ribbon.rectTransform.sizeDelta.y), this.showTime).SetEase(Ease.Linear);
    }
    
    protected void Fold()
    {
        ribbon.rectTransform.DOScale(Vector3.zero, this.showTime).SetEase(Ease.Linear);
        if (hoverTween != null) hoverTween.Kill();
    }

    public void Hide(float delay = 0)
    {
        float width = 216;
        // OnComplete chains Fold, so the ribbon narrows first and only then scales to zero.
        ribbon.rectTransform.DOSizeDelta(new Vector2(width, this.ribbon.rectTransform.sizeDelta.y), this.showTime).OnComplete(Fold).SetEase(Ease.Linear).SetDelay(delay);
    }

    private void Update()
    {
    }
}
