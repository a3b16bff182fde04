/*
 * Rebuilds the room polygons of a floor plan from directed wall edges, and offers geometry helpers
 * for rooms. The two update methods gather edges from affected rooms' outlines, minus matching
 * deleted or inserted segments; UpdateRooms_new also adds new walls in both directions, and the
 * full rebuild adds every wall in both directions. All of them feed AutoDetectRoomCorners_new,
 * which turns points into shared indices and has GeometricAlgorithm trace polygons. Each polygon
 * becomes a RoomAlgoritmData with an outer ring and hole rings stored as indices into its points.
 * Other helpers find a storey's outside walls, build flat floor meshes and compare or nest rooms.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dranonor
{
    /// <summary>
    /// Has only static methods plus an empty constructor, so nothing is kept between calls.
    /// </summary>
    public class RoomAlgorithm
    {
        public RoomAlgorithm()
        {

        }

        #region Web New

        /// <summary>
        /// Finds the rooms that lose an edge to a deleted segment and gathers each such room's
        /// remaining directed edges. Those edges are traced again into new room data. Rooms that no
        /// deleted segment touches add no edges, so they do not appear in the output list.
        /// </summary>
        public static void UpdateRooms_delete(List<Vector2[]> deleteWalls_segments, FloorPlan mManager, out List<RoomAlgoritmData> room_algorithm_data_list)
        {
            List<Room> allrooms = mManager.roomList;
            List<DVector3> starts = new List<DVector3>();
            List<DVector3> ends = new List<DVector3>();
            // With no deleted segments nothing is collected, and detection still runs on empty
            // edge lists.
            if (deleteWalls_segments.Count > 0)
            {
                foreach (Room r in allrooms)
                {
                    // Rooms tagged "Finish" are never checked and never add edges.
                    if (r.tag == "Finish")
                    {
                        continue;
                    }
                    var should_update_this_room = false;
                    var outside_poly = r.room_algorithm_data.outside_poly;
                    var inside_poly_list = r.room_algorithm_data.inside_poly_list;
                    // Segments are 2D, so a segment's x and y are matched against a polygon
                    // point's x and z, with y ignored. Either direction counts: segment
                    // (0,0)-(5,0) matches the edge from (5,0,0) to (0,0,0).
                    if (outside_poly != null)
                    {
                        for (int i = 0; i < outside_poly.Count; i++)
                        {
                            DVector3 start = outside_poly[i];
                            DVector3 end = outside_poly[(i + 1) % outside_poly.Count];
                            foreach (var seg in deleteWalls_segments)
                            {
                                if ((GeometricAlgorithm.IsEqualDouble(seg[0].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, start.z)
                                    && GeometricAlgorithm.IsEqualDouble(seg[1].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, end.z))
                                    || (GeometricAlgorithm.IsEqualDouble(seg[0].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, end.z)
                                    && GeometricAlgorithm.IsEqualDouble(seg[1].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, start.z))
                                       )
                                {
                                    should_update_this_room = true;
                                    goto Exit;
                                }
                            }
                            if (should_update_this_room)
                                break;
                        }
                    }
                    else
                    {
                        // A room with no outer ring is always rebuilt; its holes are still read
                        // after the jump.
                        should_update_this_room = true;
                        goto Exit;
                    }
                    if (inside_poly_list != null)
                    {
                        for (int i = 0; i < inside_poly_list.Count; i++)
                        {
                            List<DVector3> inner_poly = inside_poly_list[i];
                            for (int j = 0; j < inner_poly.Count; j++)
                            {
                                DVector3 start = inner_poly[j];
                                DVector3 end = inner_poly[(j + 1) % inner_poly.Count];
                                foreach (var seg in deleteWalls_segments)
                                {
                                    if ((GeometricAlgorithm.IsEqualDouble(seg[0].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, start.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, end.z))
                                       || (GeometricAlgorithm.IsEqualDouble(seg[0].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, end.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, start.z))
                                       )
                                    {
                                        should_update_this_room = true;
                                        goto Exit;
                                    }
                                }
                                if (should_update_this_room)
                                    break;
                            }
                        }
                    }

                    Exit:
                    if (should_update_this_room)
                    {
                        // Outer-ring edges are collected only for rooms that have an outer ring;
                        // hole edges are collected for every affected room.
                        if (r.room_algorithm_data.isPositive)
                        {
                            for (int i = 0; i < outside_poly.Count; i++)
                            {
                                DVector3 start = outside_poly[i];
                                DVector3 end = outside_poly[(i + 1) % outside_poly.Count];
                                var edgeUnmatched = true;
                                foreach (var seg in deleteWalls_segments)
                                {
                                    if ((GeometricAlgorithm.IsEqualDouble(seg[0].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, start.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, end.z))
                                       || (GeometricAlgorithm.IsEqualDouble(seg[0].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, end.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, start.z))
                                       )
                                    {
                                        edgeUnmatched = false;
                                        break;
                                    }
                                }
                                // Kept edges keep the direction the ring already has, because the
                                // detector works on one-way lines.
                                if (edgeUnmatched)
                                {
                                    starts.Add(start);
                                    ends.Add(end);
                                }
                            }
                        }
                        foreach (List<DVector3> inner_poly in inside_poly_list)
                        {
                            for (int j = 0; j < inner_poly.Count; j++)
                            {
                                DVector3 start = inner_poly[j];
                                DVector3 end = inner_poly[(j + 1) % inner_poly.Count];
                                var edgeUnmatched = true;
                                foreach (var seg in deleteWalls_segments)
                                {
                                    if ((GeometricAlgorithm.IsEqualDouble(seg[0].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, start.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, end.z))
                                       || (GeometricAlgorithm.IsEqualDouble(seg[0].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, end.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, start.z))
                                       )
                                    {
                                        edgeUnmatched = false;
                                        break;
                                    }
                                }
                                if (edgeUnmatched)
                                {
                                    starts.Add(start);
                                    ends.Add(end);
                                }
                            }
                        }
                    }
                }
            }
            // The output list is always new, even when nothing was collected.
            room_algorithm_data_list = new List<RoomAlgoritmData>();

            AutoDetectRoomCorners_new(mManager.wallList, mManager.cornerList, starts, ends, ref room_algorithm_data_list);
        }

        /// <summary>
        /// Adds each new wall as two opposite directed edges. It also collects the directed edges
        /// of every room a new wall may cut, leaving out edges that match an inserted segment, and
        /// then traces all of them into fresh room data.
        /// </summary>
        public static void UpdateRooms_new(List<Wall> newWalls, List<Vector2[]> inserted_wall_segments, FloorPlan mManager, out List<RoomAlgoritmData> room_algorithm_data_list)
        {
            List<Room> allrooms = mManager.roomList;
            List<DVector3> starts = new List<DVector3>();
            List<DVector3> ends = new List<DVector3>();
            if (newWalls.Count > 0)
            {
                // Each wall gives two edges, A→B and B→A, so traced polygons can run around either
                // side of it.
                foreach (Wall w in newWalls)
                {
                    starts.Add(new DVector3(w.StartCorner.Position.x, w.StartCorner.Position.y, w.StartCorner.Position.z));
                    ends.Add(new DVector3(w.EndCorner.Position.x, w.EndCorner.Position.y, w.EndCorner.Position.z));

                    starts.Add(new DVector3(w.EndCorner.Position.x, w.EndCorner.Position.y, w.EndCorner.Position.z));
                    ends.Add(new DVector3(w.StartCorner.Position.x, w.StartCorner.Position.y, w.StartCorner.Position.z));
                }
                foreach (Room r in allrooms)
                {
                    if (r.tag == "Finish")
                    {
                        continue;
                    }
                    var should_update_this_room = false;

                    #region new
                    // Tests the walls one by one, and the first wall found to touch the room ends
                    // the search.
                    foreach (var w in newWalls)
                    {
                        DVector3 w_start = new DVector3(w.StartCorner.Position.x, w.StartCorner.Position.y, w.StartCorner.Position.z);
                        DVector3 w_end = new DVector3(w.EndCorner.Position.x, w.EndCorner.Position.y, w.EndCorner.Position.z);
                        var outside_poly1 = r.room_algorithm_data.outside_poly;
                        var inside_poly_list1 = r.room_algorithm_data.inside_poly_list;
                        // A room without an outer ring is rebuilt for any new wall.
                        if (outside_poly1 != null && r.room_algorithm_data.isPositive)
                        {
                            #region fast filter
                            // Bounding-box rejection: the wall is skipped when both its endpoints
                            // lie past the same side. Bound's x range is compared with positions'
                            // x and its y range with z. For example, with xMin 2, a wall from x=0
                            // to x=1 is skipped.
                            if (r.Bound.xMin > w.StartCorner.Position.x && r.Bound.xMin > w.EndCorner.Position.x)
                            {
                                continue;
                            }
                            if (r.Bound.xMax < w.StartCorner.Position.x && r.Bound.xMax < w.EndCorner.Position.x)
                            {
                                continue;
                            }
                            if (r.Bound.yMax < w.StartCorner.Position.z && r.Bound.yMax < w.EndCorner.Position.z)
                            {
                                continue;
                            }
                            if (r.Bound.yMin > w.StartCorner.Position.z && r.Bound.yMin > w.EndCorner.Position.z)
                            {
                                continue;
                            }
                            #endregion
                            #region normal filter
                            // When both endpoints are outside the outer ring, the wall matters
                            // only if it properly crosses one of the ring's edges. Otherwise this
                            // wall is ignored.
                            if (outside_poly1 != null && GeometricAlgorithm.InsidePolygon(outside_poly1, w_end) == GeometricAlgorithm.RelationType.OUTSIDE && GeometricAlgorithm.InsidePolygon(outside_poly1, w_start) == GeometricAlgorithm.RelationType.OUTSIDE)
                            {
                                for (int i = 0; i < outside_poly1.Count; i++)
                                {
                                    DVector3 start = outside_poly1[i];
                                    DVector3 end = outside_poly1[(i + 1) % outside_poly1.Count];
                                    if (GeometricAlgorithm.ProperIntersection(start, end, w_start, w_end))
                                    {
                                        should_update_this_room = true;
                                        goto Exit;
                                    }
                                }
                                if (!should_update_this_room)
                                {
                                    continue;
                                }
                            }

                            // A wall with both endpoints inside the same hole cannot change the
                            // room, so it is skipped.
                            var is_inner_outside = false;
                            foreach (var inner_poly in inside_poly_list1)
                            {
                                if (GeometricAlgorithm.InsidePolygon(inner_poly, w_end) == GeometricAlgorithm.RelationType.INSIDE && GeometricAlgorithm.InsidePolygon(inner_poly, w_start) == GeometricAlgorithm.RelationType.INSIDE)
                                {
                                    is_inner_outside = true;
                                    break;
                                }
                            }
                            if (is_inner_outside)
                                continue;

                            // Reached by a crossing found above, or by a wall with an endpoint
                            // inside or on the outer ring that is not wholly inside one hole.
                            Exit:
                            should_update_this_room = true;
                            #endregion
                        }
                        else
                        {
                            should_update_this_room = true;
                        }
                        if (should_update_this_room)
                        {
                            break;
                        }
                    }
                    #endregion

                    if (should_update_this_room)
                    {
                        if (r.room_algorithm_data.isPositive)
                        {
                            var outside_poly = r.room_algorithm_data.outside_poly;
                            for (int i = 0; i < outside_poly.Count; i++)
                            {
                                DVector3 start = outside_poly[i];
                                DVector3 end = outside_poly[(i + 1) % outside_poly.Count];
                                var edgeUnmatched = true;
                                // Room edges that match an inserted segment in either direction
                                // are left out. All other ring edges go into the edge list.
                                foreach (var seg in inserted_wall_segments)
                                {
                                    if ((GeometricAlgorithm.IsEqualDouble(seg[0].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, start.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, end.z))
                                       || (GeometricAlgorithm.IsEqualDouble(seg[0].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, end.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, start.z))
                                       )
                                    {
                                        edgeUnmatched = false;
                                        break;
                                    }
                                }
                                if (edgeUnmatched)
                                {
                                    starts.Add(start);
                                    ends.Add(end);
                                }

                            }
                        }
                        // Hole edges are gathered for every affected room, whether or not it has
                        // an outer ring.
                        var inner_poly_list = r.room_algorithm_data.inside_poly_list;
                        foreach (List<DVector3> inner_poly in inner_poly_list)
                        {
                            for (int j = 0; j < inner_poly.Count; j++)
                            {
                                DVector3 start = inner_poly[j];
                                DVector3 end = inner_poly[(j + 1) % inner_poly.Count];
                                var edgeUnmatched = true;
                                foreach (var seg in inserted_wall_segments)
                                {
                                    if ((GeometricAlgorithm.IsEqualDouble(seg[0].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, start.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, end.z))
                                       || (GeometricAlgorithm.IsEqualDouble(seg[0].x, end.x) && GeometricAlgorithm.IsEqualDouble(seg[0].y, end.z)
                                        && GeometricAlgorithm.IsEqualDouble(seg[1].x, start.x) && GeometricAlgorithm.IsEqualDouble(seg[1].y, start.z))
                                       )
                                    {
                                        edgeUnmatched = false;
                                        break;
                                    }
                                }
                                if (edgeUnmatched)
                                {
                                    starts.Add(start);
                                    ends.Add(end);
                                }
                            }
                        }
                    }
                }
            }
            room_algorithm_data_list = new List<RoomAlgoritmData>();

            // Only the new walls and the affected rooms' edges are traced; other rooms are not
            // part of this result.
            AutoDetectRoomCorners_new(mManager.wallList, mManager.cornerList, starts, ends, ref room_algorithm_data_list);
        }

        /// <summary>
        /// Wraps the detailed overload and packs each traced polygon into a RoomAlgoritmData. It
        /// relies on outside_polys and inside_poly_lists being index-parallel with the surround
        /// point list.
        /// </summary>
        public static void AutoDetectRoomCorners_new(List<Wall> wallsList, List<WallCorner> cornerList, List<DVector3> start_points, List<DVector3> end_points,
           ref List<RoomAlgoritmData> room_algorithm_data_list)
        {
            List<List<DVector3>> outside_polys;
            List<List<List<DVector3>>> inside_poly_lists;

            List<List<WallCorner>> detectedCornersList;
            List<List<Wall>> detectedWallsList;
            List<List<DVector3>> detectedSurroundPointsList;

            AutoDetectRoomCorners_new(wallsList, cornerList, start_points, end_points, out detectedCornersList, out detectedWallsList,
                out detectedSurroundPointsList, out outside_polys, out inside_poly_lists);

            for (int i = 0; i < detectedSurroundPointsList.Count; i++)
            {
                RoomAlgoritmData rad = new RoomAlgoritmData();
                rad.mSurroundPoints = detectedSurroundPointsList[i];
                // A polygon without an outer ring is marked not to be built.
                if (outside_polys[i] == null)
                {
                    rad.mShouldBuild = false;
                }
                else
                {
                    rad.mShouldBuild = true;
                }

                // The index lists of the new data start empty, so the conversion fills them from
                // scratch.
                TurnDVectorToIndex(detectedSurroundPointsList[i], outside_polys[i], inside_poly_lists[i],
                    ref rad.outside_poly_index, ref rad.inside_poly_list_index);
                room_algorithm_data_list.Add(rad);
            }

        }

        /// <summary>
        /// Turns parallel start and end point lists into directed edges over shared point indices,
        /// then has GeometricAlgorithm trace polygons together with their outer and hole rings.
        /// Each polygon is then matched to wall corners and walls.
        /// </summary>
        public static void AutoDetectRoomCorners_new(List<Wall> wallsList, List<WallCorner> cornerList, List<DVector3> start_points, List<DVector3> end_points,
            out List<List<WallCorner>> detectedCornersList, out List<List<Wall>> detectedWallsList, out List<List<DVector3>> detectedPointsList, out List<List<DVector3>> outside_polys, out List<List<List<DVector3>>> inside_poly_lists)
        {
            List<DVector3> pointList = new List<DVector3>();
            List<int> start_point_index = new List<int>();
            List<int> end_point_index = new List<int>();

            Dictionary<DVector3, int> existed_points_to_index = new Dictionary<DVector3, int>();

            // Each distinct point gets one index. For edges A→B and B→A, pointList is [A, B],
            // start indices are [0, 1] and end indices are [1, 0].
            for (int i = 0; i < start_points.Count; i++)
            {
                DVector3 start = start_points[i];
                DVector3 end = end_points[i];
                // Points merge only when DVector3's equality and hash say they are the same.
                if (existed_points_to_index.ContainsKey(start))
                {
                    start_point_index.Add(existed_points_to_index[start]);
                }
                else
                {
                    pointList.Add(start);
                    existed_points_to_index.Add(start, pointList.Count - 1);
                    start_point_index.Add(pointList.Count - 1);
                }

                if (existed_points_to_index.ContainsKey(end))
                {
                    end_point_index.Add(existed_points_to_index[end]);
                }
                else
                {
                    pointList.Add(end);
                    existed_points_to_index.Add(end, pointList.Count - 1);
                    end_point_index.Add(pointList.Count - 1);
                }
            }

            outside_polys = new List<List<DVector3>>();
            inside_poly_lists = new List<List<List<DVector3>>>();
            List<List<DVector3>> detectedPolyList = GeometricAlgorithm.DetectPolygonsFromSingleDirectionLines(start_point_index, end_point_index, pointList, ref outside_polys, ref inside_poly_lists);

            detectedWallsList = new List<List<Wall>>();
            List<List<WallCorner>> detectedCornersLs = new List<List<WallCorner>>();
            if (detectedPolyList != null)
            {
                foreach (List<DVector3> points in detectedPolyList)
                {
                    List<WallCorner> cornerList_current = new List<WallCorner>();
                    List<Wall> wallList_current = new List<Wall>();
                    // Each polygon point maps to the first corner at about the same position. A
                    // corner is recorded once, and points with no corner are skipped.
                    foreach (DVector3 p in points)
                    {
                        for (int j = 0; j < cornerList.Count; j++)
                        {
                            WallCorner corner = cornerList[j];
                            Vector3 v_corner = corner.Position;
                            if (Util.IsVector3ApproximatelyEqual(v_corner, p.ToVector3()))
                            {
                                if (!cornerList_current.Contains(corner))
                                {
                                    cornerList_current.Add(corner);
                                }
                                break;
                            }
                        }
                    }
                    // Polygons with fewer than two matched corners add no entry to the corner and
                    // wall lists, so those lists can be shorter than detectedPointsList and their
                    // indices need not line up.
                    if (cornerList_current.Count >= 2)
                    {
                        detectedCornersLs.Add(cornerList_current);
                        // Corners are paired cyclically, last to first, and every wall that has
                        // both corners of a pair is added once.
                        for (int k = 0; k < cornerList_current.Count; k++)
                        {
                            WallCorner start_corner = cornerList_current[k];
                            WallCorner end_corner;
                            if (k == cornerList_current.Count - 1)
                                end_corner = cornerList_current[0];
                            else
                                end_corner = cornerList_current[k + 1];
                            for (int m = 0; m < wallsList.Count; m++)
                            {
                                if (wallsList[m].IsCorner(start_corner) && wallsList[m].IsCorner(end_corner) && !wallList_current.Contains(wallsList[m]))
                                    wallList_current.Add(wallsList[m]);
                            }
                        }
                        detectedWallsList.Add(wallList_current);
                    }
                }
            }
            // The point list comes straight from the tracer, so it can be null when no polygons
            // are returned.
            detectedPointsList = detectedPolyList;
            detectedCornersList = detectedCornersLs;
        }

        /// <summary>
        /// Linear search by ==; returns the first match, or -1 when the point is absent.
        /// </summary>
        private static int GetIndexFromAll(List<DVector3> source, DVector3 target)
        {
            for (int i = 0; i < source.Count; ++i)
            {
                if (target == source[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Appends to the given lists the position of each ring point within the surround points. A
        /// point that is not found is stored as -1.
        /// </summary>
        public static void TurnDVectorToIndex(List<DVector3> surround, List<DVector3> outside_poly, List<List<DVector3>> inside_poly_list, ref List<int> outside_poly_index, ref List<List<int>> inside_poly_list_index)
        {
            // A null outer ring leaves the outer index list empty, so
            // RoomAlgoritmData.outside_poly later returns null and isPositive is false.
            if (outside_poly != null)
                foreach (var out_v in outside_poly)
                {
                    outside_poly_index.Add(GetIndexFromAll(surround, out_v));
                }
            foreach (List<DVector3> inner_poly in inside_poly_list)
            {
                List<int> inner_poly_index = new List<int>();
                foreach (var in_v in inner_poly)
                {
                    inner_poly_index.Add(GetIndexFromAll(surround, in_v));
                }
                inside_poly_list_index.Add(inner_poly_index);
            }
        }
        #endregion



        #region Delete

        /// <summary>
        /// Full rebuild: every wall goes in as two opposite directed edges, and the whole plan is
        /// traced again.
        /// </summary>
        public static void AutoDetectRoomCorners(List<Wall> wallsList, List<WallCorner> cornerList, out List<RoomAlgoritmData> room_algorithm_data_list)
        {
            room_algorithm_data_list = new List<RoomAlgoritmData>();

            List<DVector3> starts = new List<DVector3>();
            List<DVector3> ends = new List<DVector3>();
            foreach (Wall w in wallsList)
            {
                DVector3 start = new DVector3(w.StartCorner.Position.x, w.StartCorner.Position.y, w.StartCorner.Position.z);
                DVector3 end = new DVector3(w.EndCorner.Position.x, w.EndCorner.Position.y, w.EndCorner.Position.z);
                starts.Add(start);
                ends.Add(end);
                starts.Add(end);
                ends.Add(start);
            }
            AutoDetectRoomCorners_new(wallsList, cornerList, starts, ends, ref room_algorithm_data_list);

        }

        #endregion

        /// <summary>
        /// Treats two segments as equal only when their points are equal in the same order.
        /// </summary>
        private class SegmentComparer : IEqualityComparer<DVector3[]>
        {
            public bool Equals(DVector3[] x, DVector3[] y)
            {
                return x[0].Equals(y[0]) && x[1].Equals(y[1]);
            }

            public int GetHashCode(DVector3[] segment)
            {
                // Multiplying the end point's hash by 31 makes the hash depend on order, so (A,B)
                // and (B,A) usually hash differently, which agrees with the ordered Equals.
                return segment[0].GetHashCode() ^ (segment[1].GetHashCode() * 31);
            }
        }

        /// <summary>
        /// Collects the walls that lie on the first hole ring of each room whose ShouldBuild is
        /// false, without duplicates.
        /// </summary>
        public static List<Wall> DetectOutsideWallsInOneStorey(List<Room> all_rooms_in_one_storey, FloorPlan mManager)
        {
            List<Wall> OutsideWalls = new List<Wall>();

            int totalRoom = all_rooms_in_one_storey.Count;

            List<Wall> wallList = mManager.wallList;

            Dictionary<DVector3[], Wall> wallCornerDic = new Dictionary<DVector3[], Wall>(new SegmentComparer());

            // Keys are built from the corners' transform positions, start then end, and a later
            // wall with the same ordered endpoints replaces an earlier one.
            for (int i = 0; i < wallList.Count; i++)
            {
                DVector3[] sepCorner = new DVector3[2];

                sepCorner[0] = new DVector3(wallList[i].StartCorner.transform.position);
                sepCorner[1] = new DVector3(wallList[i].EndCorner.transform.position);
                wallCornerDic[sepCorner] = wallList[i];
            }
            // One key array is reused for every lookup; it is only queried, never stored in the
            // dictionary.
            DVector3[] segCorner2 = new DVector3[2];

            for (int a = 0; a < totalRoom; a++)
            {
                Room room_ = all_rooms_in_one_storey[a];
                if (!room_.ShouldBuild)
                {
                    // Assumes every such room has at least one hole ring; only the first is
                    // walked, closing from its last point back to its first.
                    for (int b = 0; b < room_.room_algorithm_data.inside_poly_list[0].Count; b++)
                    {
                        DVector3 seg_start = room_.room_algorithm_data.inside_poly_list[0][b];
                        DVector3 seg_end = room_.room_algorithm_data.inside_poly_list[0][(b + 1) % room_.room_algorithm_data.inside_poly_list[0].Count];

                        segCorner2[0] = seg_start;
                        segCorner2[1] = seg_end;
                        if (wallCornerDic.ContainsKey(segCorner2))
                        {
                            Wall wall = wallCornerDic[segCorner2];
                            if (!OutsideWalls.Contains(wall))
                            {
                                OutsideWalls.Add(wall);
                            }
                        }
                        else
                        {
                            // The comparer is order-sensitive, so the reversed segment is tried
                            // when the forward one misses.
                            segCorner2[1] = seg_start;
                            segCorner2[0] = seg_end;
                            if (wallCornerDic.ContainsKey(segCorner2))
                            {
                                Wall wall = wallCornerDic[segCorner2];
                                if (!OutsideWalls.Contains(wall))
                                {
                                    OutsideWalls.Add(wall);
                                }
                            }
                        }
                    }
                }
            }
            return OutsideWalls;
        }

        /// <summary>
        /// Builds a flat, upward-facing floor mesh from a ring of points and sets the room's area.
        /// An empty list only logs a message and returns.
        /// </summary>
        public static void CreateRoomMesh(Room room, List<DVector3> cornerPointsList)
        {
            if (cornerPointsList.Count == 0)
            {
                Debug.Log("cornerPointsList is zero");
                return;
            }
            // The area is taken from the full list, repeated points included.
            double area = GeometricAlgorithm.area_of_polygon(cornerPointsList);
            List<DVector3> actualPointsList = new List<DVector3>();
            Dictionary<DVector3, int> dic = new Dictionary<DVector3, int>();
            List<int> points_order = new List<int>();

            // Repeated points share one vertex, while points_order keeps the full sequence. For
            // A,B,C,B,D that gives vertices A,B,C,D and order 0,1,2,1,3.
            foreach (DVector3 dv in cornerPointsList)
            {
                if (dic.ContainsKey(dv))
                {
                    points_order.Add(dic[dv]);
                }
                else
                {
                    actualPointsList.Add(dv);
                    dic[dv] = actualPointsList.Count - 1;
                    points_order.Add(actualPointsList.Count - 1);
                }
            }

            Vector3[] vertices = new Vector3[actualPointsList.Count];
            Vector3[] normals = new Vector3[actualPointsList.Count];
            Vector2[] uv = new Vector2[actualPointsList.Count];
            for (int i = 0; i < actualPointsList.Count; i++)
            {
                vertices[i] = actualPointsList[i].ToVector3();
            }
            for (int i = 0; i < vertices.Length; i++)
            {
                // UVs project each vertex onto x,z, so textures tile in world units; every normal
                // points up.
                uv[i] = new Vector2(vertices[i].x, vertices[i].z);
                normals[i] = Vector3.up;
            }

            // Room for n-2 triangles over the n ordered points: a 4-point square gives 6 indices.
            int[] faces = new int[3 * (points_order.Count - 2)];
            GeometricAlgorithm.Triangulation_new(actualPointsList, area, points_order, ref faces);
            room.Area = area;

            room.CreateMesh(vertices, normals, uv, faces);
        }

        /// <summary>
        /// Compares the rooms' corner positions flattened to y=0 through IsTheSamePoly.
        /// </summary>
        public static bool IsTheSameRoom(List<WallCorner> room_corner_list_a, List<WallCorner> room_corner_list_b)
        {
            return GeometricAlgorithm.IsTheSamePoly(WallCorners2DVector3List(room_corner_list_a), WallCorners2DVector3List(room_corner_list_b));
        }

        /// <summary>
        /// True only when both rooms have the same number of surround points, in the same order and
        /// starting point, with x and z equal within tolerance; y is not compared.
        /// </summary>
        public static bool IsTheSameRoomExactly(Room room1, Room room2)
        {
            List<DVector3> points1 = room1.room_algorithm_data.mSurroundPoints;
            List<DVector3> points2 = room2.room_algorithm_data.mSurroundPoints;

            if (points1.Count != points2.Count)
            {
                return false;
            }
            for (int i = 0; i < points1.Count; i++)
            {
                if (!(GeometricAlgorithm.IsEqualDouble(points1[i].x, points2[i].x) && GeometricAlgorithm.IsEqualDouble(points1[i].z, points2[i].z)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The inner room fits when its points are not outside the outer room's outer ring and none
        /// of them lies strictly inside any of that room's holes.
        /// </summary>
        public static bool IsRoomContains(Room room_tobe_outside, Room room_tobe_inside)
        {
            RoomAlgoritmData input_rad = room_tobe_inside.room_algorithm_data;
            RoomAlgoritmData existed_rad = room_tobe_outside.room_algorithm_data;

            if (GeometricAlgorithm.InsidePolygon(existed_rad.outside_poly, input_rad.mSurroundPoints) == GeometricAlgorithm.RelationType.OUTSIDE)
            {
                return false;
            }
            foreach (List<DVector3> poly_inner_inner in existed_rad.inside_poly_list)
            {
                foreach (DVector3 v3 in input_rad.mSurroundPoints)
                {
                    // A point on a hole's boundary does not reject the room, because only INSIDE
                    // is tested.
                    if (GeometricAlgorithm.InsidePolygon(poly_inner_inner, v3) == GeometricAlgorithm.RelationType.INSIDE)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps x and z and sets y to 0, so corners at different heights compare as the same
        /// position.
        /// </summary>
        public static List<DVector3> WallCorners2DVector3List(List<WallCorner> cornerList)
        {
            List<DVector3> res = new List<DVector3>();
            foreach (WallCorner wc in cornerList)
            {
                res.Add(new DVector3(wc.Position.x, 0, wc.Position.z));
            }
            return res;
        }

    }
}
