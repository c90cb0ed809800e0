// Stand-in for the EasyTouch gesture library (HedgehogTeam.EasyTouch): the gesture events the scripts
// listen to, raised by the start program's stand-in calls at world points instead of by fingers.
using System;
using System.Linq;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public GameObject pickedObject;
        internal Vector3 worldPoint;

        /// <summary>The touch point in the world, at the given distance in front of the main camera.</summary>
        public Vector3 GetTouchToWorldPoint(float z)
        {
            var camera = Camera.main;
            var cameraZ = camera != null ? camera.transform.position.z : 0f;
            return new Vector3(worldPoint.x, worldPoint.y, cameraZ + z);
        }
    }

    public class EasyTouch
    {
        public static event Action<Gesture> On_SimpleTap;
        public static event Action<Gesture> On_DragStart;
        public static event Action<Gesture> On_Drag;
        public static event Action<Gesture> On_DragEnd;
        public static event Action<Gesture> On_TouchDown2Fingers;

        static Vector3 last;

        /// <summary>Stand-in call: a tap at a world point.</summary>
        public static void Tap(Vector3 point)
        {
            On_SimpleTap?.Invoke(Make(point, point));
        }

        /// <summary>Stand-in call: a finger starts dragging at a world point.</summary>
        public static void DragStart(Vector3 point)
        {
            last = point;
            On_DragStart?.Invoke(Make(point, point));
        }

        /// <summary>Stand-in call: the dragging finger moves to a world point.</summary>
        public static void Drag(Vector3 point)
        {
            var gesture = Make(point, last);
            last = point;
            On_Drag?.Invoke(gesture);
        }

        /// <summary>Stand-in call: the dragging finger lifts at a world point.</summary>
        public static void DragEnd(Vector3 point)
        {
            On_DragEnd?.Invoke(Make(point, last));
        }

        /// <summary>Stand-in call: a second finger touches down at a world point.</summary>
        public static void TouchDown2Fingers(Vector3 point)
        {
            On_TouchDown2Fingers?.Invoke(Make(point, point));
        }

        /// <summary>The picked object is the active one whose collider lies under the point, nearest the camera.</summary>
        static Gesture Make(Vector3 point, Vector3 previous)
        {
            var camera = Camera.main;
            var screen = camera != null ? camera.WorldToScreenPoint(point) : point;
            var before = camera != null ? camera.WorldToScreenPoint(previous) : previous;
            var picked = UnityEngine.Physics.Colliders()
                .Where(c => c.Covers(point))
                .OrderBy(c => c.WorldCenter.z)
                .FirstOrDefault();
            return new Gesture
            {
                position = screen,
                deltaPosition = screen - before,
                pickedObject = picked != null ? picked.gameObject : null,
                worldPoint = point
            };
        }
    }
}
