/*
 * Commands that place sensor and heatmap objects on FloorPlan.current. CmdTestCreateSensors
 * scatters a requested number of placements at random spots, names each one sensorPrefix plus its
 * index, and gives each a random temperature reading. The two heatmap commands take all their
 * settings from FromJson. Their Execute sizes the heatmap from a bound object's bounds when one is
 * found, applies scale and calls BuildParam. CmdCreateHeatmapObj then links sensors taken from a
 * list, from prefix plus index, or from buffered objects whose downward ray hits the heatmap;
 * CmdCreateHeatmapObjFromProp passes a monitor property instead. Undo of either heatmap command
 * destroys the heatmap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
  internal class CmdTestCreateSensors : BaseCommand
  {
    /// <summary>
    /// Both fields come only from FromJson. With sensorNum left at 0, Execute creates nothing.
    /// </summary>
    private string sensorPrefix;
    private int sensorNum;

    public CmdTestCreateSensors()
    {
    }

    public override void Execute()
    {
      var om      = ObjectManager.Instance;
      // Sensors land at random x and z between -20 and 20, at y 2, as children of
      // FloorPlan.current.
      float range = 20.0f;
      float temp  = 35.0f;

      for (int i = 0; i < this.sensorNum; ++i)
      {
        Vector3 pos = new Vector3(UnityEngine.Random.Range(-range, range), 2, UnityEngine.Random.Range(-range, range));
        // A fresh ID is made for each sensor, so running Execute twice creates a second set rather
        // than replacing the first.
        var eqID = om.GenObjectID();
        var go   = om.CreateObject<Placement>(eqID, FloorPlan.current);
        go.BuildParam("DataPoint", "79A1E91A989D488CAED1163A9D8F92F8", pos, Quaternion.identity, Vector3.one);
        // Example: prefix "T" and sensorNum 3 give the user IDs T0, T1 and T2. These are the same
        // names that CmdCreateHeatmapObj.FromJson builds from sensorPrefix and sensorNum.
        go.UserID = this.sensorPrefix + i.ToString();
        // 添加监测数据
        var mdata = go.GetOrCreateMonitorData();
        // This is the integer overload of UnityEngine.Random.Range, whose upper bound is excluded,
        // so the reading is a whole number from 25 to 44.
        var value = temp + Random.Range(-10, 10);
        mdata.RealTimeData.Add("温度监控", value.ToString());
      }
    }

    public override void UnExecute()
    {
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);
      if (jsonData.ContainsKey("sensorNum"))
      {
        this.sensorNum = int.Parse(jsonData["sensorNum"].ToString());
      }
      if (jsonData.ContainsKey("sensorPrefix"))
      {
        this.sensorPrefix = jsonData["sensorPrefix"].ToString();
      }
    }
  }
  internal class CmdCreateHeatmapObj : BaseCommand
  {
    /// <summary>
    /// Source and property path of a buffered list of sensor objects. An empty Key means there is
    /// none; otherwise Execute keeps the sensors whose downward ray hits the heatmap.
    /// </summary>
    protected KeyValuePair<string, string> sensorBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);
    private string                         userId;
    private string                         id;
    private Vector3                        pos                                              = Vector3.zero;
    private string                         target;
    /// <summary>
    /// Sensor IDs passed to SetupMonitor. FromJson may fill them from "sensors" and then replace
    /// them with prefix plus index, and Execute may replace them again with the ray-cast result.
    /// </summary>
    private string[]                       sensors;
    private string                         monitorItem;
    private string                         sensorPrefix;
    private int                            sensorNum           = 0;
    private string                         monitorDataPath;
    private string                         sensorValuePath;
    /// <summary>
    /// Either a string object ID or a KeyValuePair buffer whose path leads to a list of objects;
    /// null when no bound object was given.
    /// </summary>
    private object                         boundObj            = null;
    /// <summary>
    /// Height added to the heatmap's position.
    /// </summary>
    private float                          above               = 0;
    private int                            segX                = 32;
    private int                            segY                = 32;
    /// <summary>
    /// Sizes used when no bound object is found; otherwise they are replaced by the bound object's
    /// bounds.
    /// </summary>
    private float                          width               = 10.0f;
    private float                          height              = 10.0f;
    /// <summary>
    /// Multiplier applied to width and height after they are chosen.
    /// </summary>
    private float                          scale               = 1.0f;
    /// <summary>
    /// Value range passed to BuildParam.
    /// </summary>
    private float                          minValue            = 10.0f;
    private float                          maxValue            = 35.0f;

    public CmdCreateHeatmapObj()
    {
      // The ID is made at construction and kept, so the undo destroys the object this command
      // created. A "id" key in the JSON replaces it.
      this.id = ObjectManager.Instance.GenObjectID();
    }

    public CmdCreateHeatmapObj(string bdName, Vector3 p, Quaternion r, Vector3 vol)
    {
      this.id = ObjectManager.Instance.GenObjectID();
    }

    public override void Execute()
    {
      HeatmapObj heatmapObj  = ObjectManager.Instance.CreateObject<HeatmapObj>(this.id, FloorPlan.current);
      if (!string.IsNullOrEmpty(this.userId))
      {
        heatmapObj.UserID = this.userId;
      }

      BaseObject boundObj = null;
      Vector3    newPos   = this.pos;
      // A string is looked up by ID through UserObjectManager, whereas the heatmap itself is
      // created through ObjectManager.
      if (this.boundObj is string)           // 通过id查找对象
      {
        var boundObjId = (string)this.boundObj;
        boundObj = UserObjectManager.Instance.FindObject(boundObjId);
      }
      else if (this.boundObj != null)
      {
        // The buffer path must lead to a List<BaseObject>. Only its first element is used, so the
        // list must not be empty.
        var objs = (List<BaseObject>)this.GetFromBuffer((KeyValuePair<string, string>)this.boundObj);
        if (objs != null)
        {
          boundObj = objs[0];
        }
      }

      // The bound object's bounds give the width (x) and height (z), and its transform position
      // replaces pos.
      if (boundObj != null)
      {
        Bounds bounds = ObjectUtil.CalculateBounds(boundObj.gameObject);
        this.width  = bounds.size.x;
        this.height = bounds.size.z;
        newPos      = boundObj.transform.position;
      }
      // Example: bounds of 4 by 6, scale 1.5, above 0.5 and a bound object at (1, 0, 2) give a 6
      // by 9 heatmap at (1, 0.5, 2). Without a bound object, pos and the JSON or default sizes are
      // used in the same way.
      newPos.y += this.above;
      this.width  *= this.scale;
      this.height *= this.scale;
      heatmapObj.BuildParam(this.segX, this.segY, this.width, this.height, newPos, this.minValue, this.maxValue);

      // 指定传感器为碰撞到的设备
      var collider = heatmapObj.GetComponent<MeshCollider>();
      // Ray-casting needs both a sensor buffer and a MeshCollider on the heatmap; otherwise the
      // sensors from FromJson are kept.
      if (!string.IsNullOrEmpty(this.sensorBuffer.Key) && collider != null)
      {
        var sensors = (List<BaseObject>)GetFromBuffer(this.sensorBuffer);
        if (sensors.Count > 0)
        {
          var targeSensors = new List<string>();
          for (int i = 0; i < sensors.Count; ++i)
          {
            var sensor = sensors[i];
            Vector3 pos = sensor.transform.position;
            // Each sensor casts a ray straight down for up to 1000 units, tested against the
            // heatmap's collider only, so a sensor counts when it sits above the heatmap.
            Ray ray = new Ray(pos, Vector3.down);
            RaycastHit hitInfo;
            if (collider.Raycast(ray, out hitInfo, 1000))
            {
              // The UserID is preferred, with the object ID as the fallback.
              if (!string.IsNullOrEmpty(sensor.UserID))
              {
                targeSensors.Add(sensor.UserID);
              }
              else
              {
                targeSensors.Add(sensor.ID);
              }
            }
          }
          // If no ray hits, sensors becomes an empty array. If the buffered list was empty, the
          // earlier sensors are left as they were.
          this.sensors = targeSensors.ToArray();
        }
      }

      // sensors stays null when no JSON list, prefix or buffer supplied any.
      heatmapObj.SetupMonitor(this.sensors, this.monitorItem, this.sensorValuePath);
    }

    public override void UnExecute()
    {
      ObjectManager.Instance.DestroyObject(this.id);
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      return writer.ToString();
    }

    /// <summary>
    /// Every key is optional, and a missing key leaves the field's default. Order matters:
    /// "sensors" is read before sensorPrefix and sensorNum, which replace it when both are set.
    /// </summary>
    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);

      if (jsonData.ContainsKey("id"))
      {
        this.id = jsonData["id"].ToString();
      }
      if (jsonData.ContainsKey("uid"))
      {
        this.userId = jsonData["uid"].ToString();
      }
      if (jsonData.ContainsKey("segX"))
      {
        this.segX = int.Parse(jsonData["segX"].ToString());
      }
      if (jsonData.ContainsKey("segY"))
      {
        this.segY = int.Parse(jsonData["segY"].ToString());
      }
      if (jsonData.ContainsKey("width"))
      {
        this.width = float.Parse(jsonData["width"].ToString());
      }
      if (jsonData.ContainsKey("height"))
      {
        this.height = float.Parse(jsonData["height"].ToString());
      }
      if (jsonData.ContainsKey("boundObj"))
      {
        LitJson.JsonData jFrom = jsonData["boundObj"];
        // A string value is an object ID; an object value is a single-entry buffer.
        if (jFrom.IsString)
        {
          this.boundObj = (string)jFrom; // 如果是直接的字符串则保存
        }
        else
        {
          this.boundObj = ParseBufferFromJson(jFrom);
        }
      }
      if (jsonData.ContainsKey("above"))
      {
        this.above = float.Parse(jsonData["above"].ToString());
      }
      if (jsonData.ContainsKey("scale"))
      {
        this.scale = float.Parse(jsonData["scale"].ToString());
      }

      if (jsonData.ContainsKey("pos"))
      {
        var jpos = jsonData["pos"];
        this.pos = JsonConverter.ParseVector3(jpos);
      }
      if (jsonData.ContainsKey("target"))
      {
        this.target = jsonData["target"].ToString();
      }
      if (jsonData.ContainsKey("monitorItem"))
      {
        this.monitorItem = jsonData["monitorItem"].ToString();
      }
      if (jsonData.ContainsKey("sensorValuePath"))
      {
        this.sensorValuePath = jsonData["sensorValuePath"].ToString();
      }

      if (jsonData.ContainsKey("sensors"))
      {
        LitJson.JsonData jsensors = jsonData["sensors"];
        this.sensors = new string[jsensors.Count];
        for (int i = 0; i < jsensors.Count; ++i)
        {
          string id = jsensors[i].ToString();
          this.sensors[i] = id;
        }
      }

      if (jsonData.ContainsKey("sensorNum"))
      {
        this.sensorNum = int.Parse(jsonData["sensorNum"].ToString());
      }
      if (jsonData.ContainsKey("sensorPrefix"))
      {
        this.sensorPrefix = jsonData["sensorPrefix"].ToString();
      }

      // Example: prefix "S" and sensorNum 3 give S0, S1 and S2.
      if (!string.IsNullOrEmpty(this.sensorPrefix) && this.sensorNum > 0)
      {
        this.sensors = new string[this.sensorNum];
        for (int i = 0; i < this.sensorNum; ++i)
        {
          string id = this.sensorPrefix + i.ToString();
          this.sensors[i] = id;
        }
      }

      if (jsonData.ContainsKey("minValue"))
      {
        this.minValue = float.Parse(jsonData["minValue"].ToString());
      }
      if (jsonData.ContainsKey("maxValue"))
      {
        this.maxValue = float.Parse(jsonData["maxValue"].ToString());
      }

      if (jsonData.ContainsKey("sensorBuffer"))
      {
        this.sensorBuffer = this.ParseBufferFromJson(jsonData["sensorBuffer"]);
      }
    }

    /// <summary>
    /// Reads an object of the form {source: path}. With several entries the last one wins, and an
    /// empty object gives two empty strings.
    /// </summary>
    public KeyValuePair<string, string> ParseBufferFromJson(LitJson.JsonData jsonData)
    {
      string id   = string.Empty;
      string path = string.Empty;
      foreach (var ele in jsonData.Inst_Object)
      {
        id   = ele.Key.ToString();
        path = ele.Value.ToString();
      }

      return new KeyValuePair<string, string>(id, path);
    }

    /// <summary>
    /// Resolves a buffer by reading its property path on ObjectManager.Instance through
    /// Util.GetPropertyByPath. "ObjectManager" is the only accepted source; any other key throws.
    /// </summary>
    protected object GetFromBuffer(KeyValuePair<string, string> buffer)
    {
      if (buffer.Key == "ObjectManager")
      {
        return Util.GetPropertyByPath(ObjectManager.Instance, buffer.Value);
      }
      else
      {
        throw new System.Exception("Command " + this.GetType().Name + " SaveToBuffer , but cann't find " + buffer.Key);
      }
    }
  }

  internal class CmdCreateHeatmapObjFromProp : ObjectCommand
  {
    private string                userId;
    private Vector3               pos                                              = Vector3.zero;
    private string                target;
    private string[]              sensors;
    private string                monitorItem;
    private string                sensorPrefix;
    private int                   sensorNum               = 0;
    private string                monitorDataPath;
    private string                sensorValuePath;
    private string                monitorProp;
    private object                boundObj                = null;
    private float                 above                   = 0;
    private int                   segX                    = 32;
    private int                   segY                    = 32;
    private float                 width                   = 10.0f;
    private float                 height                  = 10.0f;
    /// <summary>
    /// Sizes given in the JSON, where -1 means not given. A positive value overrides the bound
    /// object's size.
    /// </summary>
    private float                 widthParam              = -1.0f;
    private float                 heightParam             = -1.0f;
    private float                 scale                   = 1.0f;
    private float                 minValue                = 10.0f;
    private float                 maxValue                = 35.0f;
    /// <summary>
    /// A new ID is made on each Execute, so a redo creates a heatmap under a new ID; UnExecute
    /// destroys the latest one.
    /// </summary>
    private string                heatmapObjId;

    protected KeyValuePair<string, string> sensorBuffer = new KeyValuePair<string, string>(string.Empty, string.Empty);

    public CmdCreateHeatmapObjFromProp()
    {
    }

    public CmdCreateHeatmapObjFromProp(string bdName, Vector3 p, Quaternion r, Vector3 vol)
    {
    }

    public override void Execute()
    {
      BaseObject boundObj = null;
      if (this.boundObj is string)           // 通过id查找对象
      {
        var boundObjId = (string)this.boundObj;
        boundObj = UserObjectManager.Instance.FindObject(boundObjId);
      }
      else if (this.boundObj != null)
      {
        var objs = (List<BaseObject>)this.GetFromBuffer((KeyValuePair<string, string>)this.boundObj);
        if (objs != null)
        {
          boundObj = objs[0];
        }
      }

      this.heatmapObjId = ObjectManager.Instance.GenObjectID();
      var heatmapObj = ObjectManager.Instance.CreateObject<HeatmapObj>(heatmapObjId, FloorPlan.current);
      {
        heatmapObj.UserID = this.userId;
        Vector3 newPos = pos;
        if (boundObj != null)
        {
          // refObj gets null when the bound object is not a Placement.
          heatmapObj.refObj = boundObj as Placement;
          var bounds        = ObjectUtil.CalculateBounds(boundObj.gameObject);
          this.width  = bounds.size.x;
          this.height = bounds.size.z;
          newPos      = boundObj.transform.position;
          // Here, above is added only when a bound object is found; otherwise pos is used
          // unchanged.
          newPos.y += this.above;
        }
        // Example: bounds of 4 by 6, a JSON width of 8, no height and scale 2 give a 16 by 12
        // heatmap.
        if (this.widthParam > 0)
          this.width = widthParam;
        if (this.heightParam > 0)
          this.height = this.heightParam;
        this.width  *= this.scale;
        this.height *= this.scale;
        heatmapObj.BuildParam(this.segX, this.segY, this.width, this.height, newPos, this.minValue, this.maxValue);

        // Without monitorProp, the heatmap is built and SetupMonitorProp is skipped.
        if (!string.IsNullOrEmpty(this.monitorProp))
        {
          heatmapObj.SetupMonitorProp(this.monitorProp);
        }
      }
    }

    public override void UnExecute()
    {
      ObjectManager.Instance.DestroyObject(this.heatmapObjId);
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      return writer.ToString();
    }

    /// <summary>
    /// Unlike in CmdCreateHeatmapObj, width and height go to widthParam and heightParam here, so
    /// they win over a bound object's size.
    /// </summary>
    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);

      if (jsonData.ContainsKey("uid"))
      {
        this.userId = jsonData["uid"].ToString();
      }
      if (jsonData.ContainsKey("segX"))
      {
        this.segX = int.Parse(jsonData["segX"].ToString());
      }
      if (jsonData.ContainsKey("segY"))
      {
        this.segY = int.Parse(jsonData["segY"].ToString());
      }
      if (jsonData.ContainsKey("width"))
      {
        this.widthParam = float.Parse(jsonData["width"].ToString());
      }
      if (jsonData.ContainsKey("height"))
      {
        this.heightParam = float.Parse(jsonData["height"].ToString());
      }
      if (jsonData.ContainsKey("boundObj"))
      {
        LitJson.JsonData jFrom = jsonData["boundObj"];
        if (jFrom.IsString)
        {
          this.boundObj = (string)jFrom; // 如果是直接的字符串则保存
        }
        else
        {
          this.boundObj = ParseBufferFromJson(jFrom);
        }
      }
      if (jsonData.ContainsKey("above"))
      {
        this.above = float.Parse(jsonData["above"].ToString());
      }
      if (jsonData.ContainsKey("scale"))
      {
        this.scale = float.Parse(jsonData["scale"].ToString());
      }

      if (jsonData.ContainsKey("pos"))
      {
        var jpos = jsonData["pos"];
        this.pos = JsonConverter.ParseVector3(jpos);
      }
      if (jsonData.ContainsKey("target"))
      {
        this.target = jsonData["target"].ToString();
      }
      
      if (jsonData.ContainsKey("monitorProp"))
      {
        this.monitorProp = jsonData["monitorProp"].ToString();
      }

      if (jsonData.ContainsKey("minValue"))
      {
        this.minValue = float.Parse(jsonData["minValue"].ToString());
      }
      if (jsonData.ContainsKey("maxValue"))
      {
        this.maxValue = float.Parse(jsonData["maxValue"].ToString());
      }
    }


  }

}
