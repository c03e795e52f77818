/*
 * Floats a coloured damage number along a shared Bezier curve while its fade tween plays.
 * Initialize sets the lifetime and curve, and Show places the label and resets the phase. Update
 * then advances the phase from 0 to 1 over the lifetime, scaling the curve point by side and
 * offsets before adding the start position.
 */
using UnityEngine;
public class DamageMessageScript : MonoBehaviour
{
    public UILabel DamageLabel;
    public TweenAlpha TweenAlpha;

    private Transform _transform;
    private BezierCurve _bezierCurve;

    private float _lifeTime;
    private float _phase;

    private float _sideFactor;
    private float _offsetX;
    private float _offsetY;

    private Vector3 _startPosition;

    private void Awake()
    {
        _transform = transform;
    }

    private void Update()
    {
        if (_phase >= 1)
        {
            return;
        }

        // With lifeTime 2 the phase grows by deltaTime/2 each frame and reaches 1 after two
        // seconds; that last frame still positions the label after Hide.
        _phase += Time.deltaTime/_lifeTime;
        if (_phase >= 1)
        {
            Hide();
        }

        var offset = _bezierCurve.GetPosition(_phase);
        // A negative sideFactor mirrors the path horizontally to the other side of the start
        // position.
        offset.x *= _sideFactor*_offsetX;
        offset.y *= _offsetY;
        offset += _startPosition;

        _transform.position = offset;

    }

    public void Initialize(float lifeTime, BezierCurve bezierCurve)
    {
        _lifeTime = lifeTime;
        _bezierCurve = bezierCurve;
    }

    public void Show(int damage, Vector3 startPosition, float sideFactor, Color color, float offsetX, float offsetY)
    {
        _startPosition = startPosition;
        _sideFactor = sideFactor;
 
        _offsetX = offsetX;
        _offsetY = offsetY;

        DamageLabel.text = damage.ToString();
        DamageLabel.color = color;

        _phase = 0;
        TweenAlpha.ResetToBeginning();
        TweenAlpha.PlayForward();
    }

    public void Hide()
    {
        TweenAlpha.ResetToEnd();
        TweenAlpha.enabled = false;
    }
}
