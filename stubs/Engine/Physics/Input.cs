// Stands in for UnityEngine.Input and Touch: the host feeds touches (no keys here); each lasts one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static bool mouseDown, mouseHeld, mouseUp;

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only a press of mouse button 0 or a new touch counts here, whereas Unity also counts
        /// keyboard keys and other mouse buttons.
        /// </summary>
        public static bool anyKeyDown => mouseDown;

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        /// <summary>
        /// Always false here, whereas Unity reports whether the key was pressed this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => false;

        // Host: finger 0 at pos with this phase for the next frame, also as mouse button 0 (down/held/up) at pos.
        public static void SetTouch(TouchPhase phase, Vector2 pos)
        {
            touches.Clear();
            touches.Add(new Touch { fingerId = 0, phase = phase, position = pos });
            mousePosition = new Vector3(pos.x, pos.y, 0f);
            mouseDown |= phase == TouchPhase.Began;
            mouseUp |= phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
            mouseHeld = phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
            ClearAfterFrame();
        }

        static void ClearAfterFrame()
        {
            EngineLoop.Ticked -= Clear;
            EngineLoop.Ticked += Clear;
        }

        static void Clear()
        {
            touches.Clear();
            mouseDown = mouseHeld = mouseUp = false;
            EngineLoop.Ticked -= Clear;
        }
    }
}
