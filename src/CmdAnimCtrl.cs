/*
 * Plays or stops an Animator on the first object returned by the base ObjectCommand lookup.
 * FromJson fills in the child name, clip name, optional speed and mode. Execute chooses the
 * animated GameObject: a named child, or the "RealObject" child when no child or "self" is given.
 * It then either starts the clip, at the given speed if one was set, or disables the Animator.
 * Undo does nothing.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
///<summary>
///控制动画播放
///</summary>
public class CmdAnimCtrl : ObjectCommand
{
    string childName;
    string animName;
    float animSpeed = 1.0f;
    /// <summary>
    /// This is set only when the JSON supplies "speed", so a play command without it keeps the
    /// Animator's current speed.
    /// </summary>
    bool bSpeed = false;

    //play  stop
    int mode = 0;

    public CmdAnimCtrl()
    {
    }

    public override void Execute()
    {
        List<BaseObject> objs = FindObjects();

        if (objs.Count == 0)
        {
            Debug.Log("CmdAnimCtrl : don't find  BaseObject");
            return;
        }

        // Only the first match is animated; any other matches are ignored.
        BaseObject obj = objs[0];
        GameObject realObject = obj.gameObject;

        if (!string.IsNullOrEmpty(childName) && childName != "self")
        {
            Transform child = obj.transform.FindChild(childName);
            if (child == null)
            {
                Debug.Log("CmdAnimCtrl : don't find child : " + childName);
                return;
            }
            realObject = child.gameObject;
        }
        else
        {
            realObject = obj.transform.FindChild("RealObject").gameObject;

        }

        Animator anim = realObject.GetComponent<Animator>();

        if (anim == null)
        {
            Debug.Log("CmdAnimCtrl : " + realObject.name + " don't have Animtor Componet");
            return;
        }

        if (mode == 0)
        {
            int hash = Animator.StringToHash(animName);
            // Only layer 0 is checked, so a clip that exists only on another layer is reported as
            // missing.
            if (anim.HasState(0, hash))
            {


                // The Animator is re-enabled here because a stop command leaves it disabled.
                anim.enabled = true; 

                if (bSpeed) {
                    anim.speed = animSpeed;
                }
                anim.Play(animName);
            }
            else
            {
                Debug.Log("CmdAnimCtrl: " + realObject.name + " don't have animclip : " + animName);
            }

        }
        else if (mode == 1)
        {
            anim.enabled = false;
        }

    

        
     
    }



    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);

        if (jsonData.ContainsKey("child"))
        {
            childName = jsonData["child"].ToString();
        }

        if (jsonData.ContainsKey("anim"))
        {
            animName = jsonData["anim"].ToString();
        }

        // These are reset on every parse so that a speed from an earlier parse does not carry
        // over.
        animSpeed = 1.0f;
        bSpeed = false;
        if (jsonData.ContainsKey("speed"))
        {
            animSpeed = float.Parse(jsonData["speed"].ToString());
            bSpeed = true;
        }

        if (jsonData.ContainsKey("mode"))
        {
            switch (jsonData["mode"].ToString())
            {
                case "play":
                    mode = 0;
                    break;
                case "stop":
                    mode = 1;
                    break;
                // Any unrecognised mode string falls back to play. When "mode" is absent, the
                // previous value stays.
                default:
                    mode = 0;
                    break;
            }
        }

    }

    public override void UnExecute()
    {

    }
}
}
