/*
 * Represents a manually drawn straight wall attached to a parent Wall as a sub wall. Build
 * computes the wall's points, fills its mesh and material, and fits the selection box.
 * Registration with the parent and corner cleanup on Clear follow the same pattern as
 * SubPrefabWall.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class SubStraightManualWall : StraightManualWall
    {
        public override string Cls { get { return "SubStraightManualWall"; } }
        public override int ClsID { get { return ObjectFactory.CLSID_SUBSTRAIGHTMANUALWALL; } }

        public override void Build()
        {
            BaseBuild();

            // A zero-length wall stops after BaseBuild, so its mesh, material and selection box
            // are not updated.
            if (Length == 0)
                return;

            CalPosInfo();
            CalBasePoints();

            FillMesh();
            InitMaterial();

            // Fill selectCube
            mSelectCube.transform.localScale = new Vector3(Length, Height, Thick*1.2f);
            // The box is 20% thicker than the wall and faces the wall's horizontal normal; a zero
            // or vertical direction keeps the identity rotation.
            Vector3 dirUp = Vector3.Cross(GetDirection(), Vector3.up);
            dirUp.Normalize();
            Quaternion rotation = Quaternion.identity;
            if (!dirUp.Equals(Vector3.zero))
                rotation = Quaternion.LookRotation(dirUp, Vector3.up);
            mSelectCube.transform.localRotation = rotation;

            Vector3 center = GetCenter();
            // The centre height includes Suspend, so the box of a raised wall is raised with it.
            center.y = Height / 2f + ParentObject.transform.position.y + Suspend;
            mSelectCube.transform.position = center;

            // Applies the stored IsShowStatus after the rebuild.
            ShowWithSaveStatus(IsShowStatus);
        }

        protected override void _Switch3D(bool flag)
        {
            // When isShown is false the call does nothing, so switching modes never enables a
            // hidden wall.
            if (!isShown)
                return;

            Enable(flag);
        }

        protected override void NotifyParentChanged()
        {
            Wall wall = parentObject as Wall;
            // The parent is cast to Wall without a check. The wall is registered in subWallList,
            // then reparented under subWallRoot.
            wall.subWallList.Add(this);

            // Set parent 
            transform.parent = wall.subWallRoot;
            Util.KeepLocalYAxisIsZero(gameObject);

            BaseObject parent = this.parentObject;
            while (parent != null)
            {
                BaseObject baseObj = parent.GetComponent<BaseObject>();
                FloorPlan floor = Util.GetFloorPlan(baseObj);
                if (floor != null)
                {
                    break;
                }

                parent = parent.ParentObject;
            }
        }

        public override void Clear()
        {
            // Detaches from both corners and destroys any corner left without walls, then
            // unregisters from the parent Wall and unparents itself.
            if (StartCorner)
            {
                StartCorner.RemoveWall(this);
                if (StartCorner.Walls.Count == 0)
                {
                    ObjectManager.Instance.DestroyObject(StartCorner);
                }
            }
            if (EndCorner)
            {
                EndCorner.RemoveWall(this);
                if (EndCorner.Walls.Count == 0)
                {
                    ObjectManager.Instance.DestroyObject(EndCorner);
                }
            }
            Wall wall = parentObject as Wall;
            wall.subWallList.Remove(this);

            transform.parent = null;
        }

        public override void OnSelect()
        {
            parentObject.OnSelect();
        }
        public override void OnDeselect()
        {
            parentObject.OnDeselect();
        }
    }
}
