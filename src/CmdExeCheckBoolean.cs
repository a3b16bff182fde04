/*
 * Branches on a boolean. Execute reads a bool property of ObjectManager at the path in
 * fromBuffer.Value and runs either the true or the false JSON command list through CommandManager.
 * Any buffer key other than "ObjectManager" throws.
 */
using UnityEngine;
using LitJson;
using System;

namespace Dranonor{
class CmdExeCheckBoolean : ObjectCommand{
	private JsonData trueCmds = null;
	private JsonData falseCmds = null;
	public CmdExeCheckBoolean(){}
	public override void Execute(){
		if(fromBuffer.Key == "ObjectManager"){
			bool boolean = (bool)Util.GetPropertyByPath(ObjectManager.Instance,fromBuffer.Value);
			if(boolean){
				CommandManager.Instance.RunJson(trueCmds);
			}else{
				CommandManager.Instance.RunJson(falseCmds);
			}
		}else{
			throw new Exception("Command "+GetType().Name+" parse \"fromBuffer\", but cann't find "+fromBuffer.Key );
		}
	}
	
	public override void UnExecute(){}
	public override void FromJson(JsonData jsonData){
		base.FromJson(jsonData);
		// A list whose key is absent stays as it was, initially null.
		if(jsonData.ContainsKey("trueCmds")){
			trueCmds = jsonData["trueCmds"];
		}
		if(jsonData.ContainsKey("falseCmds")){
			falseCmds = jsonData["falseCmds"];
		}
		
	}
}

}
