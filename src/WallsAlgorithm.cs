/*
 * Static geometry helpers for walls in a floor plan: same-type overlap and intersection tests
 * delegated to GraphicAlgorithm, ordering corners along a wall, collecting crossing points per
 * wall, and cutting a wall's segment against overlapping walls. CalIntersectedInfo widens the
 * given walls with those the floor plan reports as intersecting, then runs
 * CalSingleWallIntersection on each, which asks CalWallsIntersectPos for the crossing point of
 * every non-parallel intersecting pair. GenerateSplitSegements passes each remaining piece through
 * CalOverlapInfo against every other wall, and CalOverlapInfo records the other wall's split
 * points in the splitMap it shares with AddSplitPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{

	public class WallsAlgorithm
	{

		public WallsAlgorithm ()
		{
		}

		/// <summary>
		/// Ises the wall overlap. 
		/// 判断同一类型的墙是否重合
		/// </summary>
		/// <returns><c>true</c>, if wall overlap was ised, <c>false</c> otherwise.</returns>
		/// <param name="wallA">Wall a.</param>
		/// <param name="wallB">Wall b.</param>
		public static bool IsWallOverlap (Wall wallA, Wall wallB)
		{
			// Walls match only when their runtime types are identical, so a subclass and its base
			// class are never compared.
			if (wallA.GetType ().Equals (wallB.GetType ())) {
				return GraphicAlgorithm.IsSegmentsOverlap (wallA.PathPoints, wallB.PathPoints);
			}

			return false;
		}

		/// <summary>
		/// Sorts the wall corner in order. 
		/// 根据拐角距离进行排序
		/// </summary>
		/// <param name="wall">Wall.</param>
		/// <param name="corners">Corners.</param>
		public static List<WallCorner> SortWallCorner (Wall wall, List<WallCorner> corners)
		{
			// With fewer than two corners the same list instance is returned, not a copy.
			if (corners.Count < 2) {
				return corners;
			}
			List<WallCorner> sortedList = new List<WallCorner> ();
			// Insertion sort along the wall direction: each corner goes before the first sorted
			// corner it lies behind. Direction (1,0,0) with corners at x=5,2,8 gives [5], then
			// [2,5], then [2,5,8].
			if (wall is StraightManualWall || wall is PrefabWall) {
				Vector3 wallDirection = wall.GetDirection ();
				sortedList.Add (corners [0]);
				for (int i = 1; i < corners.Count; i++) {
					int pos = -1;
					for (int j = 0; j < sortedList.Count; j++) {
						Vector3 dir = corners [i].Position - sortedList [j].Position;
						// A zero dot product counts as not behind, so corners at the same
						// projection keep their arrival order.
						if (Vector3.Dot (dir, wallDirection) < 0) {
							pos = j;
							break;
						}
					}

					if (pos != -1) {
						sortedList.Insert (pos, corners [i]);
					} else {
						sortedList.Add (corners [i]);
					}
				}
            } else {
                throw new Exception (wall.name + "is not wall type!");
			}

			return sortedList;
		}

		/// <summary>
		/// Ises the walls intersect.
		/// </summary>
		/// <returns><c>true</c>, if walls intersect was ised, <c>false</c> otherwise.</returns>
		/// <param name="wallA">Wall a.</param>
		/// <param name="wallB">Wall b.</param>
		public static bool IsWallsIntersect (Wall wallA, Wall wallB)
		{
			return GraphicAlgorithm.CheckLineSegmentIntersect (wallA.PathPoints, wallB.PathPoints);
		}

		/// <summary>
		/// 计算两面墙的交点，只支持两点构成的墙.
		/// </summary>
		/// <returns>The reletive corner.</returns>
		/// <param name="wallA">Wall a.</param>
		/// <param name="wallB">Wall b.</param>
		private static List<Vector3> CalWallsIntersectPos (Wall wallA, Wall wallB)
		{
			List<Vector3> results = new List<Vector3> ();
			// Walls with more or fewer than two path points yield an empty list.
			if (wallA.PathPoints.Length == 2 && wallB.PathPoints.Length == 2) {
				// A shared corner is the intersection itself; B's start corner is checked before
				// its end corner.
				if (wallA.StartCorner.Equals (wallB.StartCorner) || wallA.EndCorner.Equals (wallB.StartCorner)) {
					results.Add (wallB.StartCorner.Position);
				} else if (wallA.StartCorner.Equals (wallB.EndCorner) || wallA.EndCorner.Equals (wallB.EndCorner)) {
					results.Add (wallB.EndCorner.Position);
				} else {
					// An absolute dot of exactly 1 is treated as parallel: both walls are coloured
					// blue before the throw.
					if (Mathf.Abs (Vector3.Dot (wallA.GetDirection (), wallB.GetDirection ())).Equals (1)) {
						wallA.SetColor (Color.blue);
						wallB.SetColor (Color.blue);
						throw new Exception ("walls can not intersect!");
					}

					// Otherwise the two infinite lines through each wall's start corner and
					// direction are intersected.
					results.Add (GraphicAlgorithm.GetIntersectPos (wallA.StartCorner.Position, wallA.GetDirection (), 
                        wallB.StartCorner.Position, wallB.GetDirection ()));
				}
            }
            return results;
		}

		private static List<Vector3> CalSingleWallIntersection (Wall wallA, List<Wall> allWalls)
		{
			FloorPlan floorPlan = wallA.ParentObject.GetComponent<FloorPlan> ();

			List<Vector3> posList = new List<Vector3> ();
			foreach (var wallB in allWalls) {
				// A wall is never tested against itself.
				if (wallA.Equals (wallB)) {
					continue;
				}

				if (IsWallsIntersect (wallA, wallB)) {
					// Parallel pairs are dropped here, so the parallel-wall exception in
					// CalWallsIntersectPos is not reached from this path.
					if (!Mathf.Abs (Vector3.Dot (wallA.GetDirection (), wallB.GetDirection ())).Equals (1)) {
						List<Vector3> results = CalWallsIntersectPos (wallA, wallB);
	                    foreach (Vector3 currentPos in results) {
							// Crossings at wallA's own ends are skipped, so only interior points,
							// where wallA could be cut, are kept.
							if (Util.IsVector3ApproximatelyEqual (wallA.StartCorner.Position, currentPos) ||
	                            Util.IsVector3ApproximatelyEqual(wallA.EndCorner.Position, currentPos)) {
	                            continue;
	                        }
	                        posList.Add(currentPos); 
	                    }
					}
				}
			}
   
            return posList;
		}

		/// <summary>
		/// 计算与wall交叉的点，用于后续分段.
		/// </summary>
		/// <returns>The intersected information.</returns>
		/// <param name="walls">Walls.</param>
		public static Dictionary<Wall, List<Vector3>> CalIntersectedInfo (List<Wall> walls)
		{
			FloorPlan floorPlan = null;
			List<Wall> intersecteds;
			List<Wall> horizontalWallList = walls;
			// An empty input list yields an empty map.
			for (int i = 0; i < walls.Count; i++) {
				// The floor plan is looked up once, from the first wall, and reused for every
				// wall.
				if (floorPlan == null) {
					floorPlan = Util.GetFloorPlan (walls [i].ParentObject);
				}
				floorPlan.GetIntersectWalls (walls [i], out intersecteds);
				horizontalWallList = Util.MergeList (horizontalWallList, intersecteds);
			}

			Dictionary<Wall, List<Vector3>> map = new Dictionary<Wall, List<Vector3>> ();
			foreach (var wall in horizontalWallList) {
				// Each wall is tested against the whole merged list; walls with no interior
				// crossing are left out of the map.
				List<Vector3> posList = CalSingleWallIntersection (wall, horizontalWallList);
				if (posList.Count > 0) {
					map.Add (wall, posList);
				}
			}

			return map;
		}

		/// <summary>
		/// Same as the list overload, seeded with this one wall and the walls the floor plan
		/// reports as intersecting it.
		/// </summary>
		public static Dictionary<Wall, List<Vector3>> CalIntersectedInfo (Wall wall)
		{
			FloorPlan floorPlan = null;
			List<Wall> intersecteds;
			List<Wall> horizontalWallList = new List<Wall> ();
			horizontalWallList.Add (wall);
			if (floorPlan == null) {
				floorPlan = Util.GetFloorPlan (wall.ParentObject);
			}
			floorPlan.GetIntersectWalls (wall, out intersecteds);
			horizontalWallList = Util.MergeList (horizontalWallList, intersecteds);

			Dictionary<Wall, List<Vector3>> map = new Dictionary<Wall, List<Vector3>> ();
			foreach (var tempWall in horizontalWallList) {
				List<Vector3> posList = CalSingleWallIntersection (tempWall, horizontalWallList);
				if (posList.Count > 0) {
					map.Add (tempWall, posList);
				}
			}

			return map;
		}

		/// <summary>
		/// Gets the split segements. 
		/// 与相交墙进行求交集，分段，生成最终拐角为始末点的线段集合（意味着不能有切分点）.
		/// </summary>
		/// <returns><c>true</c>, if split segements was gotten, <c>false</c> otherwise.</returns>
		/// <param name="wall">Wall.</param>
		/// <param name="floorPlan">Floor plan.</param>
		public static bool GenerateSplitSegements (Wall wall, FloorPlan floorPlan, out Dictionary<Wall, List<Vector3>> splitMap, out List<Vector3[]> segs)
		{
			// Starts with the whole wall as one piece; each other wall in turn replaces every
			// piece with what CalOverlapInfo leaves of it.
			segs = new List<Vector3[]> (); 
			splitMap = new Dictionary<Wall, List<Vector3>> ();

			Vector3[] thisSegment = wall.PathPoints;
			segs.Add (thisSegment);
			List <Wall> wallList = floorPlan.wallList;
			for (int i = 0; i < wallList.Count; i++) {
				Wall tempWall = wallList [i];
				if (tempWall.Equals (wall)) {
					continue;
				}
				List <Vector3[]> newList = new List<Vector3[]> ();
				for (int j = 0; j < segs.Count; j++) {
					Util.MergeList (CalOverlapInfo (segs [j], tempWall, ref splitMap), ref newList);
				}
				segs = newList;
			}

			// Array Equals is reference equality, so false means the wall came through as the
			// untouched PathPoints array; an empty segs, where the wall is fully covered, returns
			// true.
			if (segs.Count == 1 && segs [0].Equals (thisSegment)) {
				return false;
			}
			return true;
		}

		private static List<Vector3[]> CalOverlapInfo (Vector3[] segA, Wall wallB, ref Dictionary<Wall, 
			List<Vector3>> splitMap)
		{
			List <Vector3[]> segList = new List<Vector3[]> ();
			Vector3[] pathPointB = wallB.PathPoints;
			// Non-overlapping segments fall through to the end and are returned unchanged.
			if (GraphicAlgorithm.IsSegmentsOverlap (segA, pathPointB)) {
				bool startPointIsCut = false;
				bool endPointIsCut = false;
				// An end of segA lying on wallB becomes a split point of wallB, not of segA.
				if (GraphicAlgorithm.IsPointOnSegment (segA [0], pathPointB)) {
					AddSplitPoint (wallB, segA [0], ref splitMap);
					startPointIsCut = true;
				}
				if (GraphicAlgorithm.IsPointOnSegment (segA [1], pathPointB)) {
					AddSplitPoint (wallB, segA [1], ref splitMap);
					endPointIsCut = true;
				}

				// Both ends on wallB means segA is fully covered, so nothing of it remains.
				if (endPointIsCut && startPointIsCut) {
					segList.Clear ();
					return segList;
				} else if (startPointIsCut || endPointIsCut) {
					// One end covered: the remaining piece runs from segA's uncovered end to the
					// end of wallB inside segA. For segA 0→10 and wallB 6→14 on the x axis, the
					// end at 10 is cut and the piece is 0→6.
					if (GraphicAlgorithm.IsPointOnSegment (pathPointB [0], segA)) {
						Vector3[] newSeg = null;
						if (startPointIsCut) {
							 if (Util.IsVector3ApproximatelyEqual (pathPointB [0], segA [0])) {
								newSeg = new Vector3[] { segA [1], pathPointB [1] };
							} else {
								newSeg = new Vector3[] { segA [1], pathPointB [0] };
							}
                        } else if (endPointIsCut) {
							// If wallB's first point sits on the cut end itself, wallB's other
							// point bounds the piece instead.
							if (Util.IsVector3ApproximatelyEqual (pathPointB [0], segA [1])) {
								newSeg = new Vector3[] { segA [0], pathPointB [1] };
							} else {
								newSeg = new Vector3[] { segA [0], pathPointB [0] };
							}
                        } else {
							Debug.LogWarning ("can not be happen");
						}
						segList.Add (newSeg);
					} else if (GraphicAlgorithm.IsPointOnSegment (pathPointB [1], segA)) {
						Vector3[] newSeg = null;
						if (startPointIsCut) {
							if (Util.IsVector3ApproximatelyEqual (pathPointB [1], segA [0])) {
								newSeg = new Vector3[] { segA [1], pathPointB [0] };
							} else {
								newSeg = new Vector3[] { segA [1], pathPointB [1] };
							}
						} else if (endPointIsCut) {
							if (Util.IsVector3ApproximatelyEqual (pathPointB [1], segA [1])) {
								newSeg = new Vector3[] { segA [0], pathPointB [0] };
							} else {
								newSeg = new Vector3[] { segA [0], pathPointB [1] };
							}
						} else {
							Debug.LogWarning ("can not be happen");
						}
						segList.Add (newSeg);
					}
				} else {
					// Neither end covered while overlapping means wallB lies inside segA, leaving
					// a piece on each side of it.
					Vector3 dirA = segA [1] - segA [0];
					Vector3 dirB = pathPointB [1] - pathPointB [0];
					// The sign of the dot product picks the wallB end nearer segA[0]. For segA
					// 0→10 and wallB 7→3 the dot is negative, giving 0→3 and 7→10.
					if (Vector3.Dot (dirA, dirB) > 0) {
						segList.Add (new Vector3[] { segA [0], pathPointB [0] });
						segList.Add (new Vector3[] { pathPointB [1], segA [1] });
					} else {
						segList.Add (new Vector3[] { segA [0], pathPointB [1] });
						segList.Add (new Vector3[] { pathPointB [0], segA [1] });
					}

				}
			}
			// When nothing was produced, the original segA instance is returned, which lets
			// GenerateSplitSegements detect an untouched wall.
			if (segList.Count == 0) {
				segList.Add (segA);
			}
			return segList;
		}

		private static void AddSplitPoint (Wall wall, Vector3 pos,
			ref Dictionary<Wall, List<Vector3>> splitMap)
		{
			// The list for a wall is created the first time one of its split points is recorded.
			if (!splitMap.ContainsKey (wall)) {
				splitMap.Add (wall, new List<Vector3> ());
			}
			List<Vector3> splits = splitMap [wall];
			// List.Contains uses Vector3.Equals, which compares components exactly, so nearly
			// equal points are both kept.
			if (!splits.Contains (pos)) {
				splits.Add (pos);
			} else {
				Debug.Log ("already exist point!");
			}
        }
	}
}
