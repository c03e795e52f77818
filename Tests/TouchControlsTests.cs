using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TouchManager takes the touches from the engine's Input each frame and hands them to
    /// the controls under it. Positions are given in the engine's screen pixels (origin bottom left);
    /// the controls see them from the top left.
    /// </summary>
    [Collection("Engine")]
    public class TouchControlsTests
    {
        private TouchControlStick m_Stick;
        private TouchControlButton m_Button;
        private TouchControlSlide m_Slide;
        private readonly List<string> m_Got = new List<string>();

        public TouchControlsTests()
        {
            EngineHost.Reset();
            EngineHost.SetScreen(1000, 500);
            EngineHost.Build(() =>
            {
                var root = new GameObject("Controls");
                root.AddComponent<TouchManager>();
                // The stick registers first and takes any touch on the left half, yet the button has
                // the lower priority and is offered touches first.
                m_Stick = AddChild<TouchControlStick>(root);
                m_Slide = AddChild<TouchControlSlide>(root);
                m_Button = AddChild<TouchControlButton>(root);
                m_Button.ScreenPos = new Vector2(0.1f, 0.2f);
                m_Slide.ScreenZone = new Rect(0.5f, 0f, 0.5f, 1f);
            });
            m_Button.OnDown = () => m_Got.Add("down");
            m_Button.OnClick = () => m_Got.Add("click");
            m_Button.OnUp = () => m_Got.Add("up");
            m_Slide.OnMove = (dx, dy) => m_Got.Add("move " + dx + "," + dy);
            EngineHost.Frame();
        }

        private static T AddChild<T>(GameObject root) where T : Component
        {
            var child = new GameObject(typeof(T).Name);
            child.transform.SetParent(root.transform);
            return child.AddComponent<T>();
        }

        [Fact]
        public void EachTouchGoesToTheFirstControlByPriorityThatTakesIt()
        {
            // The button box is 50..150 from the top left; the stick takes the rest of the left half,
            // the slide the right half.
            EngineHost.TouchDown(0, new Vector2(100f, 400f));
            EngineHost.TouchDown(1, new Vector2(300f, 250f));
            EngineHost.TouchDown(2, new Vector2(800f, 300f));
            EngineHost.Frame();
            EngineHost.TouchMove(1, new Vector2(350f, 250f));
            EngineHost.TouchMove(2, new Vector2(830f, 290f));
            EngineHost.Frame();

            Assert.Equal((0, 1, 2), (m_Button.LockedFinger, m_Stick.LockedFinger, m_Slide.LockedFinger));
            Assert.Equal(new Vector2(0.5f, 0f), m_Stick.Delta);

            EngineHost.TouchUp(0);
            EngineHost.TouchUp(1);
            EngineHost.TouchUp(2);
            EngineHost.Frame();

            Assert.Equal(new[] { "down", "move 30,10", "click", "up" }, m_Got);
            Assert.Equal((-1, -1, -1), (m_Button.LockedFinger, m_Stick.LockedFinger, m_Slide.LockedFinger));
            Assert.Equal(Vector2.zero, m_Stick.Delta);
        }

        [Fact]
        public void ButtonLeftOutsideIsNoClick()
        {
            EngineHost.TouchDown(0, new Vector2(100f, 400f));
            EngineHost.Frame();
            EngineHost.TouchMove(0, new Vector2(300f, 400f));
            EngineHost.Frame();
            EngineHost.TouchUp(0);
            EngineHost.Frame();

            Assert.Equal(new[] { "down", "up" }, m_Got);
        }
    }
}
