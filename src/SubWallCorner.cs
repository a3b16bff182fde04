/*
 * Provides a wall corner owned by a parent Wall. It registers in subCornerList under
 * subCornerRoot, and Clear destroys its walls and prefab before unregistering.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class SubWallCorner : WallCorner
    {
        protected override void NotifyParentChanged()
        {
            Wall wall = parentObject as Wall;
            wall.subCornerList.Add(this);

            transform.parent = wall.subCornerRoot;
        }

        public override void Clear()
        {
            // Each attached wall is destroyed through ObjectManager before the corner's own
            // prefab.
            for (int i = 0; i < Walls.Count; i++)
            {
                ObjectManager.Instance.DestroyObject(Walls[i]);
            }

            Destroy(mPrefab);
            Wall wall = parentObject as Wall;
            wall.subCornerList.Remove(this);

            transform.parent = null; 
        }
    }
}
