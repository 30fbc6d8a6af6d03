/*
 * Shows a rotating block of caption faces while players wait. Each step turns the whole transform
 * 90 degrees about X, then NextBlock moves the nextBlock index on and refreshes captions. Show
 * starts the spin and sets the primary caption, SwitchToJudge asks for a judge caption on an
 * upcoming face, and Hide shrinks the block and stops the spin. Init runs first to pick the scale
 * from the screen's aspect ratio.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WaitingBlock : MonoBehaviour
{
    /// <summary>
    /// Keys are screen height divided by width; each value is the block scale used for that ratio.
    /// </summary>
    protected Dictionary<float, float> blockScale = new Dictionary<float, float>
        {   
            {4 / 3f, 1},
            {3 / 2f, 0.92f},
            {16 / 9f, 0.8f}
        };

    protected float scale;
    public RectTransform[] blocks;
    public Text[] captions;
    
    protected Sequence rotateSequence;
    protected Tween scaleTween;

    public string[] captionTexts;
    protected int currentCaption = 0;

    public GameplayTips tips;
    
    protected int primaryBlock;
    protected int _nextBlock;
    
    /// <summary>
    /// Wraps any index into the range of blocks: with four blocks, -1 becomes 3 and 4 becomes 0.
    /// </summary>
    protected int nextBlock
    {
        get 
        {
            return _nextBlock;
        }
        set
        {
            while (value < 0)
            {
                value += blocks.Length;
            }
            _nextBlock = value % blocks.Length;
        } 
    }

    public float rotateTime = 0.35f;

    private bool switchToJudge = false;

    public void Init()
    {
        // A 1080×1920 screen gives 1.78, whose nearest key is 16/9, so the scale is 0.8; 1536×2048
        // gives 1.33 and a scale of 1.
        float screenRatio = (Screen.height * 1f) / Screen.width;
        float nearestKey = this.GetNearestKey(screenRatio);
        
        this.scale = 0.92f;
        // nearestKey always comes from this dictionary, so the lookup finds it and replaces the
        // 0.92 set above.
        this.blockScale.TryGetValue(nearestKey, out this.scale);
        
        this.transform.localScale = Vector3.zero;
        
        tips.Init();
    }
    
    public void Show(bool waitForPlayers = false, bool showTips = false)
    {
        this.scaleTween.Kill();
        scaleTween = transform.DOScale(Vector3.one * this.scale, this.rotateTime);

        // The block starts a quarter turn back so RotateNext swings the first face up into view;
        // the looping spin begins 2.5 × rotateTime later.
        this.transform.localEulerAngles = new Vector3(-90, 0, 0);
        
        RotateNext();
        StartRotating(this.rotateTime * 2.5f);
        
        primaryBlock = 0;
        // Caption 0 is used when waiting for players and caption 1 otherwise; the other faces get
        // random captions.
        SetCaptionText(captions[primaryBlock], waitForPlayers? 0:1);
        InitCaptions();
        nextBlock = 1;
        switchToJudge = false;

        if (showTips)
        {
            tips.Show();
        }
    }
    
    public void SwitchToJudge()
    {
        switchToJudge = true;
    }

    public void Hide()
    {
        // Cancels a StartRotating still pending from Show, so the spin cannot begin after the
        // block has hidden.
        this.CancelInvoke("StartRotating");
        
        this.scaleTween.Kill();
        // The block flattens to zero height quickly, then OnHidden stops the spin and zeroes the
        // scale.
        scaleTween = transform.DOScale(new Vector3(1, 0.0f, 0), this.rotateTime * 0.25f).SetEase(Ease.InBack).OnComplete(OnHidden);
        
        tips.Hide();
    }
    
    protected void OnHidden()
    {
        if (this.rotateSequence != null)
        {
            rotateSequence.Complete();
            rotateSequence.Kill();
        }
        transform.localScale = Vector3.zero;
    }
    
    public void StartRotating(float delay)
    {
        if(delay == 0) StartRotating();
        else Invoke("StartRotating", delay);
    }

    public void StartRotating()
    {
        if (this.rotateSequence != null)
        {
            rotateSequence.Complete();
            rotateSequence.Kill();
        }
        
        this.rotateSequence = DOTween.Sequence();

        // There is one step per face: a 90 degree turn, the NextBlock callback and a pause, 2.5 ×
        // rotateTime (0.875 s) per step with defaults. Incremental looping adds each pass on from
        // where the last one ended.
        for (int i = 1; i <= blocks.Length; i++)
        {
            rotateSequence.Append(RotateNext());
                rotateSequence.AppendCallback(NextBlock);
                rotateSequence.AppendInterval(rotateTime * 1.5f);
        }
    
        rotateSequence.SetLoops(-1, LoopType.Incremental);
    }
    
    protected void NextBlock()
    {
        // When the primary face is about to come up again, every other face gets a fresh random
        // caption.
        if (primaryBlock == nextBlock)
        {
            this.InitCaptions();
        }
        
        nextBlock++;

        // A pending switch applies to the face that has just become next, and that face becomes
        // the primary one.
        if (switchToJudge)
        {
            switchToJudge = false;
            SetCaptionText(captions[nextBlock], 1);
            primaryBlock = nextBlock;
        }
        
    }
    
    protected void InitCaptions()
    {
        for (int i = 0; i < blocks.Length; i++)
        {
            if(i != primaryBlock)
                this.InitCaption(i);
        }
    }
    
    protected void InitCaption(int blockIndex)
    {
        // Indexes 0 and 1 are kept for the primary captions, chosen by waitForPlayers or by
        // SwitchToJudge; random captions come from index 2 upward. With only index 2 available
        // (captionTexts.Length of 3) it is repeated.
        int random = UnityEngine.Random.Range(2, captionTexts.Length);
        // The retry runs only when two or more random captions exist, so it always has another
        // value to land on.
        while (random == currentCaption && captionTexts.Length > 3)
        {
            random = UnityEngine.Random.Range(2, captionTexts.Length);
        }

        currentCaption = random;
        
        SetCaptionText(captions[blockIndex], random);
    }
    
    protected void SetCaptionText(Text text, int captionIndex)
    {
        var localizedText = LocalizationDatabase.GetLocalizedString(captionTexts[captionIndex]);
        text.text = localizedText;
    }
    
    /// <summary>
    /// Returns the key closest to val, keeping the first key met on a tie. For example 1.6 gives
    /// 1.5, at a distance of 0.1 against 0.18 and 0.27.
    /// </summary>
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
    
    public Tween RotateNext()
    {
        // LocalAxisAdd adds 90 degrees about X to the current angle rather than setting an
        // absolute angle.
        return this.transform.DOLocalRotate(new Vector3(90, 0, 0), this.rotateTime, RotateMode.LocalAxisAdd).SetEase(Ease.OutBack).SetRelative();
    }
}
