/*
 * Flies the orbit camera to frame the first object found by the base lookup. Execute measures the
 * object's bounds and asks OrbitCamera to fly to them with an offset. The command is not one-shot:
 * Update runs Execute on its first call, then reports completion once the camera stops flying.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
///<summary>
///飞到最合适的距离
///</summary>
public class CmdFlyOrbitToBest : ObjectCommand
{
    private OrbitCamera orbit;




    string target;
    Vector3 offset;
    float time = 2.0f;

    bool firstTime = true;

    public CmdFlyOrbitToBest()
    {
        oneShot = false;
        orbit = OrbitCamera.Instance;

    }

    public override void Execute()
    {
        List<BaseObject> objs = FindObjects();

        if ( objs.Count == 0 )
            return ;

        BaseObject obj = objs[0];

        Bounds bounds = ObjectUtil.CalculateBounds(obj.gameObject);

        orbit.FlyToBest(bounds, offset, false);
    }


    public override void UnExecute()
    {

    }

    public override string ToJson()
    {
        JsonWriter writer = new JsonWriter();
        writer.WriteObjectStart();

        writer.WriteObjectEnd();

        return writer.ToString();

    }


    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);

        if (jsonData.ContainsKey("time"))
        {
            time = float.Parse(jsonData["time"].ToString());
        }

        //设置 初试位置偏移，不然有些真实模型看不到

        offset = new Vector3(-1.0f, 0.8f, -1.0f);
        // The default offset (-1, 0.8, -1) is used unless the JSON provides one.
        if ( jsonData.ContainsKey("offset"))
        {
            //表示用户设置了
            offset = JsonConverter.ParseVector3(jsonData["offset"]);
        }
    }

    public override bool Update()
    {
        if (firstTime)
        {
            Execute();
            firstTime = false;
            // Returning false keeps the command alive so the flight can be checked on later calls.
            return false;
        }

        // This returns true once the flight has ended.
        return !orbit.Flying;
        
    }
}
}
