/*
 * Spreads the children of a target object apart with iTween, placing child i at this object's
 * position plus i times targetDistance, and can move them back. Execute records each child's start
 * position in rawPosDic and its destination in targetPosDic, then starts one-second linear moves.
 * UnExecute moves the children back to rawPosDic, and Restore snaps them there at once; SetTarget
 * and OnDestroy call Restore first. The two handler fields report when each animation ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloorSplitModifer : MonoBehaviour
{
    public delegate void AnimationEndHandler();

    private GameObject target;

    private Dictionary<GameObject, Vector3> rawPosDic = new Dictionary<GameObject, Vector3>();
    private Dictionary<GameObject, Vector3> targetPosDic = new Dictionary<GameObject, Vector3>();

    /// <summary>
    /// Default spacing: with (0,8,0) the child at index 2 goes 16 units above this object.
    /// </summary>
    private Vector3 targetDistance = new Vector3(0,8,0);

    /// <summary>
    /// Set by UnExecute; after either animation completes it decides whether the component destroys
    /// itself.
    /// </summary>
    private bool autoRemove;

    public AnimationEndHandler OnExecuteEnd;
    public AnimationEndHandler OnUnExecuteEnd;

    //分裂动画完成触发 停止ITWEEN返回初始位置
    private void OnUnExecuteAnimComplete()
    {
        // Stops any running tweens and snaps every child to its recorded start position before the
        // callback runs.
        this.Restore();

        if (autoRemove) Destroy(this);

        if (OnUnExecuteEnd != null) {
            OnUnExecuteEnd();
        }
    }

    private void OnExecuteAnimComplete()
    {
        foreach (var pair in targetPosDic)
        {
            iTween.Stop(pair.Key);
        }

        if (autoRemove) Destroy(this);

        if (OnExecuteEnd != null) {
            OnExecuteEnd();
        }
    }

    private void Start()
    {
        this.SetTarget(this.gameObject);
        this.Execute();
    }

    private void OnDestroy()
    {
        this.Restore();
    }

    public void SetTarget(GameObject obj)
    {
        // Putting the old target's children back before switching keeps them from being left
        // spread out when the dictionaries are rebuilt for the new target.
        this.Restore();
        this.target = obj;
        this.Execute();
    }

    public void SetTarget(GameObject obj, Vector3 distance)
    {
        this.Restore();
        this.target = obj;
        this.targetDistance = distance;
        this.Execute();
    }

    public void Execute()
    {
        if (!target) return;

        //记录原始位置
        targetPosDic.Clear();
        rawPosDic.Clear();
        for (int i = 0; i < target.transform.childCount; i++)
        {
            var child = target.transform.GetChild(i);
            // Positions are in world space, and each destination is measured from this component's
            // transform, not the target's.
            rawPosDic.Add(child.gameObject, child.position);
            //计算目标位置
            targetPosDic.Add(child.gameObject, this.transform.position + (targetDistance * i));
        }

        //移到目标地点
        foreach (var pair in targetPosDic)
        {
            // Each child gets its own one-second linear tween. The move of this object to where it
            // already is, which follows, serves only as a matching one-second timer whose
            // oncomplete message calls OnExecuteAnimComplete.
            iTween.MoveTo(pair.Key, iTween.Hash("position", pair.Value, "time", 1,"delay",0, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
        }

        //节点动画
        iTween.MoveTo(this.gameObject, iTween.Hash("position", this.transform.position,"time",1,"delay",0,
            "oncomplete", "OnExecuteAnimComplete",
            "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
    }

    public void UnExecute(bool remove)
    {
        // Without a target nothing was recorded, so there is nothing to move back.
        if (!target) return;

        this.autoRemove = remove;

        //移到原始地点
        foreach (var pair in rawPosDic)
        {
            iTween.MoveTo(pair.Key, iTween.Hash("position", pair.Value, "time", 1, "delay", 0, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
        }

        //节点动画
        iTween.MoveTo(this.gameObject, iTween.Hash("position", this.transform.position, "time", 1, "delay", 0,
            "oncomplete", "OnUnExecuteAnimComplete",
            "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
     
    }

    public void Restore()
    {
        if (!target) return;

        foreach (var pair in targetPosDic)
        {
            iTween.Stop(pair.Key);
        }
        for (int i = 0; i < this.target.transform.childCount; i++)
        {
            var child = target.transform.GetChild(i);
            // Every current child must have been recorded by Execute; the indexer throws
            // KeyNotFoundException for a child that was not.
            child.position = rawPosDic[child.gameObject];
        }

    }
}
