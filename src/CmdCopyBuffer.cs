/*
 * Copies a value between two buffers, and both must name ObjectManager as their key. The value is
 * read by path from the ObjectManager instance, cloned with Util.CloneObject, and written under
 * the target path. Any other key on either side throws.
 */
using System;

namespace Dranonor
{
    /// <summary>
    /// Copy form one buffer to another
    /// </summary>
    class CmdCopyBuffer : ObjectCommand
    {
        public CmdCopyBuffer()
            : base()
        {

        }

        public override void Execute()
        {
            // The source key is checked first, so when both keys are wrong the exception names
            // fromBuffer.
            if (fromBuffer.Key == "ObjectManager")
            {
                object obj = Util.GetPropertyByPath(ObjectManager.Instance, fromBuffer.Value);
                if (toBuffer.Key == "ObjectManager")
                {
                    Util.SetPropertyByPath(ObjectManager.Instance, toBuffer.Value, Util.CloneObject(obj));
                }
                else
                {
                    throw new System.Exception("Command " + this.GetType().Name + " parse \"toBuffer\", but cann't find " + toBuffer.Key);
                }
            }
            else
            {
                throw new System.Exception("Command " + this.GetType().Name + " parse \"fromBuffer\", but cann't find " + fromBuffer.Key);
            }
        }

        public override void UnExecute()
        {

        }

        #region Parse Data
        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(LitJson.JsonData jsonData)
        {
            base.FromJson(jsonData);
        }
        #endregion
    }
}
