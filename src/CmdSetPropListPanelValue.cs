/*
 * Three commands that drive the property list panel. One fills the panel with key/value pairs from
 * a buffered dictionary. One switches named buttons between clicked and unclicked looks and can
 * run each button's template commands. The third hides the panel. All three read their settings in
 * FromJson and do nothing on UnExecute.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor{
class CmdSetPropListPanelKeyValue : ObjectCommand{
	protected JsonData names = null;
    /// <summary>
    /// Buffer reference parsed from "valueBuffer"; Execute resolves it to a string dictionary.
    /// </summary>
    protected KeyValuePair<string,string> valueBuffer = new KeyValuePair<string, string>(string.Empty,string.Empty);
	public CmdSetPropListPanelKeyValue(){}
	public override void Execute(){
		PropListPanel.Instance.DefaultValues();
		
		Dictionary<string,string> dic = (Dictionary<string,string>)GetFromBuffer(valueBuffer);
		
		// Without "names" the whole dictionary is shown. With it, the list alternates key and
		// value in the order of names and skips names missing from the dictionary. For example,
		// names ["b","a"] with {a:1, b:2, c:3} gives ["b","2","a","1"].
		if(names == null){
			PropListPanel.Instance.SetValues(dic);
		}else{
			List<string> kvs = new List<string>();
            
			for(int i=0; i<names.Count; ++i){
				string key = names[i].ToString();
				if(dic.ContainsKey(key)){
					kvs.Add(key);
					kvs.Add(dic[key]);
				}
			}
			
			PropListPanel.Instance.SetValues(kvs);
		}
	}
	
	public override void UnExecute(){
	}
	
	public override void FromJson(JsonData jsonData){
		base.FromJson(jsonData);
        valueBuffer = ParseBufferFromJson(jsonData["valueBuffer"]);
        if (jsonData.ContainsKey("names"))
        {
			names = jsonData["names"];
		}
    }
}

class CmdChangePropListPanelItems : BaseCommand{
	protected JsonData items;
	protected bool state;
	protected bool exeCommands;
	
	public CmdChangePropListPanelItems(){}
	public override void Execute(){
		
		// Template whose "showMapping" entries hold a command list per button.
		var showMappingDatas = PlacemarkManager.Instance.PlacemarkTemplate["默认模版4"];
		
		// Fallback values for when no panel instance exists. In that case the button list is empty
		// and the loop changes nothing.
		Color clickedColor   = PropListPanel.Instance? PropListPanel.Instance.clickedColor  : new Color(0.337f, 0.666f, 0.372f, 1f);
		Color unclickedColor = PropListPanel.Instance? PropListPanel.Instance.unclickedColor: new Color(0.415f, 0.839f, 0.462f, 1f);
		Sprite spriteDefault = PropListPanel.Instance? PropListPanel.Instance.spriteDefault : Resources.Load<Sprite>("uGUI/PropListPanel/不按下");
		Sprite spriteClick 	 = PropListPanel.Instance? PropListPanel.Instance.spriteClick 	: Resources.Load<Sprite>("uGUI/PropListPanel/按下");
		
		List<WidgetButton> buttons = PropListPanel.Instance? PropListPanel.Instance.GetButtons() : new List<WidgetButton>();
		
		for(int i=0; i<items.Count; ++i){
			string key = items[i].ToString();
			for(int j=0; j<buttons.Count; ++j){
				// A button matches an item by its ExternalText, and each match is styled according
				// to its transition mode.
				if(buttons[j].ExternalText == key){
					if(buttons[j].transition == UnityEngine.UI.Selectable.Transition.ColorTint) //颜色变化
					{
						var color = buttons[j].colors;	
						if(state){
							color.normalColor   = clickedColor; 
							if(exeCommands){
								// Commands come from the template entry keyed by the fixed prefix
								// plus the one-based button index, so button index 0 uses the
								// entry ending in "1". They run only when switching to clicked
								// with exeCommands set.
								CommandManager.Instance.RunJson(showMappingDatas["showMapping"]["按钮"+(j+1).ToString()]["cmds"]);
							}
						}else{
							color.normalColor = unclickedColor; 
						}
						buttons[j].colors = color;
					}
					else if(buttons[j].transition == UnityEngine.UI.Selectable.Transition.SpriteSwap) //图片替换
					{
						if(state){
							buttons[j].ExternalImage.sprite = spriteClick;
							
							if(exeCommands){
								CommandManager.Instance.RunJson(showMappingDatas["showMapping"]["按钮"+(j+1).ToString()]["cmds"]);
							}
						}else{
							buttons[j].ExternalImage.sprite = spriteDefault;
						}
					}
				}
			}
		}
	}
	public override void UnExecute(){}
	public override void FromJson(JsonData jsonData){
		if(jsonData.ContainsKey("items")){
			items = jsonData["items"];
		}
		
		if(jsonData.ContainsKey("state")){
			// Only the exact text "clicked" sets the clicked state; any other value means
			// unclicked. Missing keys keep their earlier values.
			state = (jsonData["state"].ToString() == "clicked")?true:false;
		}
		if(jsonData.ContainsKey("exeCommands")){
			exeCommands = bool.Parse(jsonData["exeCommands"].ToString());
		}
	}
}

class CmdHidePropListPanel : BaseCommand{
	public CmdHidePropListPanel(){}
	public override void Execute(){
		PropListPanel.Instance.Show(false);
	}
	public override void UnExecute(){}
	public override void FromJson(JsonData jsonData){}
}

}
