/*
 * Context menu for lofts and their points. Show stores either the selected Loft or the selected
 * LoftPoint, and OnDelete issues the matching destroy command through CommandManager. While the
 * shown object is a LeakWaterLine, Update watches its segment index and hands the object to the
 * "LeakWaterLineMenu" once that index is not -1.
 */
using UnityEngine;

namespace Dranonor
{
    public class RouteMenu : BaseMenu
    {
        protected LoftPoint loftPoint;
        protected Loft loft;
        protected LeakWaterLine waterLine;

        protected override void Init()
        {
            base.Init();
            menuTag = "Loft";
        }

        /// <summary>
        /// Accepts objects tagged "Loft" or "LoftPoint" unless their class id is the pipeline id.
        /// </summary>
        public override bool CheckType(BaseObject bo)
        {
            return bo.ClsID != ObjectFactory.CLSID_PIPELINE && (menuTag == bo.TagString || bo.TagString == "LoftPoint");
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            // waterLine is cleared first, so it stays set only when the shown loft is a
            // LeakWaterLine; a shown object sets either loft or loftPoint and clears the other.
            this.show = show;
            waterLine = null;
            if (show)
            {
                BaseObject selfBo = obj.GetComponent<BaseObject>();
                if (selfBo is Loft)
                {
                    loft = obj.GetComponent<Loft>();
                    loftPoint = null;
                    if (selfBo is LeakWaterLine)
                    {
                        waterLine = selfBo as LeakWaterLine;
                    }
                }
                else if (selfBo is LoftPoint)
                {
                    loftPoint = obj.GetComponent<LoftPoint>();
                    if (loftPoint == null)
                    {
                        Debug.LogError("routePoint == null");
                    }

                    loft = null;
                }
            }
            else
            {
                loftPoint = null;
                loft = null;
            }
            return show;
        }

        /// <summary>
        /// Both cases return the center of the selection's bounds.
        /// </summary>
        public override Vector3 GetWorldPos()
        {
            if (loft != null)
            {
                return Selector.Instance.CalculateSelectedBoundsCenter();
            }
            return Selector.Instance.CalculateSelectedBoundsCenter();
        }

        /// <summary>
        /// Deletes the whole loft according to its class id; a class id that matches none of the
        /// three cases issues no command.
        /// </summary>
        public void OnDelete()
        {
            if (loft != null)
            {
                if (loft.ClsID == ObjectFactory.CLSID_ROUTE)
                {
                    CommandManager.Instance.Execute(new CmdDestroyRoute(loft.ID));
                }
                else if (loft.ClsID == ObjectFactory.CLSID_PIPELINE)
                {
                    CommandManager.Instance.Execute(new CmdDestroyPipeLine(loft.ID));
                }
                else if (loft.ClsID == ObjectFactory.CLSID_LEAKWATERLINE)
                {
                    CommandManager.Instance.Execute(new CmdDestroyLeakWaterLine(loft.ID));
                }
            }
            if (loftPoint != null)
            {
                Loft selfLoft = loftPoint.ParentObject as Loft;
                // Removing a point from a two-point loft deletes the parent loft instead, so no
                // loft is left with a single point; with three or more points, only this point is
                // removed.
                if (selfLoft.PipePoints.Count == 2)
                {
                    if (selfLoft.ClsID == ObjectFactory.CLSID_ROUTE)
                    {
                        CommandManager.Instance.Execute(new CmdDestroyRoute(selfLoft.ID));
                    }
                    else if (selfLoft.ClsID == ObjectFactory.CLSID_PIPELINE)
                    {
                        CommandManager.Instance.Execute(new CmdDestroyPipeLine(selfLoft.ID));
                    }
                    else if (selfLoft.ClsID == ObjectFactory.CLSID_LEAKWATERLINE)
                    {
                        CommandManager.Instance.Execute(new CmdDestroyLeakWaterLine(selfLoft.ID));
                    }
                }
                else
                {
                    CommandManager.Instance.Execute(new CmdDelLoftPoint(loftPoint.ID));
                }
            }
        }

        /// <summary>
        /// Runs every frame while a leak water line is shown; any segment index other than -1
        /// switches the MiniMenu to "LeakWaterLineMenu".
        /// </summary>
        void Update()
        {
            if (waterLine == null)
            {
                return;
            }
            if (waterLine.SegmentSelectedIndex != -1)
            {
                MiniMenu.Instance.SetCurrentMenu("LeakWaterLineMenu", waterLine.gameObject);
            }
        }
    }
}
