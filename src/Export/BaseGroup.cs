/*
 * Holds the child list for export nodes that own other nodes. Adding or removing a child also sets
 * or clears that child's Parent.
 */
using System.Collections.Generic;

namespace Dranonor.Export
{
	public class BaseGroup : BaseClass
	{
        // 孩子
        protected List<BaseClass> mChildrenList = new List<BaseClass>();
        // 孩子集合
        public List<BaseClass> ChildrenList
        {
            get { return mChildrenList; }
        }

		public BaseGroup()
		{}

        public BaseGroup(BaseObject obj, BaseClass pt) : base(obj, pt)
		{ }

        // 移除孩子
        public void RemoveChild(BaseClass child)
        {
            mChildrenList.Remove(child);
            child.Parent = null;
        }
        // 添加孩子
        public void AddChild(BaseClass child)
        {
            // A child already in the list (by Equals) is ignored, so its Parent is not reassigned.
            for (int i = 0; i < mChildrenList.Count; ++i)
            {
                if (mChildrenList[i].Equals(child))
                {
                    return;
                }
            }
            child.Parent = this;
            mChildrenList.Add(child);
        }
	}
}
