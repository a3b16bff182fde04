/*
 * Switches the StateManager to a named state with an optional parameter. It remembers the state
 * and parameter that were current when the command was built, so UnExecute can switch back to
 * them.
 */
using UnityEngine;

namespace Dranonor
{
  /// <summary>
  /// 切换状态
  /// </summary>
  class CmdChangeState : BaseCommand
  {
    string oldName;
    object oldParam;

    string newName;
    object newParam;


    public CmdChangeState(string stName)
    {
      // Old values are read at construction, not at Execute, so UnExecute returns to the state
      // current when the command was built even if Execute runs later.
      oldName = StateManager.Instance.CurState.name;
      oldParam = StateManager.Instance.Param;

        newName = stName;
        newParam = null;
    }

    public CmdChangeState(string stName, object stParam)
    {

        oldName = StateManager.Instance.CurState.name;
        oldParam = StateManager.Instance.Param;
        newName = stName;
      newParam = stParam;
    }


    public override void Execute()
    {
        
        StateManager.Instance.ChangeState(newName, newParam);
    }

    public override void UnExecute()
    {
      StateManager.Instance.ChangeState(oldName, oldParam);
    }
  }
}
