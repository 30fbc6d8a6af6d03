/*
 * Drives the small cloud over a player's seat with DOTween: the cloud pops in and out and shows
 * one of three looping pictures, which are pinging dots, sleeping zees or a hammer.
 * OnStatusChanged is the entry point. It compares the new status with currentStatus and, for each
 * pair, stops the running picture, hides the old one, shows the new one and starts its loop. The
 * running loop is kept in imageSequence so the next transition can finish it through
 * StopAnimation, while cloudSequence holds only the pop-in. Init sets the hidden Ready pose that
 * the transition table expects.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// The pinging cloud of dots that stands over a player's seat.
public class StatusCloud : MonoBehaviour
{
    public RectTransform cloudImage;
    
    public RectTransform hammerCenter;
    public RectTransform hammerHandle;
    
    public RectTransform dots;
    public RectTransform centerDot;
    public RectTransform leftDot;
    public RectTransform rightDot;
    
    public RectTransform zzz;
    public RectTransform[] zees;

    /// <summary>
    /// imageSequence holds whichever looping picture was started last; AnimateDots, AnimateZees,
    /// RotateHammer and BashHammer each replace it, so only the latest one is reachable from
    /// StopAnimation.
    /// </summary>
    protected Sequence imageSequence;
    protected Sequence cloudSequence;
    
    public bool debug;
    
    /// <summary>
    /// Times are in seconds. pingTime is one leg of a dot ping, so a full out-and-back ping lasts
    /// twice this. showTime is shared by every show and hide scale tween, so a delay of showTime
    /// lines a show up with the end of a hide.
    /// </summary>
    public float pingTime = 0.2f;
    public float pulseTime = 0.35f;
    public float showTime = 0.4f;
    
    public float zzzTime = 0.35f;
    
    public float rotateTime = 1.2f;
    public float bashTime = 0.25f;

    /// <summary>
    /// pingDelay is the pause after each ping; pingDistance is how far, in local units, each side
    /// dot moves outward per ping.
    /// </summary>
    public float pingDelay = 0.5f;
    public float pingDistance = 8;

    /// <summary>
    /// The status last handled by OnStatusChanged; it selects the inner branch of the transition
    /// table and is overwritten only after that branch has run.
    /// </summary>
    protected PlayerStatus currentStatus = PlayerStatus.Ready;

    public void Init()
    {
        // Tweens are killed first so nothing still running overwrites the resets below.
        StopAnimations();
        dots.localScale = Vector3.zero;
        hammerCenter.localScale = Vector3.zero;
        transform.localScale = Vector3.zero;
        
        centerDot.localScale = Vector3.one;
        leftDot.localScale = Vector3.one;
        rightDot.localScale = Vector3.one;
        zzz.localScale = Vector3.zero; 
        for (int i = 0; i < zees.Length; i++)
        {
            // 0.8 is the scale each ScaleZee cycle ends on, so the first cycle starts from the
            // same scale as later ones.
            zees[i].transform.localScale = Vector3.one * 0.8f;
        }

        dots.localEulerAngles = Vector3.zero;
        centerDot.anchoredPosition3D = new Vector3(0, 0, 0);
        // The side dots rest 18 units either side of the centre; PingDot moves them relative to
        // wherever they are.
        leftDot.anchoredPosition3D = new Vector3(-18, 0, 0);
        rightDot.anchoredPosition3D = new Vector3(18, 0, 0);
        
        currentStatus = PlayerStatus.Ready;
    }

    public void StopAnimations()
    {
        // Unlike StopAnimation, this kills the tweens and leaves every target at its current
        // mid-animation values.
        dots.DOKill();
        hammerCenter.DOKill();
        hammerHandle.DOKill();
        transform.DOKill();
        zzz.DOKill();
        imageSequence.Kill();
        cloudSequence.Kill();
    }
    
    protected Tween PingDot(RectTransform dot, float distance)
    {
        // This is a relative move out by distance, then a Yoyo back, over two loops of pingTime.
        // With the defaults the dot goes 8 units out and returns in 0.4 s.
        return dot.DOLocalMoveX(distance, pingTime).SetRelative().SetLoops(2, LoopType.Yoyo);
    }
    
    protected Tween ScaleDot(RectTransform dot)
    {
        return dot.DOScale(Vector3.one * 1.2f, pingTime).SetLoops(2, LoopType.Yoyo);
    }

    public Tween Ping()
    {
        Sequence pingSeq = DOTween.Sequence();
        // All three tweens start at time 0, so the side dots spread apart while the centre dot
        // swells to 1.2 and back over the same 0.4 s.
        pingSeq.Insert(0, PingDot(leftDot, -pingDistance));
        pingSeq.Insert(0, PingDot(rightDot, pingDistance));
        pingSeq.Insert(0, ScaleDot(centerDot));
        return pingSeq;
    }
    
    public Tween RotatePing()
    {
        Sequence pingSeq = DOTween.Sequence();
        pingSeq.Insert(0, Ping());
        // Adds -180 degrees to the current angle over 0.3 s with defaults, inside the 0.4 s ping,
        // so each call turns the row half a turn and leaves the left and right dots swapped.
        pingSeq.Insert(0,dots.DOLocalRotate(new Vector3(0,0,-180), pingTime * 1.5f, RotateMode.LocalAxisAdd));
        
        return pingSeq;
    }
    
    public void SetDotsVisible(bool visible, float delay = 0)
    {
        dots.DOKill();
        // Earlier show or hide tweens on the dots are killed so two scale tweens never fight. The
        // delay lets the caller wait for another picture to shrink first.
        dots.DOScale(visible? Vector3.one: Vector3.zero, showTime).SetDelay(delay);
    }
    
    /// <summary>
    /// firstBatch is the number of plain pings before the first half-turn. OnStatusChanged passes
    /// the player number, so different seats start out of step. With 2, the dots ping, wait 0.5 s,
    /// ping, wait 0.5 s, do a rotate-ping and wait 0.5 s, then the secondDots cycle follows.
    /// </summary>
    public void AnimateDots(int firstBatch, float delay = 0)
    {
        imageSequence = DOTween.Sequence();
        
        // The leading interval lets a caller hold the dots back, as OnStatusChanged does with
        // showTime while the hammer shrinks.
        imageSequence.AppendInterval(delay);
        
        Sequence firstDots = DOTween.Sequence();
        for (int i = 0; i < firstBatch; i++)
        {
            firstDots.Append(Ping());
            firstDots.AppendInterval(pingDelay);
        }

        firstDots.Append(RotatePing());
        firstDots.AppendInterval(pingDelay);
        
        Sequence secondDots = DOTween.Sequence();
        for (int i = 0; i < 2; i++)
        {
            secondDots.Append(Ping());
            secondDots.AppendInterval(pingDelay);
        }
        secondDots.Append(RotatePing());
        secondDots.AppendInterval(pingDelay);
        // Each secondDots pass is two pings and a rotate-ping, each followed by a pause: 3 × (0.4
        // + 0.5) = 2.7 s with defaults, repeated 99 times.
        secondDots.SetLoops(99);
        
        imageSequence.Append(firstDots);
        imageSequence.Append(secondDots);
    }

    public void ShowCloud()
    {
        // Dots and hammer are zeroed before the cloud grows, so each picture appears only when its
        // own visibility call scales it in.
        dots.localScale = Vector3.zero;
        hammerCenter.localScale = Vector3.zero;
        
        cloudSequence = DOTween.Sequence();
     
        // OutBack overshoots slightly past full size before settling at 1.
        cloudSequence
            .Append(transform.DOScale(Vector3.one, showTime).SetEase(Ease.OutBack));
    }
    
    public void HideCloud() 
    {
        // An unfinished pop-in is stopped so it cannot keep growing the cloud while it shrinks.
        // The shrink itself is not stored, but StopAnimations reaches it through transform.DOKill.
        if(cloudSequence != null) cloudSequence.Kill();
        transform.DOScale(Vector3.zero, showTime);
        
    }
    
    public void SetZzzVisible(bool visible, float delay = 0)
    {
        zzz.DOKill();
        zzz.DOScale(visible? Vector3.one: Vector3.zero, showTime).SetDelay(delay);

    }
    
    /// <summary>
    /// Each zee starts its own loop half a zzzTime after the previous one (0, 0.175 and 0.35 s for
    /// three zees with defaults), so they pulse in a ripple.
    /// </summary>
    public void AnimateZees()
    {
        imageSequence = DOTween.Sequence();

        for (int i = 0; i < zees.Length; i++)
        {
            imageSequence.Insert(i * zzzTime * 0.5f, ScaleZee(zees[i]));
        }
    }
    
    public Tween ScaleZee(RectTransform zee)
    {
        Sequence zeeSequense = DOTween.Sequence();
        
         // One cycle grows to 1, shrinks to 0.6 over double the time, returns to the 0.8 rest
         // scale and then pauses: 0.35 + 0.7 + 0.35 + 0.35 = 1.75 s with defaults.
         zeeSequense.Append(zee.DOScale(Vector3.one, zzzTime));
         zeeSequense.Append(zee.DOScale(Vector3.one * 0.6f, zzzTime * 2));
         zeeSequense.Append(zee.DOScale(Vector3.one * 0.8f, zzzTime));
        
        zeeSequense.AppendInterval(zzzTime);
        zeeSequense.SetLoops(99, LoopType.Restart);

        return zeeSequense;
    }
    
    
    /// <summary>
    /// The outer switch picks the new status and the inner one the old status; same-to-same pairs
    /// do nothing. Any value outside the five handled statuses throws ArgumentOutOfRangeException
    /// before currentStatus changes.
    /// </summary>
    public void OnStatusChanged(int playerNumber, PlayerStatus status)
    {
        Logger.Log(string.Format("status changed : {0} : {1} -> {2}", playerNumber, currentStatus, status));

        switch (status)
        {
            case PlayerStatus.Answering:
                switch (currentStatus)
                {
                    case PlayerStatus.Answering:
                        break;
                    case PlayerStatus.Ready:
                        // Coming from Ready the cloud is hidden, so it has to pop in, and there is
                        // no picture to stop.
                        ShowCloud();
                        SetDotsVisible(true);
                        // playerNumber doubles as the count of opening pings (see AnimateDots).
                        AnimateDots(playerNumber);
                        break;
                    case PlayerStatus.Disconnected:
                        StopAnimation();
                        SetZzzVisible(false);
                        SetDotsVisible(true);
                        AnimateDots(playerNumber);
                        break;
                    case PlayerStatus.WaitingToJudge:
                        StopAnimation();
                        SetHammerVisible(false);
                        // The dots wait showTime, the length of the hammer shrink, so the hammer
                        // is gone before the dots grow and start pinging.
                        SetDotsVisible(true, showTime);
                        AnimateDots(playerNumber, showTime);
                        break;
                    case PlayerStatus.Judging:
                        StopAnimation();
                        SetHammerVisible(false);
                        SetDotsVisible(true, showTime);
                        AnimateDots(playerNumber, showTime);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case PlayerStatus.Ready:
                switch (currentStatus)
                {
                    case PlayerStatus.Answering:
                        // On the way back to Ready the dots shrink together with the whole cloud,
                        // over the same showTime.
                        StopAnimation();
                        SetDotsVisible(false);
                        HideCloud();
                        break;
                    case PlayerStatus.Ready:
                        break;
                    case PlayerStatus.Disconnected:
                        StopAnimation();
                        SetZzzVisible(false);
                        HideCloud();
                        break;
                    case PlayerStatus.WaitingToJudge:
                        StopAnimation();
                        SetHammerVisible(false);
                        HideCloud();
                        break;
                    case PlayerStatus.Judging:
                        StopAnimation();
                        SetHammerVisible(false);
                        HideCloud();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case PlayerStatus.Disconnected:
                switch (currentStatus)
                {
                    case PlayerStatus.Answering:
                        StopAnimation();
                        SetDotsVisible(false);
                        SetZzzVisible(true);
                        AnimateZees();
                       break;
                    case PlayerStatus.Ready:
                        ShowCloud();
                        SetZzzVisible(true);
                        AnimateZees();
                        break;
                    case PlayerStatus.Disconnected:
                        break;
                    case PlayerStatus.WaitingToJudge:
                        StopAnimation();
                        SetHammerVisible(false);
                        SetZzzVisible(true);
                        AnimateZees();
                        break;
                    case PlayerStatus.Judging:
                        StopAnimation();
                        SetHammerVisible(false);
                        SetZzzVisible(true);
                        AnimateZees();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                break;
            case PlayerStatus.WaitingToJudge:
                switch (currentStatus)
                {
                    case PlayerStatus.Answering:
                        StopAnimation();
                        SetDotsVisible(false);
                        // The hammer waits showTime so the dots finish shrinking before it grows.
                        SetHammerVisible(true, showTime);
                        RotateHammer();
                        break;
                    case PlayerStatus.Ready:
                        ShowCloud();
                        SetHammerVisible(true);
                        RotateHammer();
                        break;
                    case PlayerStatus.Disconnected:
                        StopAnimation();
                        SetZzzVisible(false);
                        SetHammerVisible(true);
                        RotateHammer();
                        break;
                    case PlayerStatus.WaitingToJudge:
                        break;
                    case PlayerStatus.Judging:
                        // The hammer stays on screen here; only the bash loop is swapped for the
                        // spin loop.
                        StopAnimation();
                        RotateHammer();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case PlayerStatus.Judging:
                switch (currentStatus)
                {
                    case PlayerStatus.Answering:
                        StopAnimation();
                        SetDotsVisible(false);
                        SetHammerVisible(true, showTime);
                        BashHammer();
                        break;
                    case PlayerStatus.Ready:
                        ShowCloud();
                        SetHammerVisible(true);
                        BashHammer();
                        break;
                    case PlayerStatus.Disconnected:
                        StopAnimation();
                        SetZzzVisible(false);
                        SetHammerVisible(true);
                        BashHammer();
                        break;
                    case PlayerStatus.WaitingToJudge:
                        // The hammer is already visible, so only the spin loop is swapped for the
                        // bash loop.
                        StopAnimation();
                        BashHammer();
                        break;
                    case PlayerStatus.Judging:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // This is set last, so a throw in any branch leaves the previous status in place.
        currentStatus = status;
    }

    /// <summary>
    /// The handle tilts to 10 degrees in a separate tween outside imageSequence. The centre then
    /// spins a full 360 degrees with an overshooting ease, back and forth 99 times, after a wait of
    /// rotateTime.
    /// </summary>
    public void RotateHammer()
    {
        imageSequence = DOTween.Sequence();
        
        hammerHandle.DOLocalRotate(new Vector3(0, 0, 10), 0.2f);
        imageSequence.Append(
            hammerCenter.DOLocalRotate(new Vector3(0, 0, 360), rotateTime, RotateMode.FastBeyond360)
                .SetLoops(99, LoopType.Yoyo).SetDelay(rotateTime).SetEase(Ease.InOutBack));
    }
    
    public void BashHammer()
    {
        imageSequence = DOTween.Sequence();
        
        // The centre is brought back to 0 degrees first, undoing any angle left by RotateHammer,
        // before the bashing starts.
        imageSequence.Append(hammerCenter.DOLocalRotate(new Vector3(0,0,0), 0.2f));

        Sequence bashSeq = DOTween.Sequence();
        
        // One bash swings the handle to 20, down to 5 and back to 10, the same rest angle
        // RotateHammer uses, then pauses: 0.25 + 0.2 + 0.125 + 0.5 = 1.075 s with defaults.
        bashSeq.Append(hammerHandle.DOLocalRotate(new Vector3(0, 0, 20), bashTime).SetEase(Ease.OutSine));
        bashSeq.Append(hammerHandle.DOLocalRotate(new Vector3(0, 0, 5), bashTime * 0.8f).SetEase(Ease.InExpo));
        bashSeq.Append(hammerHandle.DOLocalRotate(new Vector3(0, 0, 10), bashTime * 0.5f).SetEase(Ease.OutExpo));
        bashSeq.AppendInterval(bashTime * 2);
        bashSeq.SetLoops(99, LoopType.Restart);
        
        imageSequence.Append(bashSeq);
    }

    public void SetHammerVisible(bool visible, float delay = 0)
    {
        hammerCenter.DOKill();
        hammerCenter.DOScale(visible? Vector3.one: Vector3.zero, showTime).SetDelay(delay);
    }
    
    /// <summary>
    /// Complete jumps imageSequence to its final state rather than freezing it, so its targets land
    /// on the values of the last tweens. If no picture was ever started, nothing happens.
    /// </summary>
    public void StopAnimation()
    {
        if(imageSequence != null)
            imageSequence.Complete();
    }

    private void Update()
    {
    }
}
