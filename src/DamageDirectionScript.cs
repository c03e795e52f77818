/*
 * Places a damage marker on a circle around the HUD centre, in the direction of fire that comes
 * from outside the player camera's view. Show stores the camera and fire point. It returns without
 * starting the fade when the point projects onto the screen. Otherwise it fixes the hit direction
 * and restarts the fade tween. Update then recomputes the marker's place and tilt every frame from
 * the camera's current facing.
 */
using UnityEngine;

public class DamageDirectionScript : MonoBehaviour
{
    public TweenAlpha TweenAlpha;

    private float _circleRadius;

    private Transform _transform;
    private Vector3 _firePoint;
    private Camera _playerCamera;
    private Transform _cameraTransform;

    private Vector3 _rotationVector;
    private Vector3 _hitDirection;

    private void Awake()
    {
        _transform = transform;
    }

    private void Update()
    {
        if (_playerCamera == null)
        {
            return;
        }

        var angle = Vector3.Angle(_cameraTransform.forward, _hitDirection);

        var side = _cameraTransform.InverseTransformDirection(_hitDirection);
        // Vector3.Angle only spans 0 to 180, so hits on the camera's left are mapped to 180 to
        // 360.
        if (side.x < 0)
        {
            angle = 360 - angle;
        }

        var sinAngle = Mathf.Sin(angle*Mathf.Deg2Rad);
        var cosAngle = Mathf.Cos(angle*Mathf.Deg2Rad);
        // Angle 0 puts the marker at the top, (0, radius), and angle 90 puts it at the right,
        // (radius, 0).
        _transform.localPosition = new Vector3(sinAngle*_circleRadius, cosAngle*_circleRadius);

        
        // Tilt runs from 0 at the top to -180 at the bottom; a hit straight to the right (cos 0)
        // gets -90, and one to the left gets +90.
        _rotationVector.z = (cosAngle - 1)/2*180;
        if (sinAngle < 0)
        {
            _rotationVector.z *= -1;
        }
        _transform.localEulerAngles = _rotationVector;
    }

    public void Initialize(float circleRadius)
    {
        _circleRadius = circleRadius;
    }
    public void Hide()
    {
        TweenAlpha.ResetToEnd();
        TweenAlpha.enabled = false;
    }

    public void Show(Camera playerCamera, Vector3 firePoint)
    {
        _playerCamera = playerCamera;
        if (_playerCamera != null)
        {
            _cameraTransform = _playerCamera.transform;
        }

        _firePoint = firePoint;

        if (_firePoint == Vector3.zero)
        {
            return;
        }

        // The point goes through the player camera's viewport into the UI camera's screen space,
        // and z stays positive only for points in front of the player camera.
        var point = UICamera.currentCamera.ViewportToScreenPoint(playerCamera.WorldToViewportPoint(_firePoint));

        //Do not show indicator if point on screen
        if (point.z > 0 && point.x < Screen.width && point.x > 0 &&
            point.y < Screen.height && point.y > 0)
        {
            return;
        }

        _hitDirection = (_firePoint - playerCamera.transform.position).normalized;

        TweenAlpha.ResetToBeginning();
        TweenAlpha.enabled = true;
    }
}
