/*
 * Shows a splash logo centered on screen, fading it in and out, then starts loading build scene
 * index 1. Awake caches the texture aspect and schedules the start one second ahead. Each OnGUI
 * turns elapsed time into a 0–1 fraction of ShowTime, sets the GUI alpha from Curve and draws the
 * logo. Once the fraction reaches 1, it restores the GUI color, starts the async load once and
 * stops drawing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Gui
{
    public class LogoScript : MonoBehaviour
    {
        public float ShowTime;
        public AnimationCurve Curve;
        public Texture LogoTexture;
        public float Height;
        public float YOffset = -20;

        private float _startTime;
        float _aspect;
        private bool _draw;

        void Awake()
        {
            GUI.color = Color.white;
            _startTime = Time.time + 1;
            _aspect = LogoTexture.width/(float) LogoTexture.height;
            _draw = true;
        }

        void OnGUI()
        {
            if (!_draw)
                return;

            // During the one-second lead-in this is negative; Clamp01 below makes the curve read
            // at 0 then.
            float time = (Time.time - _startTime)/ShowTime;
            float width = Height*_aspect;
            if (time < 1)
            {
                float alphaChanal = Curve.Evaluate(Mathf.Clamp01(time));
                Color color = GUI.color;
                color.a = alphaChanal;
                GUI.color = color;
                GUI.DrawTexture(new Rect((Screen.width - width)/2, (Screen.height-Height)/2 + YOffset, width, Height), LogoTexture, ScaleMode.ScaleToFit);
            }
            else
            {
                GUI.color = Color.white;
                SceneManager.LoadSceneAsync(1);
                _draw = false;
            }
        }
    }
}
