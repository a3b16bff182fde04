/*
 * Captures the state of registered modules into a JSON array of ordered steps, replays such an
 * array step by step, and keeps a named library of saved snapshots. Modules are registered into
 * numbered steps, held both in a list of lists that fixes their order and in a name map. Recover()
 * runs each affected module's clear hook, builds the list of steps to replay and raises a flag.
 * Update() then advances at most one step per frame: it calls recover() on the step's modules once
 * and polls isRecoverOk() until all of them report done. The single instance is published in
 * Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;


namespace Dranonor
{
    public class SnapshotManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it is null until this component has awoken.
        /// </summary>
        public static SnapshotManager Instance { get; private set; }

        public static string telnerio_ObjectEventType_SNAPSHOTSTART = "SNAPSHOTSTART";
        public static string telnerio_ObjectEventType_SNAPSHOTOK = "SNAPSHOTOK";
        public static string telnerio_ObjectEventType_SNAPSHOT_LOADFROMSERVER_FINISHED = "SNAPSHOT_LOADFROMSERVER_FINISHED";

        /// <summary>
        /// Saved snapshots by name, each an object {name, data}; snapshotList holds entries as a
        /// JSON array in order.
        /// </summary>
        public Dictionary<string, JsonData> snapshotLib = new Dictionary<string, JsonData>();
        public JsonData snapshotList = new JsonData();

        /// <summary>
        /// Name lookup for modules; each module also sits in mStepList at its insertIndex.
        /// </summary>
        private Dictionary<string,SnapshotBase> mStepMap = new Dictionary<string,SnapshotBase>();
        /// <summary>
        /// Steps in run order; a slot is null where no module has ever been registered at that
        /// index.
        /// </summary>
        private List<List<SnapshotBase>> mStepList = new List<List<SnapshotBase>>();
        /// <summary>
        /// Per-step progress of the current restore, keyed by one module name from the step:
        /// recovering once its recover() calls are made, ok once all of them are done.
        /// </summary>
        private Dictionary<string, string> stateBuffer = new Dictionary<string, string>();
        public JsonData curRunRecoverData;
        /// <summary>
        /// Index into curRunRecoverData of the step that Update is working on.
        /// </summary>
        private int curRunIndex;

        /// <summary>
        /// Reported restore state: empty before any restore, then recovering, ok, or waiting after
        /// Reset.
        /// </summary>
        private string recoverState = string.Empty;
        //本系统暂时使用的是轮询，非阻塞系统，不能向js那样使用回调
        //所以设置状态来值判断执行的情况
        private bool boolRecover = false;

        void Awake ()
        {
            Instance = this;
            this.snapshotList.SetJsonType(JsonType.Array);
        }

        public void RegSnapshotModule(string name, SnapshotBase module, int insertIndex)
        {
            if (insertIndex == -1)
            {
                // -1 becomes the current step count, so the module gets a step of its own after
                // all existing ones.
                insertIndex = this.mStepList.Count;
            }
            if (this.mStepMap.ContainsKey(name))
            {
                throw new Exception("There has already been " + name + " in telnerio.SnapshotTools!");
            }
            module.name = name;
            module.insertIndex = insertIndex;
            List<SnapshotBase> tmpList = null;
            // Pads the list with null slots up to insertIndex. For example, with 2 steps and
            // insertIndex 5, four nulls fill slots 2 to 5, and slot 5 then gets a new list.
            if (this.mStepList.Count <= insertIndex)
            {
                int needexpand = insertIndex - this.mStepList.Count + 1;
                for (int i = 0; i < needexpand; i++)
                {
                    this.mStepList.Add(null);
                }
            }
            else
            {
                tmpList = this.mStepList[insertIndex];
            }
            // Also covers an existing null slot left by earlier padding.
            if (tmpList == null)
            {
                tmpList = new List<SnapshotBase>();
                this.mStepList[insertIndex] = tmpList;
            }
            tmpList.Add(module);
            this.mStepMap[name] = module;
        }

        public void RegSnapshotModule(string name, SnapshotBase module)
        {
            this.RegSnapshotModule(name, module, -1);
        }

        public SnapshotBase GetSnapshotModule(string name)
        {
            // Throws KeyNotFoundException for an unregistered name.
            return this.mStepMap[name];
        }

        public void UnregSnapshotModule(string name)
        {
            SnapshotBase module;
            // The step list is kept even when it becomes empty, so other modules' insertIndex
            // values stay valid.
            if (this.mStepMap.TryGetValue(name, out module) && this.mStepMap.Remove(name))
            {
                List<SnapshotBase> tmpList = this.mStepList[module.insertIndex];
                for (int i = 0; i < tmpList.Count; i++)
                {
                    if (tmpList[i].name == name)
                    {
                        tmpList.Remove(tmpList[i]);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one JSON object per non-empty step, keyed by module name, so array positions need
        /// not match step indices. For example, steps [A], null, [B returning null], [C] give
        /// [{A:…}, {C:…}].
        /// </summary>
        public JsonData Snapshot()
        {
            JsonData datas = new JsonData();
            for (int i = 0; i < this.mStepList.Count; i++)
            {
                List<SnapshotBase> tmpList = this.mStepList[i];
                if (tmpList == null)
                {
                    continue;
                }
                JsonData data = new JsonData();
                //if some step has no snapshot return Null
                bool needAdd = false;
                for (int j = 0; j < tmpList.Count; j++)
                {
                    SnapshotBase module = tmpList[j];
                    JsonData tmpData = module.snapshot();

                    if (tmpData != null)
                    {
                        data[module.name] = tmpData;
                        needAdd = true;
                    }
                }
                //when several module have all return Null
                //ignore the whole object
                if (needAdd)
                {
                    datas.Add(data);
                }
            }
            return datas;
        }

        /// <summary>
        /// 截屏，并将快照保存 （进来只是保存，不是删除所有快照，将其覆盖）
        /// </summary>
        public void Snapshot(string sname, bool isSaveToServer, bool isShowIn3D)
        {
            //将5中快照通过情况，一起快照，并增加快照库

            JsonData jd = Snapshot();
            // Stores {name, data}; a repeated name replaces the library entry but adds another
            // element to snapshotList.
            JsonData jd1 = new JsonData();
            jd1["name"] = sname;
            jd1["data"] = jd;
            this.snapshotLib[sname] = jd1;

            this.snapshotList.Add(jd1);
        }

        public string SnapshotStr()
        {
            JsonData jd = Snapshot();
            return jd.ToJson();
        }

        public string GetSnapshotUrl()
        {
            JsonData jd;
            jd = Snapshot();
            string state = jd.ToJson();
            string link;
            // Wraps the JSON state in a javascript: link that calls parent.sst.recover; a link
            // longer than 255 characters is only logged and is still returned.
            link = "Javascript:void(parent.sst.recover(" + state + ") )";
            if (link.Length > 255)
            {
                Debug.Log("此截屏的数据量大于指定数量,在ppt播放中可能有错误!");
            }
            return link;
        }

        /// <summary>
        /// 传入某一个模块，取得当前播放的参数
        /// </summary>
        public object GetCurRecoverData(SnapshotBase module)
        {
            // A null module returns the whole replay array.
            if (module == null)
            {
                //得到所有的参数
                return this.curRunRecoverData;
            }

            // Scans step objects in order and returns the first entry whose key maps to this
            // module. Every key met must be registered, since the map indexer throws otherwise.
            // Returns null when the module has no data.
            for (int i = 0; i < this.curRunRecoverData.Count; i++)
            {
                JsonData j = this.curRunRecoverData[i];
                IDictionary<string, JsonData> kv = j.Inst_Object;
                foreach (KeyValuePair<string, JsonData> kvp in kv)
                {
                    if (this.mStepMap[kvp.Key] == module)
                    {
                        return j[kvp.Key];
                    }
                }
            }
            return null;
        }

        public string GetRecoverState()
        {
            return this.recoverState;
        }

        void Update()
        {
            if (this.boolRecover)
            {
                // Only the step at curRunIndex is handled in this frame.
                JsonData jd = this.curRunRecoverData[this.curRunIndex];
                IDictionary<string, JsonData> kv = jd.Inst_Object;
                string k = string.Empty;
				// k ends as the last key enumerated and stands for the whole step in stateBuffer.
				foreach (KeyValuePair<string, JsonData> kvp in kv)
                {
                    k = kvp.Key;
                }

                // On the first visit to this step, recover() is started on each of its modules
                // exactly once; unknown names are only logged.
                if (!this.stateBuffer.ContainsKey(k))
                {
					foreach (KeyValuePair<string, JsonData> kvp in kv)
					{
						if (this.mStepMap.ContainsKey(kvp.Key))
						{
							this.mStepMap[kvp.Key].recover(jd[kvp.Key]);
						}
						else
						{
							string formatStr = "在SnapshotTools.update中没有找到{0}这个模块";
							Console.WriteLine (formatStr, kvp.Key);
						}
					}
                    this.stateBuffer[k] = "recovering";
                }
                // Checked in the same frame as the recover calls, so a step whose modules finish
                // synchronously advances at once; names missing from mStepMap do not hold the step
                // back.
                bool isOkAll = true;
				foreach (KeyValuePair<string, JsonData> kvp in kv)
				{
					if (this.mStepMap.ContainsKey(kvp.Key))
					{
						if (!this.mStepMap[kvp.Key].isRecoverOk())
						{
							isOkAll = false;
						}
					}
					else
					{
						continue;
					}
				}
                if (isOkAll)
                {
                    this.stateBuffer[k] = "ok";
                    this.curRunIndex++;
                    // Past the last step the restore is finished and polling stops.
                    if (this.curRunIndex >= this.curRunRecoverData.Count)
                    {
                        this.recoverState = "ok";
                        boolRecover = false;//更改恢复状态
                    }
                }
            }
        }

        public bool IsRecovering()
        {
            return this.recoverState == "recovering";
        }

        public bool IsRecoverOk()
        {
            return this.recoverState == "ok";
        }

        public void Recover(JsonData datas)
        {
            this.Recover(datas, true);
        }

        public void Recover(JsonData datas, bool isUseInputStep)
        {
            // Empty input returns without touching the current state or any running restore.
            if (datas.Count == 0)
            {
                return;
            }

            // Merges all step objects into one map by module name; a name that appears in several
            // steps keeps its last value.
            JsonData tmp = new JsonData();
            for (int k = 0; k < datas.Count; k++)
            {
                JsonData j = datas[k];
                IDictionary<string, JsonData> kv = j.Inst_Object;
                foreach (KeyValuePair<string, JsonData> kvp in kv)
                {
                    tmp[kvp.Key] = j[kvp.Key];
                }
            }
            this.recoverState = "recovering";
            //设置为从0开始
            this.curRunIndex = 0;

            //先执行各个模块的recover里的clear函数
            for (int i = 0; i < this.mStepList.Count; i++)
            {
                // Clear hooks run in registered step order, only for modules present in the data,
                // and all of them before any recover() call.
                List<SnapshotBase> moduleGroup = this.mStepList[i];
                if (moduleGroup == null)
                {
                    continue;
                }
                for (int j = 0; j < moduleGroup.Count; j++)
                {
                    SnapshotBase module = moduleGroup[j];
                    if (tmp.ContainsKey(module.name))
                    {
                        module.recoverClear(tmp[module.name]);
                    }
                }
            }
            // Forgets previous progress so that every step is replayed.
            this.stateBuffer.Clear();

            if (isUseInputStep)
            {
                // Replays the input steps in their own order and grouping.
                JsonData curTmp = new JsonData();
                for (int k = 0; k < datas.Count; k++)
                {
                    curTmp.Add(datas[k]);
                }
                this.curRunRecoverData = curTmp;
            }
            else
            {
                // Otherwise regroups the data by the registered steps. Each non-null step yields
                // an object, possibly empty, and an empty one passes Update's check at once.
                JsonData source = new JsonData();
                for (int k = 0; k < datas.Count; k++)
                {
                    JsonData datasGroup = datas[k];
                    IDictionary<string, JsonData> kv = datasGroup.Inst_Object;
                    foreach (KeyValuePair<string, JsonData> kvp in kv)
                    {
                        source[kvp.Key] = datasGroup[kvp.Key];
                    }
                }

                this.curRunRecoverData = new JsonData();
                for (int i = 0; i < this.mStepList.Count; i++)
                {
                    List<SnapshotBase> moduleGroup = this.mStepList[i];
                    if (moduleGroup == null)
                    {
                        continue;
                    }

                    JsonData gData = new JsonData();
                    for (int j = 0; j < moduleGroup.Count; j++)
                    {
                        SnapshotBase module = moduleGroup[j];
                        if (source.ContainsKey(module.name))
                        {
                            gData[module.name] = source[module.name];
                        }
                    }
                    this.curRunRecoverData.Add(gData);
                }
            }
            // Hands control to Update, which performs the replay.
            this.boolRecover = true;//更改
        }

        public void Reset(){
            // Changes only the reported state; a replay in progress keeps running.
            this.recoverState = "waiting";
        }

        /// <summary>
        /// 根据快照名称恢复
        /// </summary>
        /// <param name="name">Name.</param>
        public void RecoverByName(string name)
        {
			// An unknown name is ignored.
			if (this.snapshotLib != null)
			{
				if (this.snapshotLib.ContainsKey(name))
				{
					JsonData jd = this.snapshotLib[name];
					this.Recover(jd["data"], true);
				}
			}
        }

        public IEnumerator LoadSnapshotLibFromServer()
        {
            string loadUrl = SnapshotLoadTools.GetURL("LoadSnapshotJson");
            // Coroutine: yielding the WWW resumes it once the request completes.
            WWW www = new WWW(loadUrl);
            yield return www;
            if (www.error != null)
            {
                // On error the message is shown for 3 seconds and logged.
                InfoPushPanel.Instance.ShowInfo(www.error, 3f);
                Debug.Log("________视点系统：载入Json出错：________" + www.error);
            }
            else if (www.isDone)
            {
                JsonData jd = JsonMapper.ToObject(www.text);
                // The reply carries a bool state and a content string that is itself a JSON array
                // of entries, each with a name.
                bool successful = (bool)jd["state"];
                if (successful)
                {
                    Debug.Log("________视点系统：载入Json成功");
                    string iconsStr = jd["content"].ToString();
                    JsonData icons = JsonMapper.ToObject(iconsStr);
                    for (int i = 0; i < icons.Count; i++)
                    {
                        JsonData curIcon = icons[i];

                        // Entries are added or replaced by name and existing library entries stay,
                        // while snapshotList is replaced by the loaded array.
                        snapshotLib[curIcon["name"].ToString()] = curIcon;
                    }
                    this.snapshotList = icons;
                }
                else
                {
                    Debug.Log("________视点系统：载入Json失败_________" + (string)jd["content"]);
                }
            }
        }

        public void RefreshSnapshotLib(JsonData data)
        {
			if (this.snapshotLib != null)
			{
				// Unlike the server load, this clears existing entries before indexing data by
				// name; snapshotList then becomes the passed array itself.
				this.snapshotLib.Clear();
			}
			if (this.snapshotList != null)
			{
				this.snapshotList.Clear();
			}
			for (int i = 0; i < data.Count; i++)
			{
				JsonData curIcon = data[i];
				snapshotLib[curIcon["name"].ToString()] = curIcon;
			}
            this.snapshotList = data;
        }

        public JsonData GetSnapshots()
        {
            return this.snapshotList;
        }
    }
}
