/*
 * Removes from one ObjectManager object list every element that appears in another, in place. Both
 * lists are reached by path from the fromBuffer and toBuffer pairs and must be keyed
 * "ObjectManager"; otherwise Execute throws. Nothing is written back, so the change lands only on
 * the list object that GetPropertyByPath returned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdSubtractBuffer : ObjectCommand
    {
        public CmdSubtractBuffer()
        {
        }

        public override void Execute()
        {
            if (fromBuffer.Key == "ObjectManager")
            {
                List<BaseObject> fromObjects = (List<BaseObject>)Util.GetPropertyByPath(ObjectManager.Instance, fromBuffer.Value);
                if (toBuffer.Key == "ObjectManager")
                {
                    if (fromObjects == null)
                        return;

                    List<BaseObject> toObjects = (List<BaseObject>)Util.GetPropertyByPath(ObjectManager.Instance, toBuffer.Value);
                    // With no target list there is nothing to remove from.
                    if (toObjects == null)
                        return;

                    for (int i = 0; i < fromObjects.Count; i++)
                    {
                        // Remove drops one occurrence at a time. For example, target [A,B,A] minus
                        // source [A] leaves [B,A].
                        if (toObjects.Contains(fromObjects[i]))
                            toObjects.Remove(fromObjects[i]);
                    }
                }else
                    throw (new Exception("Command " + GetType().Name + " parse \"toBuffer\", but cann't find " + toBuffer.Key));
            }else
                throw(new Exception("Command " + GetType().Name + " parse \"fromBuffer\", but cann't find " + fromBuffer.Key));
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
        }
    }
}
