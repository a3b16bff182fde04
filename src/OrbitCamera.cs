// The main camera's orbit control (on the camera tagged MainCamera): orbit, pan and zoom around a target, fitting, flying and its snapshot module.
using System;
using System.Collections;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// Holds the camera pose as a target point, yaw, pitch and distance. Each LateUpdate first
    /// syncs from transforms that others may have moved, then turns mouse, wheel and arrow-key
    /// input into a new pose. ApplyPose writes the pose and remembers it, so the next Sync can tell
    /// an outside move from its own. Flights run as coroutines tagged with the flight counter.
    /// </summary>
    public class OrbitCamera : MonoBehaviour
    {
        public static OrbitCamera Instance { get; private set; }

        public Transform target;
        public Camera cam;

        public bool enableRot = true;
        public bool enableMove = true;
        public bool enablePan = true;
        public bool enableZoom = true;
        public bool enableMoveInput = true;
        public bool enableZoomInput = true;
        // keeps the camera above the ground
        public bool enableHightLimit = true;
        /// <summary>
        /// While true, LateUpdate drops any drag and reads no input.
        /// </summary>
        public bool Pause = false;

        // the pitch range (degrees) that mouse orbiting keeps to
        public Vector2 pitchLimit = new Vector2(2f, 89f);
        // the radius fitted when the thing to fit has no size
        public float defaultRadius = 10f;

        /// <summary>
        /// True while a drag has moved past its threshold, or on a frame when the wheel zoomed.
        /// </summary>
        public bool isControlling { get; private set; }
        public bool Flying { get; private set; }

        private const float MinHeight = 0.5f;
        private const float MinDistance = 0.5f;
        private const float MaxDistance = 5000f;
        /// <summary>
        /// For example, a 100-pixel drag turns the view 25 degrees.
        /// </summary>
        private const float RotateSpeed = 0.25f; // degrees per pixel
        private const float FlyTime = 1f;

        private float yaw;
        private float pitch;
        /// <summary>
        /// The pose this script last wrote, which Sync compares with the live transforms.
        /// </summary>
        private Vector3 appliedPos;
        private Quaternion appliedRot;
        private Vector3 appliedTarget;
        /// <summary>
        /// -1 when no drag is running, else the mouse button that holds the drag (1 or 2).
        /// </summary>
        private int dragButton = -1;
        private bool dragMoved;
        private Vector3 dragStart;
        private Vector3 lastMouse;
        /// <summary>
        /// Incremented by StopFlying and FlyTo, so any older flight coroutine sees a different
        /// number and ends.
        /// </summary>
        private int flight; // a flight runs while its number is the current one

        public float distance
        {
            // Measured from the live transforms; the setter syncs first, then keeps target, yaw
            // and pitch and changes only the distance.
            get { return Vector3.Distance(transform.position, target.position); }
            set
            {
                Sync();
                ApplyPose(target.position, yaw, pitch, value);
            }
        }

        void Awake()
        {
            Instance = this;
            if (cam == null)
            {
                cam = GetComponent<Camera>();
            }
            if (target == null)
            {
                GameObject go = new GameObject("OrbitCameraTarget");
                Ray ray = new Ray(transform.position, transform.forward);
                float enter;
                // The new target sits where the forward ray meets the y = 0 plane if that point is
                // within 1000 units, else 10 units ahead of the camera.
                go.transform.position = new Plane(Vector3.up, Vector3.zero).Raycast(ray, out enter) && enter < 1000f
                    ? ray.GetPoint(enter) : transform.position + transform.forward * 10f;
                target = go.transform;
            }
            ResetByTarget();
        }

        void LateUpdate()
        {
            if (Pause || Flying)
            {
                dragButton = -1;
                isControlling = false;
                return;
            }
            Sync();
            Vector3 t = target.position;
            float dist = distance;
            bool changed = false;

            Vector3 mouse = Input.mousePosition;
            if (dragButton < 0)
            {
                // Only the right and middle buttons start a drag, and a press over the GUI starts
                // none.
                for (int b = 1; b <= 2; b++)
                {
                    if (Input.GetMouseButtonDown(b) && !GUIManager.Instance.isMouseOverAny())
                    {
                        dragButton = b;
                        dragMoved = false;
                        dragStart = mouse;
                        lastMouse = mouse;
                        break;
                    }
                }
            }
            else if (!Input.GetMouseButton(dragButton))
            {
                dragButton = -1;
                dragMoved = false;
            }
            else
            {
                Vector3 delta = mouse - lastMouse;
                lastMouse = mouse;
                // A drag counts only after the mouse has gone more than 2 pixels from the press
                // point, so a plain click neither orbits nor pans; once set, the flag stays set
                // until release.
                dragMoved |= Vector3.Distance(mouse, dragStart) > 2f;
                if (dragMoved && delta != Vector3.zero)
                {
                    // In orthographic mode a right drag pans instead of orbiting, if panning is
                    // enabled.
                    if (dragButton == 1 && !cam.orthographic)
                    {
                        if (enableRot)
                        {
                            yaw += delta.x * RotateSpeed;
                            // Dragging down raises the pitch: from 80, delta.y -60 adds 15, giving
                            // 95, which is clamped to 89.
                            pitch = Mathf.Clamp(pitch - delta.y * RotateSpeed, pitchLimit.x, pitchLimit.y);
                            changed = true;
                        }
                    }
                    else if (enablePan)
                    {
                        // The target moves against the mouse in the camera plane, scaled to world
                        // units per pixel, so the scene follows the cursor.
                        t -= (transform.right * delta.x + transform.up * delta.y) * WorldPerPixel(dist);
                        changed = true;
                    }
                }
            }

            float wheel = Input.GetAxis("Mouse ScrollWheel");
            bool zoomed = wheel != 0f && enableZoom && enableZoomInput;
            if (zoomed)
            {
                // Each wheel step of 0.1 multiplies the distance by 0.9 (20 becomes 18), and -0.1
                // divides by 0.9 (about 22.2); the result stays within 0.5 to 5000.
                dist = Mathf.Clamp(dist * Mathf.Pow(0.9f, wheel * 10f), MinDistance, MaxDistance);
                changed = true;
            }

            // Arrow keys work only when no IMGUI control has keyboard focus, and they move the
            // target on the ground along the yaw at half the distance per second, e.g. 10 units/s
            // at distance 20.
            if (enableMove && enableMoveInput && GUIUtility.keyboardControl == 0)
            {
                Vector3 forward = Quaternion.Euler(0f, yaw, 0f) * Vector3.forward;
                Vector3 right = Quaternion.Euler(0f, yaw, 0f) * Vector3.right;
                Vector3 move = Vector3.zero;
                move += Input.GetKey(KeyCode.UpArrow) ? forward : Vector3.zero;
                move -= Input.GetKey(KeyCode.DownArrow) ? forward : Vector3.zero;
                move += Input.GetKey(KeyCode.RightArrow) ? right : Vector3.zero;
                move -= Input.GetKey(KeyCode.LeftArrow) ? right : Vector3.zero;
                if (move != Vector3.zero)
                {
                    t += move * dist * 0.5f * Time.deltaTime;
                    changed = true;
                }
            }

            isControlling = (dragButton >= 0 && dragMoved) || zoomed;
            if (changed)
            {
                // The pose is written only on change, so idle frames leave the transforms to
                // others; Sync adopts their moves on the next frame.
                ApplyPose(t, yaw, pitch, dist);
            }
        }

        private float WorldPerPixel(float dist)
        {
            // The visible world height: in perspective it is 2·d·tan(fov/2), e.g. fov 60 and d 10
            // give about 11.55, or about 0.0107 per pixel on a 1080-pixel screen.
            float h = cam.orthographic ? cam.orthographicSize * 2f : 2f * dist * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return h / Mathf.Max(1, Screen.height);
        }

        // Takes over a camera or target that others moved since the last pose this script set.
        private void Sync()
        {
            // On any outside change, yaw and pitch are recomputed from the direction; distance is
            // never stored, it is read from the transforms.
            if (transform.position != appliedPos || transform.rotation != appliedRot || target.position != appliedTarget)
            {
                DirToAngles(transform.position - target.position, yaw, out yaw, out pitch);
                Remember();
            }
        }

        private void Remember()
        {
            appliedPos = transform.position;
            appliedRot = transform.rotation;
            appliedTarget = target.position;
        }

        // yaw/pitch of a camera that sits at target + dir looking at the target; a vertical dir keeps the old yaw
        private static void DirToAngles(Vector3 dir, float oldYaw, out float newYaw, out float newPitch)
        {
            Vector3 n = dir.normalized;
            // A camera above its target gets positive pitch and looks down; a camera at target +
            // (0,0,-10) gets yaw 0 and looks along +Z.
            newPitch = Mathf.Asin(Mathf.Clamp(n.y, -1f, 1f)) * Mathf.Rad2Deg;
            // A straight-up or straight-down direction has no yaw, so the old one is kept.
            newYaw = new Vector2(n.x, n.z).magnitude < 1e-4f ? oldYaw : Mathf.Atan2(-n.x, -n.z) * Mathf.Rad2Deg;
        }

        // An orthographic view keeps its size to distance ratio (a fit sets the size to half the distance).
        private void ApplyPose(Vector3 t, float newYaw, float newPitch, float dist, bool fitSize = false)
        {
            float oldDist = distance;
            yaw = newYaw;
            pitch = newPitch;
            Quaternion rot = Quaternion.Euler(pitch, yaw, 0f);
            // The camera stands dist back along its view direction from the target.
            Vector3 pos = t - rot * Vector3.forward * dist;
            // In perspective only, a camera below 0.5 is lifted to that height and re-aimed at the
            // target, while the stored yaw and pitch keep the requested values.
            if (enableHightLimit && pos.y < MinHeight && !cam.orthographic)
            {
                pos.y = MinHeight;
                if ((t - pos).sqrMagnitude > 1e-6f)
                {
                    rot = Quaternion.LookRotation(t - pos);
                }
            }
            target.position = t;
            transform.position = pos;
            transform.rotation = rot;
            if (cam.orthographic && (fitSize || oldDist > 1e-4f))
            {
                // Size scales with distance (size 5 at distance 10 becomes 10 at distance 20), a
                // fit sets it to half the distance, and it never goes below 0.1; a near-zero old
                // distance skips scaling to avoid dividing by it.
                cam.orthographicSize = Mathf.Max(fitSize ? dist * 0.5f : cam.orthographicSize * dist / oldDist, 0.1f);
            }
            Remember();
        }

        // The camera at target + dir looking at the target: sets its yaw and pitch from where it stands.
        public void ResetByTarget()
        {
            StopFlying();
            // The current heading serves as the fallback yaw when the camera looks straight down.
            DirToAngles(transform.position - target.position, transform.eulerAngles.y, out yaw, out pitch);
            ApplyPose(target.position, yaw, pitch, Mathf.Max(distance, MinDistance));
        }

        // The distance at which a sphere of the radius fills the view.
        private float FitDistance(float radius)
        {
            if (cam.orthographic)
            {
                // Twice the radius, with a fit then setting the size to half the distance, leaves
                // the orthographic half-height equal to the radius.
                return radius * 2f;
            }
            float half = cam.fieldOfView * 0.5f * Mathf.Deg2Rad;
            // The horizontal half-angle comes from the vertical one and the aspect, and the
            // smaller one is used so the sphere fits both ways; e.g. fov 60 and radius 5 give 5 /
            // sin 30° = 10 when the aspect is at least 1.
            float halfH = Mathf.Atan(Mathf.Tan(half) * cam.aspect);
            return radius / Mathf.Sin(Mathf.Min(half, halfH));
        }

        private Vector3 FitCameraPos(Vector3 center, float radius, Vector3 dir)
        {
            // A sizeless target, such as a single point, uses defaultRadius.
            if (radius < 1e-3f)
            {
                radius = defaultRadius;
            }
            if (dir.sqrMagnitude < 1e-8f)
            {
                // With no direction given, the current viewing direction is kept.
                dir = transform.position - target.position;
            }
            return center + dir.normalized * FitDistance(radius);
        }

        public void FitBestView(Vector3 center, float radius, Vector3 dir)
        {
            StopFlying();
            Sync();
            Vector3 pos = FitCameraPos(center, radius, dir);
            float newYaw, newPitch;
            DirToAngles(pos - center, yaw, out newYaw, out newPitch);
            ApplyPose(center, newYaw, newPitch, Vector3.Distance(pos, center), true);
        }

        public void FitBestView(Bounds bounds, Vector3 dir)
        {
            // The radius is half the box diagonal: a 2×2×2 box gives extents (1,1,1) and about
            // 1.73.
            FitBestView(bounds.center, bounds.extents.magnitude, dir);
        }

        public void FitBestView(GameObject go, Vector3 dir)
        {
            FitBestView(ObjectUtil.CalculateBounds(go), dir);
        }

        public void FitBestView(Transform t, Vector3 dir)
        {
            FitBestView(ObjectUtil.CalculateBounds(t), dir);
        }

        public void FitBestView(GameObject go)
        {
            FitBestView(go, transform.position - target.position);
        }

        // pulls the camera back from its target by the amount
        public void PunchDistance(float amount)
        {
            Sync();
            // A negative amount moves closer, stopping at 0.5.
            ApplyPose(target.position, yaw, pitch, Mathf.Max(distance + amount, MinDistance));
        }

        public void FlyToBest(Bounds bounds, Vector3 dir, bool immediately)
        {
            if (immediately)
            {
                FitBestView(bounds, dir);
                return;
            }
            FlyTo(FitCameraPos(bounds.center, bounds.extents.magnitude, dir), bounds.center, FlyTime, null);
        }

        public void FlyTo(Vector3 camPos, Vector3 targetPos, float time)
        {
            FlyTo(camPos, targetPos, time, null);
        }

        // Moves over the frames of the given seconds, turning around the target, then calls back.
        public void FlyTo(Vector3 camPos, Vector3 targetPos, float time, Action onComplete)
        {
            StopFlying();
            Sync();
            Flying = true;
            // StopFlying has already ended any running flight, and ++flight gives this coroutine
            // the current number.
            StartCoroutine(Fly(++flight, camPos, targetPos, time, onComplete));
        }

        private IEnumerator Fly(int id, Vector3 camPos, Vector3 targetPos, float time, Action onComplete)
        {
            Vector3 t0 = target.position;
            float yaw0 = yaw, pitch0 = pitch, d0 = distance;
            float yaw1, pitch1;
            DirToAngles(camPos - targetPos, yaw0, out yaw1, out pitch1);
            // yaw1 is wrapped to within 180 degrees of yaw0 so the turn takes the short way: 170
            // to -170 becomes 170 to 190.
            yaw1 = yaw0 + Mathf.Repeat(yaw1 - yaw0 + 180f, 360f) - 180f;
            float d1 = Mathf.Max(Vector3.Distance(camPos, targetPos), MinDistance);
            // A time of zero or less skips the loop and jumps straight to the final pose.
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                float k = Mathf.Clamp01(elapsed / time);
                // Smoothstep easing, so the flight starts and ends slowly.
                k = k * k * (3f - 2f * k);
                ApplyPose(Vector3.Lerp(t0, targetPos, k), Mathf.Lerp(yaw0, yaw1, k), Mathf.Lerp(pitch0, pitch1, k), Mathf.Lerp(d0, d1, k));
                yield return null;
                // A flight that was stopped or replaced ends here without setting its final pose
                // or calling back.
                if (id != flight)
                {
                    yield break;
                }
            }
            // Flying is cleared before the callback, so the callback can start another flight.
            ApplyPose(targetPos, yaw1, pitch1, d1);
            Flying = false;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void StopFlying()
        {
            flight++;
            Flying = false;
        }

        // snapshot module (BaseApp registers it with SnapshotManager as "OrbitCamera")
        public JsonData Snapshot()
        {
            JsonData jd = new JsonData();
            jd["pos"] = StringConverter.ToString(transform.position);
            jd["target"] = StringConverter.ToString(target.position);
            jd["ortho"] = cam.orthographic;
            // Stored as a double, since LitJson's JsonData takes no float.
            jd["size"] = (double)cam.orthographicSize;
            return jd;
        }

        public void Recover(JsonData data)
        {
            // The projection switches at once, but the saved size is set only when the flight
            // finishes; during the flight ApplyPose scales the size with distance.
            cam.orthographic = bool.Parse(data["ortho"].ToString());
            float size = float.Parse(data["size"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            FlyTo(StringConverter.ParseVector3(data["pos"].ToString()), StringConverter.ParseVector3(data["target"].ToString()), FlyTime, () =>
            {
                if (cam.orthographic)
                {
                    cam.orthographicSize = size;
                }
            });
        }

        public bool IsRecoverOk()
        {
            // A flight that was stopped also counts as done.
            return !Flying;
        }
    }
}
