/*
 * Places an editable text label in the 3D scene under a floor plan. The label is built from a
 * prefab canvas whose Text component holds the content, plus a hidden cube sized to the text for
 * selection highlight and picking. Font size, color, text and hover height live in fields, and
 * Build and the setters push them to the Text component. Build must run before the Text setter,
 * SetFontSize or anything else that reaches UpdateText. LoadJson, LoadJson_Simplify and the nested
 * memento only fill fields and a pending position and clear mIsInited, so the next Build applies
 * that position. State is saved as full JSON, as short-keyed JSON, or as a memento that leaves out
 * default values.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using System.Collections.Generic;

using LitJson;

namespace Dranonor
{
    public class Text3D : BaseObject
    {
        /// <summary>
        /// Also used as the Unity tag set in Build and as the memento type string.
        /// </summary>
        public static string TAG = "Text3D";

        /// <summary>
        /// Keys shared by GetParamInfo, SetParamInfo and OnDataChange; the JSON save and load
        /// methods spell out their own keys.
        /// </summary>
        public static string FONTSIZE = "fontSize";//字体大小
        public static string COLOR = "color";//字体颜色
        public static string TEXT = "text";//3D文本内容
        public static string SUSPEND = "suspend";//悬空高度

        /// <summary>
        /// Defaults used by the shorter Create overloads and by the memento, which omits any value
        /// equal to them and fills them back in on load.
        /// </summary>
        public static string DEFAULTTEXT = Language.get("请输入文字");
        public static Color DEFAULTCOLOR = Color.green;
        public static int DEFAULTFONTSIZE = 7;

        Color mColor = DEFAULTCOLOR;
        string mText = "请输入文字";
        /// <summary>
        /// Applied as the local y coordinate by the Suspend setter and by SetPosition.
        /// </summary>
        float mSuspend = 2.9f; //悬空高度。离地面的距离
        /// <summary>
        /// Starts true, so Build on a freshly created label does not move it to the unset mPos;
        /// LoadJson, LoadJson_Simplify and memento Restore set it false to request that move.
        /// </summary>
        bool mIsInited = true;

        /// <summary>
        /// Chains to the next overload with the origin as position, which then chains to the full
        /// overload with the default text, color and size.
        /// </summary>
        public static Text3D Create(string id, BaseObject parent)
        {
            return Create(id, Vector3.zero, parent);           
        }

        public static Text3D Create(string id, Vector3 pos, BaseObject parent)
        {
            return Create( id, pos, Text3D.DEFAULTTEXT,Text3D.DEFAULTCOLOR,Text3D.DEFAULTFONTSIZE,parent);
        }

        /// <summary>
        /// Order matters: Build comes first because it creates the Text component that the Text
        /// setter and SetFontSize write to and UpdateText measures; SetPosition then adds Suspend
        /// as the local height.
        /// </summary>
        public static Text3D Create(string id, Vector3 pos, string textStr, Color color, int fontSize, BaseObject parent)
        {
            Text3D t = ObjectManager.Instance.CreateObject<Text3D>(id, parent);
            t.Build();
            t.SetPosition(pos);
            t.Text = textStr; 
            t.SetColor(color);
            t.SetFontSize(fontSize);
            t.ID = id;
            return t;
        }

        public override string Cls
        {
            get { return "Text3D"; }
        }
        public override int ClsID
        {
            get { return ObjectFactory.CLSID_TEXT3D; }
        }

        public override string TagString
        {
            get { return "Text3D"; }
        }

        /// <summary>
        /// Cube made in Awake as a child; its renderer is the selection highlight, its scale
        /// follows the text size, and its layer decides whether it can be picked.
        /// </summary>
        GameObject mSelectCube = null;
        Renderer mSelectCubeRender = null;

        Text mTextMesh = null;//文字内容
        /// <summary>
        /// Prefab instance holding the Canvas, whose first child carries mTextMesh; it is created
        /// once and reused by later Build calls.
        /// </summary>
        GameObject m3DTextObj = null;

        //——————————————————————————————属性域
        public float Suspend
        {
            get { return mSuspend; }
            set
            {
                mSuspend = value;
                // Only the local y changes, so x and z keep whatever SetPosition put there.
                Vector3 localPos = transform.localPosition;
                localPos.y = mSuspend;
                transform.localPosition = localPos;
            }           
        }

        public string Text
        {
            get { return mText; }
            set
            {
                // An unchanged value is skipped with no relayout; a new value goes to the Text
                // component and resizes the cube, which needs Build to have run.
                if (mText.Equals(value) == false)
                {
                    mText = value;
                    mTextMesh.text = mText;
                    UpdateText();
                }
            }
        }

        //——————————————————————————————记忆状态
        public override IMemento CreateMemento()
        {
            return new Text3DMemento(this);
        }

        public override void RestoreMemento(IMemento mem)
        {
            // Expects a Text3DMemento; Restore only sets fields and the parent, leaving the
            // visuals to the next Build.
            Text3DMemento m = mem as Text3DMemento;
            m.Restore(this);
        }

        //——————————————————————————————unity消息机制
        void Awake()
        {
            // The cube starts with its renderer off and is shown only by OnSelect.
            if (mSelectCube == null)
            {
                mSelectCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                mSelectCube.name = "selectCube";
                mSelectCubeRender = mSelectCube.GetComponent<Renderer>();
                mSelectCubeRender.material = DefaultResources.Text3DSelectedMat;

                mSelectCube.transform.parent = transform;
                mSelectCubeRender.enabled = false;
            }
        }

        void Start()
        {

        }

        void Update()
        {
            
        }

        //——————————————————————————————继承接口
        protected override void NotifyParentChanged()
        {
            // The parent is assumed to be a FloorPlan; the label joins its text3DList and moves
            // under text3DRoot, and Clear undoes both.
            FloorPlan f = ParentObject as FloorPlan;
            f.text3DList.Add(this);
            transform.parent = f.text3DRoot;
        }

        void UpdateText()
        {
            // A collider is added to the Text object on first use and kept afterwards; the cube
            // takes x and y from the text's preferred size, so a width of 30 and height of 8 gives
            // 30 × 8 × 0.1 before the object's own scale.
            BoxCollider box = mTextMesh.GetComponent<BoxCollider>();
            if(box == null)
            {
                box = mTextMesh.gameObject.AddComponent<BoxCollider>();
            }

            mSelectCube.transform.localScale = new Vector3(mTextMesh.preferredWidth, mTextMesh.preferredHeight, 0.1f);
            m3DTextObj.transform.localPosition = new Vector3(0,0,0);
        }

        public override void SetPickEnabled(bool bEnable)
        {
            base.SetPickEnabled(bEnable);

            // Layer 0 is Unity's Default layer and layer 2 is the built-in Ignore Raycast layer,
            // so disabling picking hides the cube from raycasts.
            if (this.isPickEnabled)
            {
                mSelectCube.layer = 0;
            }
            else
            {
                mSelectCube.layer = 2;
            }
        }

        public Dictionary<string, object> GetParamInfo()
        {
            Dictionary<string, object> paramInfo = new Dictionary<string, object>();
            paramInfo.Add(FONTSIZE, mFontSize);
            // The color is read back from the Text component rather than mColor, so this also
            // needs Build to have run.
            paramInfo.Add(COLOR, mTextMesh.color);
            paramInfo.Add(TEXT, mText);
            paramInfo.Add(SUSPEND, mSuspend);

            return paramInfo;
        }

        public void SetParamInfo(Dictionary<string, object> info)
        {
            foreach (string k in info.Keys)
            {
                if (k.Equals(FONTSIZE))
                {
                    // Font size must arrive as a boxed int and color as a boxed Color; any other
                    // type throws on the cast.
                    SetFontSize((int)info[k]);
                }
                else if (k.Equals(COLOR))
                {
                    SetColor((Color)info[k]);
                }
                else if (k.Equals(TEXT))
                {
                    Text = (string)info[k];
                }
                else if (k.Equals(SUSPEND))
                {
                    // Suspend goes through ToString and float.Parse, so a boxed int, float or
                    // double all work.
                    Suspend = float.Parse(info[k].ToString());
                }
            }
        }

        int mFontSize;
        public void SetColor(Color color)
        {
            mColor = color;

            if (mTextMesh != null)
            {
                mTextMesh.color = color;
            }
        }

        public Color GetColor()
        {
            return mColor;
        }

        public void SetFontSize(int size)
        {
            // Clamped to 1..160, so 200 becomes 160 and 0 becomes 1.
            if (size > 160)
            {
                size = 160;
            }
            if (size < 1)
            {
                size = 1;
            }
            mFontSize = size;
            if (mTextMesh != null)
            {
                mTextMesh.fontSize = size;
            }
            
            // UpdateText reads mTextMesh without a check, so this must follow Build; it resizes
            // the cube to the text's new preferred size.
            UpdateText();
        }

        public int GetFontSize()
        {
            return mFontSize;
        }

        public Vector3 GetSize()
        {
            // Combines the cube's scale with this object's own scale: a cube of 30 × 8 × 0.1 under
            // the 0.2 scale set in Build gives 6 × 1.6 × 0.02.
            Vector3 restCubeScale = mSelectCube.transform.localScale;
            Vector3 parentScale = transform.localScale;
            
            return new Vector3(restCubeScale.x * parentScale.x, restCubeScale.y * parentScale.y, restCubeScale.z * parentScale.z);
        }

        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            // Only raw fields and local position are copied, without calling Build; a later Build
            // reads mFontSize, mText and mColor into the Text component.
            Text3D t = ObjectManager.Instance.CreateObject<Text3D>(cloneId, parentObj);

            t.name = "(clone)" + TagString;

            t.transform.localPosition = transform.localPosition;            
            t.mFontSize = mFontSize;
            t.mColor = mColor;
            t.mSuspend = mSuspend;
            t.mText = mText;

            return t;
        }

        public override void OnSelect()
        {
            mSelectCubeRender.enabled = true;
        }

        public override void OnDeselect()
        {
            mSelectCubeRender.enabled = false;
        }

        public override void Clear()
        {
            // Reverses NotifyParentChanged: leaves the floor plan's list and detaches from its
            // transform.
            FloorPlan f = parentObject as FloorPlan;
            f.text3DList.Remove(this);

            transform.parent = null; 
        }

        public void OnDataChange(Dictionary<string, object> data)
        {
            // The literal "color" matches COLOR; the font size goes through ToString and
            // int.Parse, so a numeric string or a boxed number both work.
            if (data.ContainsKey("color"))
            {
                Color color = (Color)data["color"];
                SetColor(color);
            }
            if (data.ContainsKey(FONTSIZE))
            {
                int fsize = int.Parse(data[FONTSIZE].ToString());
                SetFontSize(fsize);
            }
        }

        /// <summary>
        /// Position waiting to be applied by Build while mIsInited is false; set by the load
        /// methods and by memento Restore.
        /// </summary>
        Vector3 mPos;

        public override void Build()
        {
            // 唯一一次创建 3D文字。创建挂子节点于本物体
            if (m3DTextObj == null)
            {
                // The prefab is instantiated only on the first Build, so repeated Build calls
                // reuse one canvas.
                m3DTextObj = GameObject.Instantiate(DefaultResources.Text3DPrefab);
            }
            // 获取 TEXT 属性
            mTextMesh = m3DTextObj.transform.GetChild(0).GetComponent<Text>();

            Canvas c = m3DTextObj.GetComponent<Canvas>();
            // Passing true keeps the canvas's world position while making it a child of this
            // object.
            c.transform.SetParent(this.gameObject.transform, true);
            c.worldCamera = Camera.main;

            //记录颜色、字体大小、朝向            
            mTextMesh.fontSize = mFontSize;          

            mTextMesh.text = mText;
            mTextMesh.alignment = TextAnchor.MiddleCenter;

            // The 90° turn about the x axis happens only when no rotation is set, so a rotation
            // loaded from JSON is kept.
            if (gameObject.transform.localRotation == Quaternion.identity)
            {
                gameObject.transform.Rotate(Vector3.right, 90f);
            }
            
            gameObject.tag = Text3D.TAG;

            //单个文字内容  长度及高度的调整
            UpdateText();

            // The scale is set after UpdateText, so the cube's scale holds the raw text size and
            // GetSize applies this 0.2 on top.
            gameObject.transform.localScale = new Vector3(0.2f, 0.2f,0.2f);
            mTextMesh.color = mColor;

            // Runs once after a load or memento restore, then resets the flag so later Builds
            // leave the position alone.
            if (mIsInited == false)
            {
                SetPosition(mPos);
                mIsInited = true;
            }
         
            
        }

        public void SetPosition(Vector3 pos)
        {
            //悬空高度不能消除。设置位置始终带这个悬空偏移
            gameObject.transform.position = pos;
            // The world position is overwritten in local y by Suspend: with an untransformed
            // parent, (5, 0, 3) ends at local (5, 2.9, 3) at the default height.
            Vector3 localPos = gameObject.transform.localPosition;
            localPos.y = this.Suspend;
            gameObject.transform.localPosition = localPos;
        }

        public Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }

        public override void Show(bool flag)
        {
            base.Show(flag);

            // Besides the base handling, the whole GameObject is activated or deactivated,
            // including the canvas and cube children.
            gameObject.SetActive(flag);
        }
       

        //——————————保存加载

        public override void SaveJson(JsonWriter jsonWriter)
        {
            // The ID is the GameObject name, which LoadJson writes back to the name.
            jsonWriter.WritePropertyName("ID");
            jsonWriter.Write(this.name);

            jsonWriter.WritePropertyName("pos");
            // Position and rotation are saved in world space through StringConverter.
            jsonWriter.Write(StringConverter.ToString(transform.position));

            jsonWriter.WritePropertyName("rot");
            jsonWriter.Write(StringConverter.ToString(transform.rotation));

            jsonWriter.WritePropertyName("fontSize");
            jsonWriter.Write(mFontSize.ToString());

            jsonWriter.WritePropertyName("suspend");
            jsonWriter.Write(Suspend.ToString());

            jsonWriter.WritePropertyName("color");
            // The color is written as four space-separated floats, for example "0 1 0 1" for
            // green, which LoadJson splits on spaces.
            Color color = mTextMesh.color;
            jsonWriter.Write(color.r + " " + color.g + " " + color.b + " " + color.a);
            
            jsonWriter.WritePropertyName("text");
           
            jsonWriter.Write(mTextMesh.text.ToString());


            // ///////////////////////////////////////必须加上的类-别
            jsonWriter.WritePropertyName("type");
            // LoadJson does not read "type"; it is skipped like any unknown key.
            jsonWriter.Write("3DText");
        }

        public override void LoadJson(JsonData jsonData)
        {
            // Only fields and the pending position are filled here; the visuals change on the next
            // Build.
            mIsInited = false;

            // Keys are matched one by one in whatever order they arrive, and unknown keys are
            // ignored.
            foreach (KeyValuePair<string, JsonData> kvp in jsonData.Inst_Object)
            {
                string skey = kvp.Key.ToString();
                if (skey.Equals("ID"))
                {
                    this.gameObject.name = kvp.Value.ToString();
                }
                else if (skey.Equals("fontSize"))
                {
                    mFontSize = int.Parse(kvp.Value.ToString());
                }
                else if (skey.Equals("color"))
                {
                    string[] v = kvp.Value.ToString().Split(' ');
                    Color c = new Color(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]), float.Parse(v[3]));
                    mColor = c;
                }
                else if (skey.Equals("pos"))
                {
                    mPos = StringConverter.ParseVector3(kvp.Value.ToString());                    
                }
                else if (skey.Equals("rot"))
                {
                    // The rotation is applied at once, and Build keeps it unless it is the
                    // identity.
                    transform.rotation = StringConverter.ParseQuaternion(kvp.Value.ToString());
                }
                else if (skey.Equals("text"))
                {
                    mText = kvp.Value.ToString();
                }
                else if (skey.Equals("suspend"))
                {
                    mSuspend = float.Parse(kvp.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Same content as SaveJson under shorter keys (font, sus, col) and without the type entry;
        /// LoadJson_Simplify reads it back.
        /// </summary>
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {
            jsonWriter.WritePropertyName("ID");
            jsonWriter.Write(this.name);
            jsonWriter.WritePropertyName("pos");
            jsonWriter.Write(StringConverter.ToString(transform.position));

            jsonWriter.WritePropertyName("rot");
            jsonWriter.Write(StringConverter.ToString(transform.rotation));

            jsonWriter.WritePropertyName("font");
            jsonWriter.Write(mFontSize.ToString());

            jsonWriter.WritePropertyName("sus");
            jsonWriter.Write(Suspend.ToString());

            jsonWriter.WritePropertyName("col");
            Color color = mTextMesh.color;
            jsonWriter.Write(color.r + " " + color.g + " " + color.b + " " + color.a);

            jsonWriter.WritePropertyName("text");          
            jsonWriter.Write(mTextMesh.text.ToString());
        }

        public override void LoadJson_Simplify(JsonData jsonData)
        {
            // Mirrors LoadJson with the short keys and the same deferred position handling.
            mIsInited = false;

            foreach (KeyValuePair<string, JsonData> kvp in jsonData.Inst_Object)
            {
                string skey = kvp.Key.ToString();
                if (skey.Equals("ID"))
                {
                    this.gameObject.name = kvp.Value.ToString();
                }
                else if (skey.Equals("font"))
                {
                    mFontSize = int.Parse(kvp.Value.ToString());
                }
                else if (skey.Equals("col"))
                {
                    string[] v = kvp.Value.ToString().Split(' ');
                    Color c = new Color(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]), float.Parse(v[3]));
                    mColor = c;
                }
                else if (skey.Equals("pos"))
                {
                    mPos = StringConverter.ParseVector3(kvp.Value.ToString());
                }
                else if (skey.Equals("rot"))
                {
                    transform.rotation = StringConverter.ParseQuaternion(kvp.Value.ToString());
                }
                else if (skey.Equals("text"))
                {
                    mText = kvp.Value.ToString();
                }
                else if (skey.Equals("sus"))
                {
                    mSuspend = float.Parse(kvp.Value.ToString());
                }
            }
        }
        
        //——————————————————————————————记忆状态
        public class Text3DMemento : IMemento
        {
            /// <summary>
            /// Snapshot of the label's fields plus its parent's ID and world position, enough to
            /// rebuild it through Restore and a later Build.
            /// </summary>
            int mFontSize;
            Color mColor;
            string mTextContent;
            float mSuspend;

            string mID;
            string mParentID;
            Vector3 mPos;

            public Text3DMemento()
            {

            }

            public Text3DMemento(Text3D m)
            {
                mID = m.ID;
                mFontSize = m.mFontSize;
                mColor = m.mColor;
                mTextContent = m.Text;
                mSuspend = m.Suspend;
                // The parent's ID is read directly, so the label must already have a parent when
                // the snapshot is taken.
                mParentID = m.parentObject.ID;
                // The world position is stored, and Build later passes it to SetPosition, which
                // reapplies Suspend as the height.
                mPos = m.GetPosition();

            }

            public void Restore(Text3D m)
            {
                m.ID = mID;
                m.mFontSize = mFontSize;
                m.mColor = mColor;
                m.mSuspend = mSuspend;
                m.mText= mTextContent;

                // The parent is found by ID through ObjectManager, so it must exist before Restore
                // is called.
                BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mParentID);
                m.ParentObject = parent;

                m.mPos = mPos;
                // Marks the position as pending, so the next Build moves the label to mPos.
                m.mIsInited = false;
            }

            public string GetID()
            {
                return mID;
            }

            public string GetParentID()
            {
                return mParentID;
            }

            public string MementoType()
            {
                return Text3D.TAG;
            }

            public void SerializeToJson(JsonWriter jsonWriter)
            {
                jsonWriter.WritePropertyName("type");
                // The type is written as the class ID, and DeseriallizeFromJson does not read it
                // back.
                jsonWriter.Write(ObjectFactory.CLSID_TEXT3D);

                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(mID);
                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(mParentID);
                // Text, font size and color are written only when they differ from the defaults;
                // DeseriallizeFromJson starts from the defaults, so omitted keys restore the same
                // values.
                if (mTextContent.Equals(Text3D.DEFAULTTEXT) == false)
                {
                    jsonWriter.WritePropertyName("cont");
                    jsonWriter.Write(mTextContent);
                }

                jsonWriter.WritePropertyName("pos");
                jsonWriter.Write(StringConverter.ToString(mPos));

                jsonWriter.WritePropertyName("susp");
                jsonWriter.Write((double)mSuspend);

                if (mFontSize != Text3D.DEFAULTFONTSIZE)
                {
                    jsonWriter.WritePropertyName("fontSize");
                    jsonWriter.Write(mFontSize);
                }

                // Color.Equals compares the components exactly, so any slight difference from pure
                // green is written out.
                if (mColor.Equals(Text3D.DEFAULTCOLOR) == false)
                {
                    jsonWriter.WritePropertyName("col");
                    jsonWriter.Write(StringConverter.ToString(mColor));
                }
            }

            
            public void DeseriallizeFromJson(JsonData jsonData)
            {
                //默认值
                mFontSize = Text3D.DEFAULTFONTSIZE;
                mColor = Text3D.DEFAULTCOLOR;
                mTextContent = Text3D.DEFAULTTEXT;

                // id, pID, pos and susp are read without a presence check and must be present.
                mID = jsonData["id"].ToString();
                mParentID = jsonData["pID"].ToString();
               
                mPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
                mSuspend = float.Parse(jsonData["susp"].ToString());
                if (jsonData.ContainsKey("fontSize"))
                {
                    mFontSize = int.Parse(jsonData["fontSize"].ToString());
                }
                if (jsonData.ContainsKey("cont"))
                {
                    mTextContent = jsonData["cont"].ToString();
                }
                if (jsonData.ContainsKey("col"))
                {
                    mColor = StringConverter.ParseColor(jsonData["col"].ToString());
                }
            }
        }
    }
}
