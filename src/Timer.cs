/*
 * Counts down a time shown in a Text label, subtracting each frame's deltaTime from Unity's Update
 * while counting is on. Reaching zero clamps the time, calls the callback once with true, clears
 * it and stops; CancelTimer stops at zero and calls it with false. StartTimer cancels any running
 * count first, and the public UpdateTimer overwrites the remaining time and resumes counting.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {
    public Text label;
	protected float totalTime;
	public float timeRemaining {get; protected set;}
	public OnTimeOut timeOutCallback;
	protected bool isCounting;

	
	protected string timeText
    {
		get
        {
			// The cast truncates before dividing: 125.7 gives 125, so 2 minutes and 5 seconds,
			// shown as " 2:05".
			int minutes = (int)timeRemaining / 60;
			int seconds = (int)timeRemaining - 60 * minutes;
			return string.Format(" {0:D1}:{1:D2}", minutes, seconds); 
		}
	}

    protected void UpdateLabel(string text)
    {
        label.text=text;
    }

    protected void UpdateTimer()
    {
        if (!isCounting)
            return;

        timeRemaining -= Time.deltaTime;
        if (timeRemaining <= 0)
        {
            timeRemaining = 0;
            if (timeOutCallback != null)
            {
                timeOutCallback(true);
                timeOutCallback = null;
            }
            isCounting = false;
        }
        UpdateLabel(timeText);
    }

    public void StartTimer(float time, OnTimeOut callback)
    {
        if (isCounting)
        {
            // The previous callback receives false here before being replaced.
            CancelTimer();
        }
        timeOutCallback = callback;
        totalTime = time;
        timeRemaining = time;

        isCounting = true;
        UpdateLabel(timeText);
    }

    public void UpdateTimer(float time)
    {
        timeRemaining = time;
        if (!isCounting)
        {
            isCounting = true;
            UpdateLabel(timeText);
        }
    }

    public void CancelTimer()
    {
        isCounting = false;
        timeRemaining = 0f;
        if (timeOutCallback != null)
        {
            timeOutCallback(false);
        }
        UpdateLabel(timeText);
    }
    
    private void Update()
    {
        UpdateTimer();
    }
}
