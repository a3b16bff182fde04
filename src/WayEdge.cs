/*
 * Straight edge between two way points, with a test for whether a position lies on it.
 */
using UnityEngine;

namespace Dranonor{
	public class WayEdge
	{
		public WayPoint startWP;
		public WayPoint endWP;

		public WayEdge (WayPoint wpStart, WayPoint wpEnd)
		{
			startWP = wpStart;
			endWP = wpEnd;
		}

		/// <returns><c>true</c>, if on line was pointed, <c>false</c> otherwise.</returns>
		/// <param name="pos">Position.</param>
		public bool PointOnLine(Vector3 pos){
			// Both ends are raised one unit on y before the test.
			Vector3 start = startWP.transform.position + new Vector3 (0, 1, 0);
			Vector3 end = endWP.transform.position + new Vector3 (0, 1, 0);
			// Squared distance from pos to the infinite line through the raised ends. For example,
			// start (0,1,0), end (10,1,0) and pos (5,1.2,0) give a squared cross of 4; divided by
			// 100 that is 0.04, under 0.1, so the box checks follow.
			float dist = Vector3.Cross (pos - start, pos - end).sqrMagnitude / (end - start).sqrMagnitude;
			if (dist < 0.1f) {
				// The square root of the same 0.1 threshold pads the axis box around the segment,
				// so only points near the segment pass rather than the whole line. A zero-length
				// edge gives NaN above and so returns false.
				float tolerance = Mathf.Sqrt (0.1f);
				float x1 = Mathf.Min (start.x, end.x) - tolerance;
				float x2 = Mathf.Max (start.x, end.x) + tolerance;
				if (pos.x < x1 || pos.x > x2) {
					return false;
				}

				float y1 = Mathf.Min (start.y, end.y) - tolerance;
				float y2 = Mathf.Max (start.y, end.y) + tolerance;
				if (pos.y < y1 || pos.y > y2) {
					return false;
				}
				float z1 = Mathf.Min (start.z, end.z) - tolerance;
				float z2 = Mathf.Max (start.z, end.z) + tolerance;
				if (pos.z < z1 || pos.z > z2) {
					return false;
				}
				return true;
			}
			return false;
		}
	}
}
