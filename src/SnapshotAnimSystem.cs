/*
 * Plays snapshot animations: ordered frames of snapshot data, each restored through
 * SnapshotManager and then held for an idle time measured on a CTimer. SnapshotAnim loads its
 * frames from JSON, either inline or fetched from the server by name, and steps through them over
 * repeated Update calls. SnapshotAnimTools is the scene singleton that finds an animation by name,
 * starts the load coroutine, then forwards Update, pause and stop to the current SnapshotAnim and
 * restarts it when looping. SnapshotAnimSequences walks a list of sub-animation entries, waiting
 * each entry's delay before handling it. CTimer supplies a pausable, speed-scaled clock built on
 * Unity's Time.time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
namespace Dranonor
{
    /// <summary>
    /// A pausable clock: nowTime grows by scaled Time.time only while not held, and the calendar
    /// properties add that elapsed time to a base DateTime. A new instance starts held (mISHold is
    /// true) and does not count until start() is called.
    /// </summary>
    public class CTimer
    {
        //到正计时器记时为0时止，开始离当前时间的总时间
        public float startTime = 0;

        /// <summary>
        /// Time.time at the last accumulation, or -1 after reset. getNowTime adds (Time.time -
        /// lastTime) * mSpeed and then moves this forward, so each real second is counted once.
        /// </summary>
        public float lastTime = -1;

        //到正计时器记时为0时止，记时的所用的时间
        public float nowTime = 0;
        /// <summary>
        /// nowTime at which jumpTime(time, true) last returned true; reset() sets it back to 0 so
        /// thresholds can fire again.
        /// </summary>
        public float lastCheckTime = 0;
        /// <summary>
        /// nowTime value seen by the previous getElapsedTime call, used as the start of the next
        /// interval.
        /// </summary>
        public float lastTime_getElapsedTime = 0;

        //到正计时器记时为0时止，暂停的所用的时间
        public float mHoldStartTime = 0;
        /// <summary>
        /// True until start(); hold() sets it and unhold() clears it, and while it is set
        /// getNowTime returns a frozen value.
        /// </summary>
        public bool mISHold = true;
        public float mSpeed = 1.0f;
        public DateTime dateTime;
        /// <summary>
        /// When true, start() takes DateTime.Now as the base date; start(year, ...) clears it so
        /// the given date survives, and start() sets it back to true so the next plain start uses
        /// the current time again.
        /// </summary>
        bool isSavedCurrentDataTime = true;

        /// <summary>
        /// Each calendar getter calls getNowTime, so reading it also advances the clock; for
        /// example a base of 10:00:00 with nowTime 90.5 gives HourMinuteSecond "10:01:30".
        /// </summary>
        public int Year { get { return this.dateTime.AddSeconds(this.getNowTime()).Year; } }
        public int Month { get { return this.dateTime.AddSeconds(this.getNowTime()).Month; } }
        public int Day { get { return this.dateTime.AddSeconds(this.getNowTime()).Day; } }
        public int Hour { get { return this.dateTime.AddSeconds(this.getNowTime()).Hour; } }
        public int Minute { get { return this.dateTime.AddSeconds(this.getNowTime()).Minute; } }
        public int Second { get { return this.dateTime.AddSeconds(this.getNowTime()).Second; } }
        public int Millisecond { get { return this.dateTime.AddSeconds(this.getNowTime()).Millisecond; } }
        public int DayOfYear { get { return this.dateTime.AddSeconds(this.getNowTime()).DayOfYear; } }
        public string DayOfWeek { get { return this.dateTime.AddSeconds(this.getNowTime()).DayOfWeek.ToString(); } }
        public string YearMonthDay { get { return this.dateTime.AddSeconds(this.getNowTime()).ToString("yyyy.MM.dd"); } }
        public string HourMinuteSecond { get { return this.dateTime.AddSeconds(this.getNowTime()).ToString("HH:mm:ss"); } }
        public string HourMinuteSecondMillisecond { get { return this.dateTime.AddSeconds(this.getNowTime()).ToString("HH:mm:ss:ffff"); } }
        public string YearMonthDayHourMinuteSecond { get { return this.dateTime.AddSeconds(this.getNowTime()).ToString("yyyy.MM.dd HH:mm:ss"); } }

        /// <summary>
        /// Time.time is Unity's scaled game time in seconds, so Time.timeScale also affects this
        /// timer.
        /// </summary>
        public float getSysTime()
        {
            return Time.time;
        }
        public bool isHold()
        {
            return this.mISHold;
        }
        /// <summary>
        /// Folds the time run so far at the old speed into nowTime before switching; e.g. 4 s at
        /// speed 1, then setSpeed(2) and 3 more real seconds gives nowTime 10. Before start
        /// (startTime 0) the speed is only stored.
        /// </summary>
        public void setSpeed(float opSpeed)
        {
            if (this.startTime != 0)
            {
                this.getNowTime();
            }
            this.mSpeed = opSpeed;
        }
        /// <summary>
        /// Accumulates lazily, only when called; e.g. lastTime 10, Time.time 12.5 and speed 2 add 5
        /// to nowTime.
        /// </summary>
        public float getNowTime()
        {
            if (!this.mISHold)
            {
                float systemTime = this.getSysTime();
                this.nowTime += (systemTime - this.lastTime) * this.mSpeed;
                this.lastTime = systemTime;
            }
            return this.nowTime;
        }
        //get运行时间，时间间隔
        public float getElapsedTime()
        {
            // Returns timer time gained since the previous call, e.g. nowTime 3.0 then 4.2 gives
            // 1.2. While held it returns 0 and leaves the marker alone.
            if (!this.mISHold)
            {
                float out_f1 = this.getNowTime() - this.lastTime_getElapsedTime;
                this.lastTime_getElapsedTime = this.nowTime;
                return out_f1;
            }
            return 0;
        }
        /// <summary>
        /// Zeroes the counters and speed but leaves mISHold and dateTime as they are; with
        /// startTime 0, hold and unhold ignore calls until start runs again.
        /// </summary>
        public void reset()
        {
            this.mSpeed = 1;
            this.startTime = 0;
            this.lastTime = -1;
            this.nowTime = 0;
            this.lastCheckTime = 0;
            this.lastTime_getElapsedTime = 0;
        }
        /// <summary>
        /// Records when the hold began so unhold can shift startTime; does nothing if already held
        /// or never started.
        /// </summary>
        public void hold()
        {
            if (this.mISHold)
            {
                return;
            }
            if (this.startTime == 0)
            {//还没启动
                return;
            }
            this.mISHold = true;
            this.mHoldStartTime = this.getSysTime();
        }
        public void pause()
        {
            this.pause(true);
        }
        /// <summary>
        /// true holds the clock, false resumes it.
        /// </summary>
        public void pause(bool opBool)
        {
            if (opBool)
            {
                this.hold();
            }
            else
            {
                this.unhold();
            }
        }
        /// <summary>
        /// The DateTime constructor throws ArgumentOutOfRangeException for impossible parts such as
        /// month 13.
        /// </summary>
        public void start(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            this.dateTime = new DateTime(year, month, day, hour, minute, second, millisecond);
            this.isSavedCurrentDataTime = false;
            this.start();
        }
        /// <summary>
        /// reset must come first, since it clears the fields set below; startTime and lastTime are
        /// then both set to the current Time.time.
        /// </summary>
        public void start()
        {
            this.reset();
            if (isSavedCurrentDataTime)
            { this.dateTime = DateTime.Now; }
            this.mISHold = false;
            this.startTime = this.getSysTime();
            this.lastTime = this.startTime;
            this.isSavedCurrentDataTime = true;
        }
        public void stop()
        {
            this.hold();
        }
        public float getStartTime()
        {
            return this.startTime;
        }
        /// <summary>
        /// Shifts startTime by the held span and sets lastTime to now, so the held interval is
        /// never added to nowTime; e.g. held from 20 to 25 with startTime 5 gives startTime 10.
        /// </summary>
        public void unhold()
        {
            if (!this.mISHold)
            {
                return;
            }
            if (this.startTime == 0)
            {//还没启动
                return;
            }
            this.startTime += this.getSysTime() - this.mHoldStartTime;
            this.lastTime = this.getSysTime();
            this.mISHold = false;
        }

        public bool jumpTime(float time)
        {
            return this.jumpTime(time, true);
        }

        //判断时间是否到了或者超过time时间,checkOnceOk在值为ture的时候意味着只执行一次并返回一次true
        public bool jumpTime(float time, bool checkOnceOk)
        {
            // Fires once per threshold: jumpTime(2) at nowTime 2.3 returns true and stores 2.3, so
            // a later jumpTime(2) fails because 2.3 > 2, while jumpTime(5) can still fire once the
            // timer reaches 5.
            if (checkOnceOk)
            {
                if (this.lastCheckTime <= time)
                {//判断时间区间是否包含jump时间。
                    if (this.getNowTime() >= time)
                    {
                        this.lastCheckTime = this.getNowTime();
                        return true;
                    }
                }
                return false;
            }

            // Without the once flag, every call returns true once the threshold is reached.
            if (this.getNowTime() >= time)
            {//判断时间区间是否包含jump时间。
                return true;
            }

            return false;
        }
        //判断当前时间是否在区间时间内
        public bool inTime(float timeBeg, float timeEnd)
        {
            // Both ends are inclusive.
            if (this.getNowTime() >= timeBeg && this.getNowTime() <= timeEnd)
            {
                return true;
            }
            return false;
        }
    }



    /// <summary>
    /// Every method here is empty or returns false; the parameterless Play passes start key 0.
    /// </summary>
    public class SnapshotAnimBase
    {
        public void Update()
        {
        }
        public bool Load(string url)
        {
            return false;
        }
        public bool Play()
        {
            return this.Play(0);
        }
        public bool Play(int startkey)
        {
            return false;
        }
        public void Stop()
        {
            this.Stop(true);
        }
        public void Stop(bool isFireEvent)
        {
        }
        public bool IsPlayOk()
        {
            return false;
        }
        public bool IsPlaying()
        {
            return false;
        }
        public void PauseOp()
        {
        }
        public void ContinueOp()
        {
        }
        public void Reset()
        {
        }

    }

    /// <summary>
    /// Plays one animation whose frames live in originAnimData, each holding snapshotData and
    /// idleTime, and advances through them in Update.
    /// </summary>
    public class SnapshotAnim
    {
        /// <summary>
        /// Type tags compared with the "type" field of list entries in SnapshotAnimTools.Load.
        /// </summary>
        public static string telnerio_AnimType_SNAPSHOT = "SNAPSHOT";
        public static string telnerio_AnimType_SNAPSHOT_ANIM_SEQUENCES = "SNAPSHOT_ANIM_SEQUENCES";

        public static string telnerio_ObjectEventType_SNAPSHOTANIM_START = "SNAPSHOTANIM_START";
        public static string telnerio_ObjectEventType_SNAPSHOTANIM_STOP = "SNAPSHOTANIM_STOP";
        public static string telnerio_ObjectEventType_SNAPSHOTANIM_PAUSE = "SNAPSHOTANIM_PAUSE";
        public static string telnerio_ObjectEventType_SNAPSHOTANIM_CONTINUE = "SNAPSHOTANIM_CONTINUE";

        private CTimer timer;
        private string animName;
        /// <summary>
        /// Index into animData of the frame Update is working on; Play sets it.
        /// </summary>
        private int curPlayFrameIndex;
        /// <summary>
        /// Play makes this the same list as originAnimData, so the marker keys Update writes live
        /// on the loaded frames themselves. The constructor sets it to null, so Update does nothing
        /// before Play.
        /// </summary>
        private List<JsonData> animData = new List<JsonData>();
        private List<JsonData> originAnimData = new List<JsonData>();
        /// <summary>
        /// One of "playing", "waiting" or "ok"; IsPlaying and IsPlayOk compare against these
        /// strings.
        /// </summary>
        private string playState = "playing";//'playing','waiting','ok'
        private object captionBackground;
        JsonData telnerio_AnimType = new JsonData();
        //构造函数  
        public SnapshotAnim(string name)
        {
            animName = name;
            animData = null;
            timer = new CTimer();
        }

        /// <summary>
        /// Coroutine that must be run with StartCoroutine. dirName is parsed as JSON: a JSON string
        /// means a name to download, anything else is the frame array itself. Either way each
        /// element's "data" and "time" are copied into new objects as snapshotData and idleTime,
        /// and func receives the success flag.
        /// </summary>
        public IEnumerator LoadfromServer(string dirName, Func<bool,bool> func)
        {
            JsonData animObj = new JsonData();
                JsonData jsondata = LitJson.JsonMapper.ToObject(dirName);

                if (jsondata.IsString)//如果是json中的数据是字符串，则重新加载数据
                {
                    string loadUrl = SnapshotLoadTools.GetURL("LoadFileByName") + dirName;
                    WWW www = new WWW(loadUrl);

                    // Suspends the coroutine until the download finishes.
                    yield return www;
                    if (www.error != null)
                    {
                        InfoPushPanel.Instance.ShowInfo(www.error, 3f);
                        Debug.Log("________视点系统：载入Json出错：________" + www.error);
                        if (func != null)
                        {
                            func(false);
                        }
                    }
                    else
                    {
                        if (www.isDone)
                        {
                            JsonData jd = LitJson.JsonMapper.ToObject(www.text);
                            // The response needs a boolean "state" and a "content" field whose
                            // text is itself JSON for the frame array, so it is parsed a second
                            // time.
                            bool successful = (bool)jd["state"];
                            if (successful)
                            {
                                Debug.Log("________视点系统：载入Json成功");
                                string str = jd["content"].ToString();
                                animObj = LitJson.JsonMapper.ToObject(str);
                                if (animObj != null)
                                {
                                        List<JsonData> data = new List<JsonData>();
                                        for (int i = 0; i < animObj.Count; i++)
                                        {
                                            JsonData cur = animObj[i];
                                            JsonData dataObj = new JsonData();
                                            dataObj["snapshotData"] = cur["data"];
                                            dataObj["idleTime"] = cur["time"];
                                            data.Add(dataObj);
                                        }

                                        // On this server path an empty array leaves originAnimData
                                        // unchanged, yet func(true) is still called below, whereas
                                        // the inline path reports false.
                                        if (data.Count != 0)
                                        {
                                            this.originAnimData = data;
                                        }
                                        else
                                        {
                                            Debug.Log("没有找到名为的\"" + animName + "\"动画");
                                        }
                                    

                                }
                                if (func != null)
                                {
                                    func(true);
                                }
                            }
                            else
                            {
                                Debug.Log("________视点系统：载入son失败_________" + jd["content"]);
                                if (func != null)
                                {
                                    func(false);
                                }
                            }
                        }
                    }
                }
                else//加载从动画列表点击进来的动画
                {
                    // Inline path: the parsed value is already the frame array.
                    animObj = jsondata;
                    if (animObj != null)
                    {
                            List<JsonData> data = new List<JsonData>();
                        for (int i = 0; i < animObj.Count; i++)
                        {
                            JsonData dataObj = new JsonData();
                            dataObj["snapshotData"] = animObj[i]["data"];
                            dataObj["idleTime"] = animObj[i]["time"];
                            data.Add(dataObj);
                        }

                        if (data.Count != 0)
                        {
                            this.originAnimData = data;
                            if (func != null)
                            {
                                func(true);
                            }
                        }
                        else
                        {
                            Debug.Log("没有找到名为的\"" + animName + "\"动画");
                            if (func != null)
                            {
                                func(false);
                            }
                        }


                    }
                }
        }

        /// <summary>
        /// Each frame passes through three phases over separate calls: restore the snapshot and
        /// mark isCovering; restart the timer and mark isIdleTime; wait for idleTime, then drop
        /// both marks and advance. So a frame takes at least three Update calls.
        /// </summary>
        public void Update()
        {
            // Continues only when the manager's recover state is "waiting" or IsRecoverOk is true.
            if (SnapshotManager.Instance.GetRecoverState() != "waiting" && !SnapshotManager.Instance.IsRecoverOk())
            {
                return;
            }
            if (this.animData == null)
            {
                return;
            }
            if (this.animData.Count == 0)
            {
                return;
            }
            // curPlayFrameIndex must be a valid index; Play(startkey) does not range-check, so an
            // index past the end makes this throw ArgumentOutOfRangeException.
            JsonData frame = this.animData[this.curPlayFrameIndex];

            if (!frame.ContainsKey("isCovering"))
            {//恢复原场景
                if (frame.ContainsKey("caption"))
                {
                    string caption = frame["caption"].ToString();

                }
                else
                {
                }
                if (frame.ContainsKey("sound"))
                {
                    if (frame["sound"].Count > 0)
                    {
                        for (int i = 0; i < frame["sound"].Count; i++)
                        {
                        }
                    }
                }
                for (int i = 0; i < frame["snapshotData"].Count; i++)
                {
                    JsonData data = frame["snapshotData"][i];
                    // Appends the frame's fly time to each "c" entry as text, e.g. "1,2,3" with
                    // camFlyTime 2 becomes "1,2,3,2".
                    if (data.ContainsKey("c") && frame.ContainsKey("camFlyTime"))
                    {
                        data["c"] += "," + frame["camFlyTime"];
                    }
                }
                
                SnapshotManager.Instance.Recover(frame["snapshotData"]);
                // The mark is stored on the frame itself, so the next Update moves to the idle
                // phase.
                frame["isCovering"] = true;

            }
            else if (!frame.ContainsKey("isIdleTime"))
            {//静候
                this.timer.reset();
                this.timer.start();
                frame["isIdleTime"] = true;
            }
            else
            {

                // idleTime is parsed from its text form with the current culture, so both numbers
                // and numeric strings work. Because the timer was just reset, lastCheckTime is 0,
                // and the once-only check fires when nowTime reaches, for example, 3 for idleTime
                // 3.
                if (this.timer.jumpTime(float.Parse(frame["idleTime"].ToString())))
                {
                    frame.Remove("isCovering");
                    frame.Remove("isIdleTime");
                    this.curPlayFrameIndex++;
                    if (this.curPlayFrameIndex == this.animData.Count)
                    {
                        // Stop runs while the state is still "playing", so its stop path executes
                        // and Reset sets "waiting". The next line then overrides that to "ok" so
                        // callers see IsPlayOk.
                        this.Stop();
                        this.playState = "ok";
                    }
                }
            }


        }

        public bool Play()
        {
            return this.Play(-1);
        }
        /// <summary>
        /// -1 means frame 0. Rebinds animData to the loaded frames and calls
        /// SnapshotManager.Instance.Reset() before setting the state to "playing".
        /// </summary>
        public bool Play(int startkey)
        {
            this.curPlayFrameIndex = 0;
            if (startkey != -1)
            {
                this.curPlayFrameIndex = startkey;
            }
            this.animData = this.originAnimData;


            SnapshotManager.Instance.Reset();
            this.playState = "playing";
            return true;
        }
        public bool IsPlaying()
        {
            if (this.playState == "playing")
            {
                return true;
            }
            return false;
        }
        public bool IsPlayOk()
        {
            if (this.playState == "ok")
            {
                return true;
            }
            return false;
        }

        public void Reset()
        {
            this.playState = "waiting";
        }
        public void Stop()
        {
            this.Stop(true);
        }
        /// <summary>
        /// Acts only while playing. It takes the current frame, or the last one once the index has
        /// run past the end, and passes each keyed value of each snapshotData entry to the module
        /// registered under that key, skipping "recoverState". It then calls Reset, which sets the
        /// state to "waiting".
        /// </summary>
        public void Stop(bool isFireEvent)
        {

            if (!this.IsPlaying())
            {
                return;
            }


            if(originAnimData == null)
            {
                Reset();
                return;
            }
            

            JsonData data = new JsonData();
            // For example, with 4 frames and index 4 (just after the final frame), frame 3 is
            // used.
            if (this.curPlayFrameIndex >= originAnimData.Count)
            { data = originAnimData[originAnimData.Count - 1]; }
            else
            { data = originAnimData[this.curPlayFrameIndex]; }

            data = data["snapshotData"];
            for (int j = 0; j < data.Count; j++)
            {
                IDictionary<string, JsonData> keyvalues = data[j].Inst_Object;
                foreach (KeyValuePair<string, JsonData> kvp in keyvalues)
                {
                    if(kvp.Key== "recoverState")
                    {
                        continue;
                    }
                    SnapshotBase opMod = SnapshotManager.Instance.GetSnapshotModule(kvp.Key);//插件
                    if(opMod!= null)
                    {
                        opMod.snapshotAnimStopFunc(data[j][kvp.Key]);
                        
                    }
                }
            }

                Reset();
        }
        /// <summary>
        /// Holds only the idle timer; a frame still in its restore phase is still handled by
        /// Update.
        /// </summary>
        public void PauseOp()
        {
            this.timer.pause();
        }
        public void ContinueOp()
        {
            this.timer.pause(false);
        }
    }
    //连续播放预览
    public class SnapshotAnimSequences : MonoBehaviour
    {
        /// <summary>
        /// Sub-animation currently in progress; null while waiting for an entry's delay.
        /// </summary>
        private SnapshotAnim animObj;
        /// <summary>
        /// Entries carry "time" (delay), "name" and "url"; Play points this at originAnimData.
        /// </summary>
        private JsonData animDatas = new JsonData();
        JsonData originAnimData = new JsonData();
        private string animName;
        private int curPlayFrameIndex;
        /// <summary>
        /// The Load url up to its last "/", used as the prefix of sub-animation JSON paths.
        /// </summary>
        private string path;
        private string playState;//'playing','waiting','ok'
        private CTimer timer;

        /// <summary>
        /// Leaves animDatas null, so Play must run before Update or Reset.
        /// </summary>
        public SnapshotAnimSequences(string name)
        {
            animName = name;
            animDatas = null;
            animObj = null;
            timer = new CTimer();
        }
        /// <summary>
        /// Stores the url prefix in path, requests the JSON for UserInfo.sceneID and url, and on a
        /// successful response parses "content" into originAnimData. It returns true only for a
        /// non-empty result. A url with no "/" makes LastIndexOf return -1, and Substring then
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public bool Load(string url)
        {


            int indx = url.LastIndexOf("/");
            path = url.Substring(0, indx);
            string animJson = string.Empty;

            string jsonUrl = string.Format("http://snapshot-server.example:8080/viewer/rest/web/application/string/get/{0}/{1}", UserInfo.sceneID, url);

            {
                WWW www = new WWW(jsonUrl);
                // The request is read in the same call without waiting, and the branches below
                // check isDone and error immediately.
                if (www.error != null)
                {
                    InfoPushPanel.Instance.ShowInfo(www.error, 3f);
                    Debug.Log("________视点系统：载入Json出错：________" + www.error);
                    return false;
                }
                else
                {
                    if (www.isDone)
                    {
                        JsonData jd = LitJson.JsonMapper.ToObject(www.text);
                        bool successful = (bool)jd["state"];
                        if (successful)
                        {
                            Debug.Log("________视点系统：载入Json成功");
                            animJson = jd["content"].ToString();
                            Debug.Log("json: "+animJson);
                        }
                        else
                        {
                            Debug.Log("________视点系统：载入son失败_________" + jd["content"]);
                            return false;
                        }
                    }

                    if (animJson != null)
                    {
                        originAnimData = LitJson.JsonMapper.ToObject(animJson);

                        if (originAnimData == null || originAnimData.Count == 0)
                        {
                            Debug.Log("播放组合动画"+ animName+ "时,在"+ url+ "下,没有读到数据!");
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }


        /// <summary>
        /// With no current sub-animation, an entry with a nonzero "time" first starts the timer and
        /// is marked isIdleTime; _Play runs when time is 0 or the timer reaches it. With a
        /// sub-animation, Update is forwarded to it, and when it reports ok the sequence moves to
        /// the next entry and finishes after the last one. "time" is read with an int cast.
        /// </summary>
        public void Update()
        {
            JsonData frame = this.animDatas[this.curPlayFrameIndex];

            if (this.animObj == null)
            {
                if (!frame.ContainsKey("isIdleTime") && (int)frame["time"] != 0)
                {
                    this.timer.reset();
                    this.timer.start();
                    frame["isIdleTime"] = true;
                }
                else if ((int)frame["time"] == 0 || this.timer.jumpTime((int)frame["time"]))
                {
                    this._Play(this.curPlayFrameIndex);
                }
            }
            else
            {
                this.animObj.Update();
                if (this.animObj.IsPlayOk())
                {
                    this.animObj.Stop(false);
                    this.animObj = null;
                    this.curPlayFrameIndex++;
                    if (this.curPlayFrameIndex == this.animDatas.Count)
                    {
                        this.Stop();
                        this.playState = "ok";
                        return;

                    }
                }
            }
        }


        /// <summary>
        /// Builds the sub-animation's JSON path as path + url + "/" + url + ".json"; for example
        /// path "a/b" and url "intro" give "a/bintro/intro.json", since path has no trailing "/".
        /// </summary>
        public bool _Play(int startkey)
        {
            if (this.animDatas[startkey] == null)
            {
                Debug.Log("播放动画序列" + this.animName + "时,没有找到" + startkey + "号子动画!");
                if (this.animObj != null) { this.animObj.Stop(); }
                return false;
            }
            this.animObj = new SnapshotAnim(this.animDatas[startkey]["name"].ToString());
            string jsonUrl = this.path + this.animDatas[startkey]["url"] + "/" + this.animDatas[startkey]["url"] + ".json";

            Func<bool,bool> func = new System.Func<bool, bool>((bool b) => {
                Debug.Log("________我是回调函数");
                this.animObj.Play();

                if (b)
                {
                    this.animObj.Play();
                    return b;
                }

                else
                {
                    Stop(b);
                    return b;
                }
            }
            );

            return true;
        }

        public bool Play()
        {
            return this.Play(-1);
        }
        /// <summary>
        /// -1 means the first entry; otherwise startkey is used as given.
        /// </summary>
        public bool Play(int startkey)
        {
            this.curPlayFrameIndex = 0;
            if (startkey != -1)
            {
                this.curPlayFrameIndex = startkey;
            }
            this.animDatas = this.originAnimData;
            this.playState = "playing";
            return true;
        }

        public bool IsPlaying()
        {
            if (this.playState == "playing")
            {
                return true;
            }
            return false;
        }
        public bool IsPlayOk()
        {
            if (this.playState == "ok")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears the isIdleTime marks so entry delays are waited again on the next run. animDatas
        /// must be non-null here.
        /// </summary>
        public void Reset()
        {
            this.playState = "waiting";
            if (this.animObj != null) { this.animObj.Reset(); }
            this.animObj = null;
            for (int i = 0; i < this.animDatas.Count; i++)
            {
                this.animDatas[i].Remove("isIdleTime");
            }
        }
        public void Stop()
        {
            this.Stop(true);
        }
        /// <summary>
        /// Acts only while playing: it stops any sub-animation with events and then calls Reset.
        /// </summary>
        public void Stop(bool isFireEvent)
        {
            if (!this.IsPlaying())
            {
                return;
            }
            if (this.animObj != null)
            {
                this.animObj.Stop();
            }
            this.Reset();
        }
        /// <summary>
        /// Pauses both this sequence's delay timer and the sub-animation's idle timer.
        /// </summary>
        public void PauseOp()
        {
            this.timer.pause();
            if (this.animObj != null)
            {
                this.animObj.PauseOp();
            }
        }
        public void ContinueOp()
        {
            this.timer.pause(false);
            if (this.animObj != null)
            {
                this.animObj.ContinueOp();
            }
        }
    }
    /// <summary>
    /// Scene singleton: Awake stores the instance, so the component that ran Awake last wins.
    /// </summary>
    public class SnapshotAnimTools : MonoBehaviour {


        public static string telnerio_ObjectEventType_SNAPSHOTANIMTOOLS_LOADFROMSERVER_FINISHED = "SNAPSHOTANIMTOOLS_LOADFROMSERVER_FINISHED";
        public static string telnerio_ObjectEventType_SNAPSHOTANIMTOOLS_START = "SNAPSHOTANIMTOOLS_START";
        public static string telnerio_ObjectEventType_SNAPSHOTANIMTOOLS_PAUSE = "SNAPSHOTANIMTOOLS_PAUSE";
        public static string telnerio_ObjectEventType_SNAPSHOTANIMTOOLS_CONTINUE = "SNAPSHOTANIMTOOLS_CONTINUE";

        private SnapshotAnim animObj;
        /// <summary>
        /// When true, a finished animation is restarted from its first frame in Update; otherwise
        /// it is stopped.
        /// </summary>
        private bool _isLoop;
        private string curPlayName;
        private CTimer timer;
        /// <summary>
        /// User pause and system pause are separate flags: PauseOp runs when the first of them
        /// turns on, and ContinueOp only when both are off.
        /// </summary>
        private bool _isPause, _isSysPause;
        /// <summary>
        /// Array of entries with "name", "dir" and an optional "type", searched by Load.
        /// </summary>
        private JsonData animList = new JsonData();

        public SnapshotAnimTools(string name)
        {
            animObj = null;
            this._isLoop = true;
            this.timer = new CTimer();
        }

        #region 单例模式
        public static SnapshotAnimTools Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
        }
        #endregion

        /// <summary>
        /// Replaces the list; JsonMapper.ToObject throws on malformed JSON.
        /// </summary>
        public void SetAnimsList(string jsonStr)
        {
            animList = JsonMapper.ToObject(jsonStr);
        }


        public object GetAnimObj()
        {
            return animObj;

        }

        /// <summary>
        /// Coroutine: on success replaces animList with the parsed content; on any failure the old
        /// list stays.
        /// </summary>
        public IEnumerator LoadAnimConfigsFromServer()
        {
            string loadurl = SnapshotLoadTools.GetURL("Animlist");

            WWW www = new WWW(loadurl);
            yield return www;
            if (www.error != null)
            {
                InfoPushPanel.Instance.ShowInfo(www.error, 3f);
                Debug.Log("________视点系统：载入Json出错：________" + www.error);
            }
            else
            {
                if (www.isDone)
                {
                    JsonData jd = LitJson.JsonMapper.ToObject(www.text);
                    bool successful = (bool)jd["state"];
                    if (successful)
                    {
                        Debug.Log("________视点系统：载入Json成功");
                        string str = jd["content"].ToString();
                        JsonData data = LitJson.JsonMapper.ToObject(str);
                        animList = data;
                    }
                    else
                    {
                        Debug.Log("________视点系统：载入son失败_________" + jd["content"]);
                    }
                }
            }
        }
        public JsonData GetAnimConfigs()
        {

            return animList;
        }

        /// <summary>
        /// Uses the first entry whose name matches. An empty "dir" returns false, a missing "type"
        /// defaults to SNAPSHOT and is written into the entry, and a sequence type returns false.
        /// The result is true once loading has started, not when it finishes.
        /// </summary>
        public bool Load(string name)
        {
            SnapshotAnim animObj = null;
            if (animList != null)
            {
                for (int i = 0; i < animList.Count; i++)
                {
                    JsonData data = animList[i];
                    if (data["name"].ToString() == name)
                    {
                        if (data["dir"].ToString() == string.Empty)
                        {
                            return false;//不存在数据就返回flase ，不log
                        }

                        if (!data.ContainsKey("type"))
                        {
                            data["type"] = SnapshotAnim.telnerio_AnimType_SNAPSHOT;
                        }
                        string jsonPath = data["name"].ToString();
                        if (data["type"].ToString() == SnapshotAnim.telnerio_AnimType_SNAPSHOT)
                        {
                            animObj = new SnapshotAnim(name);
                        }
                        else if (data["type"].ToString() == SnapshotAnim.telnerio_AnimType_SNAPSHOT_ANIM_SEQUENCES)
                        {
                            return false;
                        }
                        Func<bool, bool> func = new System.Func<bool, bool>((bool b) => {
                            if (b)
                            {
                                

                                // Runs after the download, so the current animation is replaced
                                // and played only on success.
                                Instance.animObj = animObj;
                                Instance.animObj.Play();
                            }



                            return b;
                        });
                        StartCoroutine(animObj.LoadfromServer(jsonPath, func));                        
                        return true;
                    }
                }
            }
            return false;


        }

        /// <summary>
        /// Does nothing while either pause flag is set. On finish, looping calls Play again, which
        /// restarts at frame 0 and resets SnapshotManager.
        /// </summary>
        public void Update()
        {
            if (this.IsPause() || this.IsSysPause())
            {
                return;
            }
            if (this.animObj == null)
            {
                return;
            }
            this.animObj.Update();
            if (this.animObj.IsPlayOk())
            {
                if (this._isLoop)
                {
                    this.animObj.Play();
                }
                else
                {
                    this.Stop();
                }
            }
        }
        /// <summary>
        /// Stops any current animation without events and clears the user pause first. The argument
        /// is parsed as JSON: a JSON string such as "\"tour\"" loads the named entry, while
        /// anything else, such as a frame array, goes to LoadByData. The result is always true.
        /// </summary>
        public bool Play(string name, bool isLoop)
        {
            if (this.animObj != null)
            {
                this.Pause(false);
                this.HidePlayIcon();
                this.animObj.Stop(false);
                this.animObj = null;
            }
            this._isLoop = isLoop;


            JsonData jsond = JsonMapper.ToObject(name);
            if (jsond.IsString)
            {
                this.curPlayName = name;
                Load(jsond.ToString());
            }
            else {
                LoadByData(name);
            }
            

            return true; }
        public bool Play(string jsonStr)
        {
            return this.Play(jsonStr, true);
        }

        /// <summary>
        /// The whole JSON goes to LoadfromServer, which takes its inline branch for non-string
        /// values and installs and plays the result through the callback.
        /// </summary>
        public void LoadByData(string strJson)
        {
            SnapshotAnim animObj = null;
            animObj = new SnapshotAnim("动画");
            Func<bool, bool> func = new System.Func<bool, bool>((bool b) => {
                if (b)
                {
                    Instance.animObj = animObj;
                    Instance.animObj.Play();
                }
                return b;
            });
            StartCoroutine(animObj.LoadfromServer(strJson, func));
        }
        public bool IsPlaying()
        {
            if (this.animObj == null)
            {
                return false;
            }
            return this.animObj.IsPlaying();
        }
        /// <summary>
        /// With no animation loaded this reports true, so "nothing playing" reads as finished.
        /// </summary>
        public bool IsPlayOk()
        {
            if (this.animObj == null)
            {
                return true;
            }
            return this.animObj.IsPlayOk();
        }
        /// <summary>
        /// Also sets OrbitCamera.Instance.Pause, alongside the animation's idle timer.
        /// </summary>
        public void PauseOp()
        {
            OrbitCamera.Instance.Pause = true;
            if (this.animObj != null)
            {
                this.animObj.PauseOp();
            }
        }
        public void ContinueOp()
        {
            OrbitCamera.Instance.Pause = false;
            if (this.animObj != null)
            {
                this.animObj.ContinueOp();
            }
        }
        public void ShowPlayIcon()
        {
        }
        public void HidePlayIcon()
        {
        }
        #region
        /// <summary>
        /// Clears the user pause, which calls ContinueOp if the system pause is off.
        /// </summary>
        public void Reset()
        {
            if (this.animObj != null)
            {
                this.animObj.Reset();
            }
            this.HidePlayIcon();
            this.Pause(false);
        }
        public void Stop()
        {
            this.Stop(true);
        }
        /// <summary>
        /// Passes isFireEvent on to the animation, drops the reference, then calls Reset.
        /// </summary>
        public void Stop(bool isFireEvent)
        {
            if (this.animObj == null)
            {
                this.Reset();
                return;
            }
            this.animObj.Stop(isFireEvent);
            this.animObj = null;
            this.Reset();
        }
        public void Pause()
        {
            this.Pause(true);
        }
        /// <summary>
        /// Example: Pause(true) calls PauseOp; SysPause(true) then does nothing; Pause(false) does
        /// not resume because the system pause is set; SysPause(false) finally calls ContinueOp.
        /// </summary>
        public void Pause(bool opBool)
        {
            if (this._isPause == opBool)
            {
                return;
            }
            this._isPause = opBool;
            if (!this._isSysPause)
            {
                if (this._isPause)
                {
                    this.PauseOp();
                }
                else
                {
                    this.ContinueOp();
                }
            }
        }
        public void SysPause()
        {
            this.SysPause(true);
        }
        /// <summary>
        /// Mirror of Pause(bool) for the system flag: it resumes only if the user pause is off.
        /// </summary>
        public void SysPause(bool opBool)
        {
            if (this._isSysPause == opBool)
            {
                return;
            }
            this._isSysPause = opBool;
            if (!this._isPause)
            {
                if (this._isSysPause)
                {
                    this.PauseOp();
                }
                else
                {
                    this.ContinueOp();
                }
            }
        }
        public bool IsPause()
        {
            return this._isPause;
        }
        public bool IsSysPause()
        {
            return this._isSysPause;
        }
        #endregion
    }
}
