/*
 * Builds the 2D cross-section outlines used for lofting and defines two lofted scene objects that
 * use them, a pipe and a route. LoftSection turns a section type and a size into a list of Vector2
 * outline points. PipeLine and Route both derive from Loft and are created through ObjectManager.
 * When their parent changes they register in the parent FloorPlan's list and move under its root
 * transform, and Clear removes them from that list. The Create overloads configure path, section
 * type, colour, texture, material scale and radius after the object exists, Clone copies the same
 * settings onto a fresh object, and each nested memento forwards every call to a Loft.LoftMemento.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    /// <summary>
    /// 放样常用的形状，主要定义放样的横截面
    /// </summary>
    public class LoftSection
    {
        /// <summary>
        /// Saved data stores these values by name (SaveJson_Simplify writes ToString and
        /// LoadJson_Simplify uses Enum.Parse), so renaming a member stops older saves from loading.
        /// </summary>
        public enum SectionType
        {
            Circle = 0,
            Triangle = 1,
            Square = 2,
            PlatPlane = 3,      // 平面
        }

        // 生成圆
        public static List<Vector2> GenerateCircle(float r, int seg)
        {
            List<Vector2> List = new List<Vector2>();   //最后要返回的参数  
            // Each step is close to 2π/seg radians, e.g. 36 segments give about 0.1745 rad (10°).
            // If seg is zero or negative the loop body never runs and an empty list is returned,
            // because float division by zero gives infinity rather than throwing.
            float eachAngle = 6.283f / seg;             //获得每一个等分上下两边点围成的角的角度
            for (int i = 0; i < seg; i++)
            {
                // Points start at (r, 0) and go counterclockwise, ending one step short of a full
                // turn so the first point is not repeated; with r = 0.2 and 36 segments, i = 9
                // gives about (0, 0.2).
                Vector2 pos = new Vector2(r * Mathf.Cos(i * eachAngle), r * Mathf.Sin(i * eachAngle));
                //获取现有点的位置之后向mesh添加项点       
                List.Add(pos);
            }
            return List;
        }

        // 生成等边三角形
        public static List<Vector2> GenerateTriangle(float mul)
        {
            // Vertices of an equilateral triangle inscribed in a circle of radius mul about the
            // origin: apex on +y and the base corners 30° below the x axis. With mul = 1 the
            // points are (0, 1), (-0.866, -0.5), (0.866, -0.5), in counterclockwise order.
            Vector2 v1 = new Vector2(0.0f, mul);
            Vector2 v2 = new Vector2(-mul * Mathf.Cos(30 / 180f * Mathf.PI), -mul * Mathf.Sin(30 / 180f * Mathf.PI));
            Vector2 v3 = new Vector2(mul * Mathf.Cos(30 / 180f * Mathf.PI), -mul * Mathf.Sin(30 / 180f * Mathf.PI));
            return new List<Vector2>()
            {
                v1,v2,v3
            };
        }

        // 正方形
        public static List<Vector2> GenreateSquare(float mul)
        {
            float x = mul;
            // Square of half-width mul centred on the origin, listed top-right, top-left,
            // bottom-left, bottom-right. The two top corners are shifted 0.001 toward -x, so mul =
            // 0.2 gives (0.199, 0.2), (-0.201, 0.2), (-0.2, -0.2), (0.2, -0.2).
            Vector2 v1 = new Vector2(x - 0.001f, x);
            Vector2 v2 = new Vector2(-x - 0.001f, x);
            Vector2 v3 = new Vector2(-x, -x);
            Vector2 v4 = new Vector2(x, -x);
            return new List<Vector2>()
            {
                v1,v2,v3,v4
            };
        }

     

        // 平面
        public static List<Vector2> GenreatePlane() {
            // Fixed-size flat strip: half-width 0.1 and total thickness 0.02 (y from -0.01 to
            // 0.01), with the same vertex order and 0.001 shift as the square.
            float x = 0.1f;
            Vector2 v1 = new Vector2(x - 0.001f, 0.01f);
            Vector2 v2 = new Vector2(-x - 0.001f, 0.01f);
            Vector2 v3 = new Vector2(-x, -0.01f);
            Vector2 v4 = new Vector2(x, -0.01f);
            return new List<Vector2>()
            {
                v1,v2,v3,v4
            };
        }

        /// <summary>
        /// Same strip as the parameterless overload, but mul sets the half-width while the
        /// thickness stays 0.02; a Route with radius 0.5 therefore gets a strip 1.0 wide and 0.02
        /// thick.
        /// </summary>
        public static List<Vector2> GenreatePlane(float mul)
        {
            float x = mul;
            Vector2 v1 = new Vector2(x - 0.001f, 0.01f);
            Vector2 v2 = new Vector2(-x - 0.001f, 0.01f);
            Vector2 v3 = new Vector2(-x, -0.01f);
            Vector2 v4 = new Vector2(x, -0.01f);
            return new List<Vector2>()
            {
                v1,v2,v3,v4
            };
        }

        /// <summary>
        /// radius means the circle radius, the square and plane half-width, or the triangle
        /// circumradius, depending on type. Circles always get 36 segments, and any value outside
        /// the enum (for example an int cast) falls through to the circle.
        /// </summary>
        public static List<Vector2> GetSection(float radius, SectionType type)
        {
            switch (type)
            {
                case SectionType.Circle:
                    return LoftSection.GenerateCircle(radius, 36);
                case SectionType.Square:
                    return LoftSection.GenreateSquare(radius);
                case SectionType.Triangle:
                    return LoftSection.GenerateTriangle(radius);
                case SectionType.PlatPlane:
                    return LoftSection.GenreatePlane(radius);
                default:
                    return LoftSection.GenerateCircle(radius, 36);
            }
        }

    }


    /// <summary>
    /// Lofted pipe with a circular section by default; its PipeLinePoint control points are visible
    /// only while the pipe or one of its points is selected.
    /// </summary>
    public class PipeLine : Loft
    {
        public PipeLine() { }

        /// <summary>
        /// Unity requires the "Loft" tag to be defined in the project's tag list, otherwise
        /// assigning it throws.
        /// </summary>
        public static PipeLine Create(string id, BaseObject parent) {
            PipeLine pipeline = ObjectManager.Instance.CreateObject<PipeLine>(id, parent);
            pipeline.tag = "Loft";
            pipeline.name = "PipeLine";
            return pipeline;
        }

        /// <summary>
        /// Points are set first, then section type, colour, a null texture (Route.Create passes a
        /// real one), material scale 0.5 and radius 0.2. Awake assigns 20 to the radius field, so
        /// this overload is where the 0.2 comes from.
        /// </summary>
        public static PipeLine Create(string id, List<Vector3> path, Color color ,LoftSection.SectionType secType, BaseObject parent) {
            PipeLine pipeline = Create(id, parent);
            pipeline.SetPipePoints(path);
            pipeline.SectionType = secType;
            pipeline.SetColor(color);
            pipeline.SetTexture(null);
            pipeline.SetBodyMatScale(new Vector2(0.5f, 0.5f));
            pipeline.SectionRadius = 0.2f;
            return pipeline;
        }


        public override string Cls
        {
            get { return "PipeLine"; }
        }

        public override int ClsID
        {
            get
            {
                return ObjectFactory.CLSID_PIPELINE;
            }
        }

        public override string TagString
        {
            get
            {
                return "Loft";
            }
        }

        /// <summary>
        /// The clone gets the same local position and colour under parentObj. Path points, section
        /// type, material scale and radius are copied; the texture is not copied here.
        /// </summary>
        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            PipeLine newObject = ObjectManager.Instance.CreateObject<PipeLine>(cloneId, parentObj);
            newObject.name = "(clone)" + this.TagString;
            newObject.transform.localPosition = this.transform.localPosition;
            //设置颜色
            newObject.mColor = this.mColor;
            //克隆path点
            for (int i = 0; i < this.PathPoints.Count; i++)
            {
                // Each stored path point is offset by the clone's world position before it is
                // added; e.g. a stored point (1, 0, 0) with the clone at (5, 0, 2) is added at (6,
                // 0, 2).
                newObject.AddPoint(this.PathPoints[i] + newObject.transform.position);
            }
            //克隆属性
            newObject.SectionType = this.SectionType;
            newObject.mBodyMatScale = this.mBodyMatScale;
            newObject.SectionRadius = this.SectionRadius;

            return newObject;
        }

        /// <summary>
        /// Unity calls Awake once when the component first becomes active. It sets the defaults:
        /// circle section, radius field 20, material scale 0.5 and the default pipe material; the
        /// Create overload that takes a path replaces some of these afterwards.
        /// </summary>
        private void Awake()
        {
            mBodyMatScale = new Vector2(0.5f, 0.5f);
            mSectionType = LoftSection.SectionType.Circle;
            mSectionRadius = 20;
            bodyMat = DefaultResources.PipeLineDefaultMat;
        }

        /// <summary>
        /// Selecting the pipe shows every control point. Because AddPoint hides each new point,
        /// points added while the pipe is already selected stay hidden until the next selection.
        /// </summary>
        public override void OnSelect()
        {
            base.OnSelect();
            for (int i = 0; i < this.PipePoints.Count; i++)
            {
                this.PipePoints[i].Show(true);
            }
        }

        public override void OnDeselect()
        {
            base.OnDeselect();
            for (int i = 0; i < this.PipePoints.Count; i++)
            {
                this.PipePoints[i].Show(false);
            }
        }

        public override void Build()
        {
            base.Build();
        }

        /// <summary>
        /// Repeated calls with the current state return at once. Only the cached renderers are
        /// toggled, not the control points, and isShown is updated even when no renderers are
        /// cached.
        /// </summary>
        public override void Show(bool flag)
        {
            if (flag == isShown)
            {
                return;
            }

            if (cachedRenderers != null)
            {
                for (int i = cachedRenderers.Length, j = 0; j < i; j++)
                {
                    cachedRenderers[j].enabled = flag;
                }
            }

            isShown = flag;
        }

        /// <summary>
        /// index must lie between 0 and the current point count, because List.Insert throws outside
        /// that range. The point is built before it is positioned and coloured. UpdatePointDir runs
        /// after the insert so the new point and its neighbours get their directions recomputed.
        /// </summary>
        public override LoftPoint AddPoint(Vector3 point, int index, string id)
        {
            LoftPoint lp = ObjectManager.Instance.CreateObject<PipeLinePoint>(id, this);
            lp.AnchorPrefab = this.mAnchorPrefab;
            mPipePoints.Insert(index, lp);
            lp.Build();
            lp.SetPosition(point);
            lp.SetColor(this.GetColor());
            UpdatePointDir();
            lp.Show(false);
            return lp;
        }

        /// <summary>
        /// The parent must be a FloorPlan: any other parent makes the cast null and the next line
        /// throws. The pipe is added to pipeLineList and reparented under pipeLineRoot.
        /// </summary>
        protected override void NotifyParentChanged()
        {
            FloorPlan floorplan = this.ParentObject as FloorPlan;
            floorplan.pipeLineList.Add(this);
            this.transform.parent = floorplan.pipeLineRoot;
        }

        /// <summary>
        /// base.Clear runs first, then the pipe is removed from the FloorPlan list that
        /// NotifyParentChanged added it to.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FloorPlan floorplan = this.ParentObject as FloorPlan;
            floorplan.pipeLineList.Remove(this);
        }


        /// <summary>
        /// Writes "secTp" (the enum name) and "rds" (the radius as text) after the base fields;
        /// LoadJson_Simplify reads the same two keys.
        /// </summary>
        public override void SaveJson_Simplify(LitJson.JsonWriter jsonWriter)
        {
            base.SaveJson_Simplify(jsonWriter);
            jsonWriter.WritePropertyName("secTp");
            jsonWriter.Write(mSectionType.ToString());
            jsonWriter.WritePropertyName("rds");
            jsonWriter.Write(mSectionRadius.ToString());
        }

        public override void LoadJson_Simplify(LitJson.JsonData jsonData)
        {
            base.LoadJson_Simplify(jsonData);
            if (jsonData.ContainsKey("secTp"))
            {
                // Missing keys leave the Awake defaults in place. A name that is not an enum
                // member makes Enum.Parse throw, and a non-numeric "rds" makes float.Parse throw.
                this.mSectionType = (Dranonor.LoftSection.SectionType)Enum.Parse(typeof(Dranonor.LoftSection.SectionType), jsonData["secTp"].ToString());
            }
            if (jsonData.ContainsKey("rds"))
            {
                this.mSectionRadius = float.Parse(jsonData["rds"].ToString());
            }
        }

        /// <summary>
        /// Undo and restore snapshot for a pipe. Every call forwards to the wrapped LoftMemento;
        /// only MementoType differs, returning "PipeLine" so the stored type can be told apart from
        /// a route.
        /// </summary>
        public class PipeLineMemento : IMemento
        {
            Loft.LoftMemento loftMem;
            
            public PipeLineMemento() {
                loftMem = new Loft.LoftMemento();
            }

            public PipeLineMemento(PipeLine m)
            {
                loftMem = new Loft.LoftMemento(m);
            }

            public string GetID()
            {
                return loftMem.GetID();
            }

            public string GetParentID()
            {
                return loftMem.GetParentID();
            }

            public string MementoType()
            {
                return "PipeLine";
            }

            public void SerializeToJson(LitJson.JsonWriter jsonWriter)
            {
                loftMem.SerializeToJson(jsonWriter);
            }

            public void DeseriallizeFromJson(LitJson.JsonData jsonData)
            {
                loftMem.DeseriallizeFromJson(jsonData);
            }

            public void Restore(PipeLine m) {
                loftMem.Restore(m);
            }
        }

    }

    /// <summary>
    /// Control point of a pipe. Selecting any one point shows all the loft points of its parent
    /// pipe, and deselecting hides them; the parent must be a PipeLine or pl is null.
    /// </summary>
    public class PipeLinePoint : LoftPoint
    {
        public PipeLinePoint() { }

        public override void OnSelect()
        {
            base.OnSelect();
            PipeLine pl = this.parentObject as PipeLine;
            pl.ShowLoftPoints(true);
        }

        public override void OnDeselect()
        {
            base.OnDeselect();
            PipeLine pl = this.parentObject as PipeLine;
            pl.ShowLoftPoints(false);
        }

    }

    /// <summary>
    /// Lofted flat strip (PlatPlane section) whose texture can scroll along its length each frame.
    /// </summary>
    public class Route : Loft
    {
        public Route() { 
        }

        public static Route Create(string id, BaseObject parent) {
            Route route = ObjectManager.Instance.CreateObject<Route>(id, parent);
            route.tag = "Loft";
            route.name = "Route";
            return route;
        }

        /// <summary>
        /// Route paths always use the flat-plane section with half-width 0.5; the texture given
        /// here is applied, but Build replaces it later.
        /// </summary>
        public static Route Create(string id, List<Vector3> path, Texture2D mat, Color color,BaseObject parent)
        {
            Route route = Create(id,parent);
            route.SetPipePoints(path);
            route.SectionType = LoftSection.SectionType.PlatPlane;
            route.SetColor(color);
            route.SetTexture(mat);
            route.SetBodyMatScale(new Vector2(0.5f, 0.5f));
            route.SectionRadius = 0.5f;
            return route;
        }

        public override string Cls
        {
            get { return "Route"; }
        }

        public override int ClsID
        {
            get
            {
                return ObjectFactory.CLSID_ROUTE;
            }
        }

        //obj类型
        public override string TagString
        {
            get
            {
                return "Loft";
            }
        }

        /// <summary>
        /// Defaults used before Create runs: plane section, radius 0.5, material scale 0.5, and the
        /// default route material.
        /// </summary>
        private void Awake()
        {
            mBodyMatScale = new Vector2(0.5f, 0.5f);
            mSectionType = LoftSection.SectionType.PlatPlane;
            mSectionRadius = 0.5f;
            bodyMat = DefaultResources.RouteDefaultMat;
        }

        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            Route newObject = ObjectManager.Instance.CreateObject<Route>(cloneId, parentObj);
            newObject.name = "(clone)" + this.TagString;
            newObject.transform.localPosition = this.transform.localPosition;
            //设置颜色
            newObject.mColor = this.mColor;
            //克隆path点
            for (int i = 0; i < PathPoints.Count; i++)
            {
                newObject.AddPoint(PathPoints[i] + newObject.transform.position);
            }
            //克隆属性
            newObject.SectionType = this.SectionType;
            newObject.mBodyMatScale = this.mBodyMatScale;
            newObject.SectionRadius = this.SectionRadius;

            return newObject;
        }

        /// <summary>
        /// Runs every frame, but only after a build and while animation is enabled.
        /// Renderer.materials returns this renderer's own material instances, so setting the main
        /// texture's x offset to -Time.time scrolls the texture on this route alone.
        /// </summary>
        void Update()
        {
            if (mBuildedFlag && mEnableAnim)
            {
                var meshRender = mMeshRender;
                var mats = meshRender.materials;
                meshRender.materials[0].SetTextureOffset("_MainTex", new Vector2(-Time.time, 0));
            }
        }

        /// <summary>
        /// SetTexture runs with the default route texture before every base.Build, so it replaces
        /// any texture set earlier, including the one passed to Create.
        /// </summary>
        public override void Build()
        {
            SetTexture(DefaultResources.RouteDefaultTex);
            base.Build();
        }

        /// <summary>
        /// Same contract as PipeLine.NotifyParentChanged, but using routeList and routeRoot; the
        /// parent must be a FloorPlan.
        /// </summary>
        protected override void NotifyParentChanged()
        {
            FloorPlan floorplan = this.ParentObject as FloorPlan;
            floorplan.routeList.Add(this);
            this.transform.parent = floorplan.routeRoot;
        }

        /// <summary>
        /// Removes the route from the FloorPlan routeList after base.Clear, undoing the
        /// registration made in NotifyParentChanged.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            FloorPlan floorplan = this.ParentObject as FloorPlan;
            floorplan.routeList.Remove(this);
        }

        /// <summary>
        /// Route counterpart of PipeLineMemento: it forwards everything to a LoftMemento and
        /// reports "Route" as its type.
        /// </summary>
        public class RouteMemento : IMemento
        {
            Loft.LoftMemento loftMem;

            public RouteMemento()
            {
                loftMem = new Loft.LoftMemento();
            }

            public RouteMemento(Route m)
            {
                loftMem = new Loft.LoftMemento(m);
            }

            public string GetID()
            {
                return loftMem.GetID();
            }

            public string GetParentID()
            {
                return loftMem.GetParentID();
            }

            public string MementoType()
            {
                return "Route";
            }

            public void SerializeToJson(LitJson.JsonWriter jsonWriter)
            {
                loftMem.SerializeToJson(jsonWriter);
            }

            public void DeseriallizeFromJson(LitJson.JsonData jsonData)
            {
                loftMem.DeseriallizeFromJson(jsonData);
            }

            public void Restore(Route m)
            {
                loftMem.Restore(m);
            }

        }

    }
}
