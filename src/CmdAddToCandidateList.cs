/*
 * Commands that act on the shared Selector singleton. They add or remove the objects returned by
 * FindObjects as candidates, clear the candidates, and select objects. Others switch rectangle
 * selection on or off, pause or resume selection, or cap how many objects a rectangle can pick.
 * Each Execute writes straight into Selector.Instance, and every UnExecute here is empty, so
 * undoing one of these leaves the Selector as Execute set it. Only the rectangle-enable and limit
 * commands read settings from JSON; the candidate commands serialize to an empty object.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    class CmdAddToCandidate : ObjectCommand
    {
      public CmdAddToCandidate()
        {

        }

      public override void Execute()
      {
        // FindObjects comes from ObjectCommand; each BaseObject found is passed on as its
        // GameObject, one Selector call per object, in list order.
        List<BaseObject> bos = FindObjects();
        for (int i = 0; i < bos.Count; ++i)
        {
          GameObject go = bos[i].gameObject;

          Selector.Instance.AddCandidate(go);
        }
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
        // Only the base fields are read; this class keeps no fields of its own.
        base.FromJson(jsonData);
      }
    }

    class CmdClearCandidate : ObjectCommand
    {
      public CmdClearCandidate()
      {

      }

      public override void Execute()
      {
        Selector.Instance.ClearCandidate();
      }

      public override void UnExecute()
      {

      }
    }

    class CmdRemoveFromCandidate : ObjectCommand
    {
      public CmdRemoveFromCandidate()
      {

      }

      public override void Execute()
      {
        List<BaseObject> bos = FindObjects();
        for (int i = 0; i < bos.Count; ++i)
        {
          GameObject go = bos[i].gameObject;

          Selector.Instance.RemoveCandidate(go);
        }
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
      }
    }
    /// <summary>
    /// 设置是否可以进行矩形选中操作
    /// </summary>
    class CmdEnableRectangleSelect : BaseCommand
    {
        /// <summary>
        /// Defaults to false, so a command whose JSON lacks "enable" turns rectangle selection off
        /// when executed.
        /// </summary>
        private bool enable = false;
        public CmdEnableRectangleSelect()
        {

        }

        public override void Execute()
        {
            Selector.Instance.EnableRectangle = enable;
        }

        public override void UnExecute()
        {

        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("enable");
            writer.Write(enable);

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            // bool.Parse ignores case, so both a JSON boolean and strings such as "True" or
            // "false" are accepted; any other text throws, and a missing key keeps the current
            // value.
            if(jsonData.ContainsKey("enable"))
                enable = bool.Parse(jsonData["enable"].ToString());
        }
    }
    class CmdLockSelection : BaseCommand
    {
      public CmdLockSelection()
      {

      }

      public override void Execute()
      {
        // Pause stays set until a CmdUnlockSelection sets it back; undoing this command does not
        // clear it.
        Selector.Instance.Pause = true;
      }

      public override void UnExecute()
      {

      }
    }

    class CmdUnlockSelection : BaseCommand
    {
      public CmdUnlockSelection()
      {

      }

      public override void Execute()
      {
        Selector.Instance.Pause = false;
      }

      public override void UnExecute()
      {

      }
    }

    class CmdAddToSelection : ObjectCommand
    {
      public CmdAddToSelection()
      {

      }

      public override void Execute()
      {
        List<BaseObject> bos = FindObjects();
        for (int i = 0; i < bos.Count; ++i)
        {
          BaseObject go = bos[i];

          // Unlike CmdChangeSelection, nothing calls ClearSelection first; each found object is
          // passed to Select in list order.
          Selector.Instance.Select(go.gameObject);
        }
      }

      public override void UnExecute()
      {
      }
    }

    /// <summary>
    /// 限制矩形框选取的最大数量
    /// </summary>
    class CmdLimitRectangleSelectNum : BaseCommand
    {
        /// <summary>
        /// int.MaxValue is the default, so without a "num" entry the rectangle selection count is
        /// not limited in practice.
        /// </summary>
        private int num = int.MaxValue;
        public CmdLimitRectangleSelectNum()
        {

        }

        public override void Execute()
        {
            Selector.Instance.limitRectangleSelectNum = num;
        }

        public override void UnExecute()
        {

        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            // int.Parse throws on text that is not a whole number; a missing key keeps the
            // default.
            if (jsonData.ContainsKey("num"))
                num = int.Parse(jsonData["num"].ToString());
        }
    }
}
