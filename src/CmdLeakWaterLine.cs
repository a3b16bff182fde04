/*
 * Undoable change of one segment's alarm length on a LeakWaterLine, named by its object ID and a
 * segment index. The old length is read when the command is built, so UnExecute can restore it.
 * ToJson and FromJson carry both the old and new lengths, so a command read back from JSON can be
 * undone too.
 */
namespace Dranonor
{
  /**
	* LeakWaterLine
	* 修改泄漏检测线区段报警长度
	*/
  internal class CmdChangeLeakWaterLineAlarmLength : BaseCommand
  {
    public static string CmdName = "ChangeLeakWaterLineAlarmLength";
    private int          index;
    private string       id;
    private float        newAlarmLength;
    private float        oldAlarmLength;

    public CmdChangeLeakWaterLineAlarmLength()
    {
    }

    /// <summary>
    /// The old length is taken here, at construction, not when Execute runs.
    /// </summary>
    public CmdChangeLeakWaterLineAlarmLength(LeakWaterLine lw, int idx, float len) 
    {
      this.id        = lw.ID;
      this.index     = idx;
      this.newAlarmLength = len;

      this.oldAlarmLength = lw.GetAlarmLengthBySegIndex( idx );
    }

    public override void Execute()
    {
      BaseObject eq = ObjectManager.Instance.FindObject(this.id);
      // The cast gives null when the ID names something other than a LeakWaterLine.
      LeakWaterLine lw = eq as LeakWaterLine;
      lw.SetAlarmLengthBySegIndex( this.index , this.newAlarmLength );
    }

    public override void UnExecute()
    {
      BaseObject eq = ObjectManager.Instance.FindObject(this.id);
      LeakWaterLine lw = eq as LeakWaterLine;
      lw.SetAlarmLengthBySegIndex( this.index , oldAlarmLength );
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();

      writer.WritePropertyName("id");
      writer.Write(this.id);

      writer.WritePropertyName("idx"); ///< 段编号
      writer.Write(this.index);

      writer.WritePropertyName("oldLen"); ///< 修改前参数
      writer.Write(this.oldAlarmLength);

      writer.WritePropertyName("newLen"); ///< 修改参数
      writer.Write(this.newAlarmLength);

      writer.WritePropertyName("cmd");
      writer.Write(CmdName);
      writer.WriteObjectEnd();

      return writer.ToString();
    }

    /// <summary>
    /// All four keys are required, and idx, newLen and oldLen must parse as numbers.
    /// </summary>
    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);
      this.id        = jsonData["id"].ToString();
      this.index     = int.Parse(jsonData["idx"].ToString());
      this.newAlarmLength = float.Parse(jsonData["newLen"].ToString());
      this.oldAlarmLength = float.Parse(jsonData["oldLen"].ToString());
    }
  }


}
