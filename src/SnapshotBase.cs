/*
 * Defines the module contract that the snapshot manager drives. snapshot() captures a module's
 * state as JSON, recoverClear() prepares it before a restore, recover() starts the restore, and
 * isRecoverOk() is polled until the restore has finished. The base class does nothing: snapshot()
 * returns null and isRecoverOk() returns false. Two adapters fill the contract without
 * subclassing. One forwards each call to delegates supplied at construction. The other looks up
 * public methods by name on a target object through reflection, on every call.
 */
using System;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    //快照恢复的工具
    public class SnapshotBase
    {
        /// <summary>
        /// Key under which this module's data is stored in a snapshot step; the manager overwrites
        /// it with the registration name.
        /// </summary>
        public string name;
        //the insert index to tether with the flow
        //-1 means append to the end
        //the index is 0-based
        //if you set to 0, mean the first to run
        public int insertIndex;
        /// <summary>
        /// Optional callback that receives a snapshot's data after an animation stops; both
        /// adapters invoke it only when it is not null.
        /// </summary>
        public delegate void SnapshotAnimStopFuncDelegate(JsonData data);
        public SnapshotAnimStopFuncDelegate SnapshotAnimStopFunc;
 
        public SnapshotBase()
        {
        }

        /// <summary>
        /// Returning null means this module contributes nothing: the manager leaves its key out of
        /// the step, and drops a step whose modules all return null.
        /// </summary>
        public virtual JsonData snapshot()
        {  
           return null;
        }

        public virtual void recover(JsonData data)
        {
        }

        /// <summary>
        /// The manager polls this each frame while restoring and moves past a step only when the
        /// step's registered modules all return true, so a module that keeps this default holds the
        /// restore at its step.
        /// </summary>
        public virtual bool isRecoverOk()
        {
           return false;
        }

        /// <summary>
        /// Called for each module present in the data, before any recover() call of that restore
        /// run.
        /// </summary>
        public virtual void recoverClear(JsonData data)
        {
        }
        /// <summary>
        /// 动画播放完侯停滞函数，传入快照时间片段
        /// </summary>
        /// <param name="data">Data.</param>
        public virtual void snapshotAnimStopFunc(JsonData data)
        {

        }
    }

    /// <summary>
    /// 使用委托快照输入
    /// </summary>
    public class SnapshotDelegateInput : SnapshotBase
    {
        public delegate JsonData SnapshotDelegate();
        public delegate void RecoverDelegate(JsonData data);
        public delegate bool IsRecoverOkDelegate();
        public delegate void RecoverClearDelegate(JsonData data);
        /// <summary>
        /// snapshot, recover and isRecoverOk call their delegates without a null check, so these
        /// three must be supplied; the clear and anim-stop delegates may be null.
        /// </summary>
        public SnapshotDelegate SnapshotMethod;
        public RecoverDelegate RecoverMethod;
        public IsRecoverOkDelegate IsRecoverOkMethod;
        public RecoverClearDelegate RecoverClearMethod;
        public SnapshotDelegateInput(SnapshotDelegate snapshotMethod, RecoverDelegate recoverMethod
            , IsRecoverOkDelegate isRecoverOkMethod, RecoverClearDelegate recoverClearMethod, SnapshotAnimStopFuncDelegate snapshotAnimStopFunc)
        {
            this.SnapshotMethod = snapshotMethod;
            this.RecoverMethod = recoverMethod;
            this.IsRecoverOkMethod = isRecoverOkMethod;
            this.RecoverClearMethod = recoverClearMethod;
            this.SnapshotAnimStopFunc = snapshotAnimStopFunc;
        }

        public override JsonData snapshot()
        {
            return this.SnapshotMethod();
        }

        public override bool isRecoverOk()
        {
            return this.IsRecoverOkMethod();
        }

        public override void recover(JsonData data)
        {
            this.RecoverMethod(data);
        }

        public override void recoverClear(JsonData data)
        {
            if (this.RecoverClearMethod != null)
            {
                this.RecoverClearMethod(data);
            }
        }

        public override void snapshotAnimStopFunc(JsonData data)
        {
            if (this.SnapshotAnimStopFunc != null)
            {
                this.SnapshotAnimStopFunc(data);
            }
        }
    }

    /// <summary>
    /// 使用反射快照输入
    /// </summary>
    public class SnapshotModuleInput : SnapshotBase
    {
        /// <summary>
        /// Method names resolved on the module's runtime type; an empty recoverClearMethod skips
        /// the clear call.
        /// </summary>
        public string snapshotMethod = string.Empty;
        public string recoverMethod = string.Empty;
        public string isRecoverOkMethod = string.Empty;
        public string recoverClearMethod = string.Empty;
        public object module;
        public Type type;
        public SnapshotModuleInput(object module, string snapshotMethod, string recoverMethod
            , string isRecoverOkMethod, string recoverClearMethod, SnapshotAnimStopFuncDelegate snapshotAnimStopFunc)
        {
            this.snapshotMethod = snapshotMethod;
            this.recoverMethod = recoverMethod;
            this.isRecoverOkMethod = isRecoverOkMethod;
            this.recoverClearMethod = recoverClearMethod;
            this.SnapshotAnimStopFunc = snapshotAnimStopFunc;

            this.module = module;
            // The type is read once here, so module must not be null; the methods themselves are
            // still looked up by name on each call.
            this.type = module.GetType();
        }

        public override JsonData snapshot()
        {
            // Type.GetMethod(string) finds only public methods and throws if the name is
            // overloaded; the method is invoked with no arguments and its result is cast to
            // JsonData.
            MethodInfo method = type.GetMethod(this.snapshotMethod);
            return (JsonData)method.Invoke(module, null);
        }

        public override void recover(JsonData data)
        {
            MethodInfo method = type.GetMethod(this.recoverMethod);
            // The recover method must take a single JsonData parameter.
            method.Invoke(this.module, new object[1] { data });
        }

        public override bool isRecoverOk()
        {
		    MethodInfo method = type.GetMethod (this.isRecoverOkMethod);
            // The result is unboxed to bool, so the named method must return bool.
            return (bool)method.Invoke (this.module, null);
        }

        public override void recoverClear(JsonData data)
        {
            if (this.recoverClearMethod != string.Empty)
            {
                object[] param = new object[1] { data };
                MethodInfo method = type.GetMethod(this.recoverClearMethod);
                method.Invoke(this.module, param);
            }
        }

        public override void snapshotAnimStopFunc(JsonData data)
        {
            if (SnapshotAnimStopFunc != null)
            {
                this.SnapshotAnimStopFunc(data);
            }
        }

    }
}
