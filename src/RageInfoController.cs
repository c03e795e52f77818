/*
 * Holds the rage UI: a fury progress bar, an alpha tween for the rage panel, and a trail label
 * that flies up and then on to the bar. Initialize must run first, since it fetches the trail
 * label's position tween that Rampage and OnShow use.
 */
using UnityEngine;

[System.Serializable]
public class RageInfoController
{
    public UIProgressBar FuryProgressBar = null;
    public TweenAlpha RagePanelTweenAlpha = null;

    public TrailLabel TrailLabel = null;
    public Vector3 TopPosition = Vector3.zero;
    public TweenAlpha TrailLabelTweenAlpha = null;
    private TweenPosition _trailLabelTweenPosition;

    public void ChangeFury(float furyFactor)
    {
        FuryProgressBar.value = furyFactor;
    }

    public void Rampage(bool isRampage)
    {
        // The bar is forced full on entering rampage and empty on leaving it.
        ChangeFury(isRampage ? 1 : 0);
        float from;
        float to;
        EventDelegate eventDelegate = null;
        if (isRampage)
        {
            from = 0f;
            to = 1f;
            // After the fade-in, the panel switches to ping-pong from 0.5, so it pulses between
            // half and the target alpha of 1; the callback removes itself.
            eventDelegate = new EventDelegate(() =>
            {
                RagePanelTweenAlpha.onFinished.Clear();
                RagePanelTweenAlpha.style = UITweener.Style.PingPong;
                RagePanelTweenAlpha.from = 0.5f;
                RagePanelTweenAlpha.enabled = true;
            });

            //TrailLabel
            _trailLabelTweenPosition.from = Vector3.zero;
            _trailLabelTweenPosition.to = TopPosition;
            // Second leg: from wherever the first leg ended, move to the fury bar's position in
            // the label's local space. Clearing the callback stops the leg from repeating.
            _trailLabelTweenPosition.AddOnFinished(() =>
            {
                _trailLabelTweenPosition.SetStartToCurrentValue();
                _trailLabelTweenPosition.to = TrailLabel.Label.cachedTransform.InverseTransformPoint(FuryProgressBar.cachedTransform.position);
                _trailLabelTweenPosition.onFinished.Clear();
                _trailLabelTweenPosition.ResetToBeginning();
                _trailLabelTweenPosition.enabled = true;
            });
            _trailLabelTweenPosition.ResetToBeginning();
            _trailLabelTweenPosition.enabled = true;

            TrailLabelTweenAlpha.ResetToBeginning();
            TrailLabelTweenAlpha.enabled = true;
        }
        else
        {
            from = 1f;
            to = 0f;
        }
        RagePanelTweenAlpha.from = from;
        RagePanelTweenAlpha.to = to;
        if(eventDelegate != null)
            RagePanelTweenAlpha.onFinished.Add(eventDelegate);
        // The style is reset to Once on every call, which stops any pulse left over from an
        // earlier rampage.
        RagePanelTweenAlpha.style = UITweener.Style.Once;
        RagePanelTweenAlpha.ResetToBeginning();
        RagePanelTweenAlpha.enabled = true;
    }

    public void OnShow()
    {
        RagePanelTweenAlpha.from = 0f;
        RagePanelTweenAlpha.ResetToBeginning();
        RagePanelTweenAlpha.enabled = false;

        TrailLabelTweenAlpha.ResetToBeginning();
        TrailLabelTweenAlpha.enabled = false;
        _trailLabelTweenPosition.onFinished.Clear();
        _trailLabelTweenPosition.enabled = false;
        TrailLabel.UpdateLabelParametrs();
    }

    public void Initialize()
    {
        _trailLabelTweenPosition = TrailLabel.GetComponent<TweenPosition>();
    }
}
