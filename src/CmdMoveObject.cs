/*
 * Moves one or more objects, found by ID, either by an offset from their current position or to an
 * absolute position. The constructors take GameObjects and an offset. FromJson instead takes a
 * single target with "to" or "offset", plus optional time and speed. For each object, Execute
 * stops any running iTween and then either places it instantly, when time and speed are both zero,
 * or animates it linearly with iTween. Undo does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
public class CmdMoveObject	: BaseCommand
{

    /// <summary>
    /// 0 means offsetPos is applied to the current position; 1 means move to the absolute toPos.
    /// </summary>
    int moveMode;
    Vector3 offsetPos;   
	Vector3 toPos;
	float speed;
	float time;
	List<string> objIDs = new List<string>();


	public CmdMoveObject()
	{
	}

	public CmdMoveObject( GameObject obj, Vector3 offset )
	{
		// The GameObject must carry a BaseObject component. Only its ID is stored, and the object
		// is looked up again on Execute.
		objIDs.Add(obj.GetComponent<BaseObject>().ID);
		offsetPos = offset;
        moveMode = 0;

	}

	public CmdMoveObject( List<GameObject> objs , Vector3 offset)
	{
		for(int i = 0; i<objs.Count; i++)
		{
			objIDs.Add(objs[i].GetComponent<BaseObject>().ID);
		}

		offsetPos = offset;
        moveMode = 0;

	}

	

	public override void Execute()
	{   
        for (int i = 0; i < objIDs.Count; i++)
        {
            
            BaseObject baseObj = ObjectManager.Instance.FindObject<BaseObject>(objIDs[i]);
            // Stopping first keeps a new move from overlapping one that is still running.
            iTween.Stop(baseObj.gameObject);

            Vector3 to = toPos;

            if (moveMode == 0)
            {
                // Example: an object at (1, 0, 2) with offset (0, 0, 3) moves to (1, 0, 5).
                to = baseObj.transform.position + offsetPos;
            }
            else if ( moveMode == 1 )
            {
                to = toPos;
            }

            // Commands built by the constructors leave time and speed at zero, so they always move
            // instantly.
            if (time == 0 && speed == 0)
            {
                baseObj.transform.position = to;
            }
            else
            {
                Hashtable args = new Hashtable();
                args.Add("position", to);
                args.Add("time", time);
                args.Add("easetype", iTween.EaseType.linear);
                // Time is always passed to iTween; speed is added only when it is non-zero.
                if (speed != 0) {
                    args.Add("speed", speed);
                }

                iTween.MoveTo(baseObj.gameObject, args);
            }

        }
	}

	public override void UnExecute()
	{

    }

    public override void FromJson(JsonData jsonData)
    {
        if (!jsonData.Inst_Object.ContainsKey("targetID") || (!jsonData.Inst_Object.ContainsKey("to")
            && !jsonData.Inst_Object.ContainsKey("offset")) )
        {
            Debug.LogError("命令格式错误!!");
            Debug.Log("移动命令格式： 1. Move target to xxx\n 2. Move target form xxx to xxx \n 3. Move taret offset xxx");
            return;
        }

        string targetID = jsonData.Inst_Object["targetID"].ToString();
        BaseObject obj = UserObjectManager.Instance.FindObject(targetID);
        // Any IDs from earlier parsing are replaced, so a parsed command moves exactly one object.
        objIDs.Clear();
        objIDs.Add(obj.ID);
        moveMode = 0;


        // "to" takes precedence over "offset" when both are present.
        if (jsonData.Inst_Object.ContainsKey("to"))
        {
            toPos = StringConverter.ParseVector3(jsonData.Inst_Object["to"].ToString());
            moveMode = 1;
        }
        else if (jsonData.Inst_Object.ContainsKey("offset"))
        {
            offsetPos = StringConverter.ParseVector3(jsonData.Inst_Object["offset"].ToString());
            moveMode = 0;
        }

        if (jsonData.Inst_Object.ContainsKey("from"))
        {
        }
        // Time and speed are reset on each parse, so omitting both gives an instant move.
        time = 0;

        if (jsonData.Inst_Object.ContainsKey("time"))
        {
            time = float.Parse(jsonData.Inst_Object["time"].ToString());
        }

        speed = 0;

        if (jsonData.Inst_Object.ContainsKey("speed"))
        {
            speed = float.Parse(jsonData.Inst_Object["speed"].ToString());
        }
    }
}
}
