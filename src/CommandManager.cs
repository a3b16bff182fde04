/*
 * Keeps an undo/redo history of commands and a registry of configuration values that are chosen by
 * matching conditions against objects. CommandManager wraps each pushed command in a CommandGroup,
 * or collects commands into one open group between Begin and Commit, and moves groups between the
 * undo and redo stacks. It also queues CommandTask objects built from JSON and advances them from
 * Update each frame. ConfigManager stores values per condition kind in nested dictionaries, and
 * uses ParseRegCondition to turn any condition into a kind and a key. Lookup in _hasConfig tries
 * the object id, then the condition lists, then the class id, and GetConfig falls back to default
 * entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Dranonor;

namespace Dranonor {
public class CommandManager : MonoBehaviour {
	/// <summary>
	/// Group being filled between Begin and Commit; null at other times.
	/// </summary>
	private CommandGroup currentGroup;
	/// <summary>
	/// Set in Awake, so the most recently awakened instance replaces any earlier one.
	/// </summary>
	public static CommandManager Instance { get; private set; }
	[SerializeField]
	private bool waitCommit;
	/// <summary>
	/// Top is the most recent step; Undo pops from here and Redo pushes back onto it.
	/// </summary>
	private Stack<CommandGroup> _UndoCommands = new System.Collections.Generic.Stack<CommandGroup>();
	private Stack<CommandGroup> _RedoCommands = new System.Collections.Generic.Stack<CommandGroup>();
	private Dictionary<string, BaseCommand> registeredCommands = new Dictionary<string, BaseCommand>();
	/// <summary>
	/// Queued JSON tasks, advanced once per frame by UpdateTask and removed after they report
	/// Completed.
	/// </summary>
	private List<CommandTask> tasks = new List<CommandTask>();

	public bool IsCommitted() {
		return !this.waitCommit;
	}

	void Awake() {
		CommandManager.Instance = this;
	}

	/// <summary>
	/// Re-executes the most recently undone group and returns it to the undo stack; an empty redo
	/// stack makes this a no-op.
	/// </summary>
	public void Redo() {
		if (waitCommit) {
			Debug.LogWarning("Can't Redo, Waiting Commit");
			return;
		}

		if (_RedoCommands.Count == 0)
			return;

		CommandGroup redoCmd = _RedoCommands.Pop ();
		redoCmd.Execute ();
		_UndoCommands.Push (redoCmd);
	}

	/// <summary>
	/// Reverses the newest group and moves it to the redo stack so Redo can replay it; an empty
	/// undo stack makes this a no-op.
	/// </summary>
	public void Undo() {
		if (waitCommit) {
			Debug.LogWarning("Can't Undo, Waiting Commit");
			return;
		}

		if (_UndoCommands.Count == 0)
			return;
		
		CommandGroup undoCmd = _UndoCommands.Pop ();
		undoCmd.UnExecute ();
		_RedoCommands.Push (undoCmd);
	}

	/// <summary>
	/// Drops both histories, the open group and queued tasks; waitCommit keeps whatever value it
	/// had.
	/// </summary>
	public void Clear() {
		this._UndoCommands.Clear ();
		this._RedoCommands.Clear ();
		this.currentGroup = null;
		this.tasks.Clear ();
	}
		
	/// <summary>
	/// Runs the command before recording it, so it enters history only after it has applied.
	/// </summary>
	public void Execute(BaseCommand cmd) {
		cmd.Execute ();
		this.Push (cmd);
	}

	/// <summary>
	/// Records an already executed command without running it.
	/// </summary>
	public void Push(BaseCommand cmd) {
		if (waitCommit)
			this.currentGroup.AddCommand(cmd);
		else {
			// Caption is the command's ToString with the prefix cut out; e.g. if ToString yields
			// "Dranonor.CmdMove", the caption is "Move".
			string cmdName = cmd.ToString().Replace("Dranonor.Cmd", string.Empty);
			CommandGroup cmdGroup = new CommandGroup(cmdName);
			cmdGroup.AddCommand(cmd);
			this._UndoCommands.Push(cmdGroup);
			// Any new step discards the redo branch, so Redo cannot replay groups that were undone
			// before this action.
			this._RedoCommands.Clear();
		}
	}

	/// <summary>
	/// Every Push until Commit joins this group and counts as one undo step; calling Begin again
	/// replaces an open group and loses what it held.
	/// </summary>
	public void Begin(string commandCaption) {
		waitCommit = true;
		this.currentGroup = new CommandGroup (commandCaption);
	}

	/// <summary>
	/// Needs a preceding Begin, because currentGroup is dereferenced. An empty group is not
	/// recorded, so a Begin/Commit pair with no commands leaves redo history intact.
	/// </summary>
	public void Commit() {
		waitCommit = false;
		if (this.currentGroup.CommandCount > 0) {
			this._UndoCommands.Push (this.currentGroup);
			this._RedoCommands.Clear ();
		}
		this.currentGroup = null;
	}

	/// <summary>
	/// Discards the open group without recording it; commands already executed inside it are not
	/// reversed here.
	/// </summary>
	public void CancelCommit() {
		waitCommit = false;
		this.currentGroup = null;
	}

	/// <summary>
	/// Parses the text with LitJson, then queues it like the JsonData overload does.
	/// </summary>
	public void RunJson(string jsonString){
		JsonData jsonData = JsonMapper.ToObject (jsonString);
		this.RunJson (jsonData);
	}

	/// <summary>
	/// An array becomes one task with its elements added in order, and an object becomes a
	/// one-entry task; any other JSON value still queues an empty task.
	/// </summary>
	public void RunJson(JsonData jsonData) {
		CommandTask task = new CommandTask ();
		if(jsonData.IsArray) {
			for(int i=0; i<jsonData.Count; i++ ) {
				JsonData curJsonData = jsonData [i];
				task.Add (curJsonData);
			}
		}else if(jsonData.IsObject) {
			task.Add (jsonData);
		}

		tasks.Add (task);
	}

	/// <summary>
	/// When immediate is true, the task is built the same way but run at once through RunImmediate
	/// and never queued.
	/// </summary>
	public void RunJson(JsonData jsonData, bool immediate) {
		if (immediate) {
			CommandTask task = new CommandTask ();
			if(jsonData.IsArray) {
				for(int i=0; i<jsonData.Count; i++ ) {
					JsonData curJsonData = jsonData [i];
					task.Add (curJsonData);
				}
			}else if(jsonData.IsObject) {
				task.Add (jsonData);
			}
			task.RunImmediate ();
		} else {
			RunJson (jsonData);
		}
	}

	void Update() {
		this.UpdateTask ();
	}

	/// <summary>
	/// Walks backwards so that RemoveAt does not shift entries not yet visited. Idle and Running
	/// tasks get one Run call per frame; a task that finishes during Run is removed on the next
	/// frame, not the current one.
	/// </summary>
	private void UpdateTask() {
		if (tasks.Count == 0)
			return;

		for (int j = tasks.Count - 1; j >= 0; j--) {
			CommandTask task = tasks [j];

			if (task.State == CommandTaskState.Idle || task.State == CommandTaskState.Running) {
				task.Run ();
			}else if(task.State == CommandTaskState.Completed) {
				tasks.RemoveAt (j);
			}
		}
	}

	/// <summary>
	/// The first command registered under a name is kept; later registrations with that name are
	/// ignored.
	/// </summary>
	public void RegisterCommand(string cmdName, BaseCommand cmd) {
		if (this.registeredCommands.ContainsKey (cmdName))
			return;
		
		this.registeredCommands[cmdName] = cmd;
	}

	/// <summary>
	/// Mirrors the guards in Undo: false during an open group or with empty history.
	/// </summary>
	public bool CanUndo() {
		if (this.waitCommit)
			return false;

		if (this._UndoCommands.Count == 0)
			return false;

		return true;
	}

	/// <summary>
	/// Mirrors the guards in Redo: false during an open group or with an empty redo stack.
	/// </summary>
	public bool CanRedo() {
		if (this.waitCommit)
			return false;

		if (this._RedoCommands.Count == 0)
			return false;

		return true;
	}

	/// <summary>
	/// Writes {"cmds":[...],"baseObjIdx":...}. Enumerating a Stack yields the newest first, so the
	/// groups are copied and written in reverse to list the oldest first; redo history is not
	/// included.
	/// </summary>
	public string GetSerializeJsonStr() {
		JsonWriter jw = new JsonWriter();
		jw.WriteObjectStart();
		jw.WritePropertyName("cmds");
		jw.WriteArrayStart();

		List<CommandGroup> revCmds = new List<CommandGroup>();
		foreach(CommandGroup cmd in _UndoCommands) {
			revCmds.Add(cmd);
		}

		for (int i = revCmds.Count-1; i > -1; i--) {
			revCmds [i].GetSerializeJsonStr (jw);
		}

		jw.WriteArrayEnd ();

		jw.WritePropertyName ("baseObjIdx");
		jw.Write (ObjectManager.Instance.GenBaseIdx);

		jw.WriteObjectEnd ();

		return jw.ToString ();
	}

	public void OnCommandComplete(object ht) {
		print (ht.ToString ());
	}
}
/// <summary>
/// Names of the condition kinds, used as the top-level keys of ConfigManager's store.
/// </summary>
public class RegType {
	public static string OBJECT = "OBJECT";
	public static string CLASSID = "CLASSID";
	public static string ATTRIBUTE = "ATTRIBUTE";
	public static string FUNCTION = "FUNCTION";
	public static string AND = "AND";
	public static string OR = "OR";
	public static string NOT = "NOT";

	/// <summary>
	/// Keys mirror the field values above; isRegType only checks membership here.
	/// </summary>
	static private Dictionary<string,string> _lib = new Dictionary<string, string>{{"OBJECT", "OBJECT"}, {"CLASSID", "CLASSID"}, {"ATTRIBUTE", "ATTRIBUTE"}, {"FUNCTION", "FUNCTION"}, {"AND", "AND"}, {"OR", "OR"}, {"NOT", "NOT"}};
	static public bool isRegType(string str) {
		return _lib.ContainsKey(str);
	}
}

/// <summary>
/// Each top-level entry of _configLib is keyed by a RegType. OBJECT and CLASSID entries map a
/// condition string to a dictionary of named values. The other kinds hold three parallel lists
/// under conditionsStr, conditions and params, where index i links a condition's normalized string,
/// its raw value and its values.
/// </summary>
public class ConfigManager {
	public string name;
	protected Dictionary<string,object> _configLib = new Dictionary<string, object>();
	public ConfigManager (string name) {
		this.name = name;
	}
	/// <summary>
	/// When false, RegConfig throws on an already set name unless forceCoverExisted is passed.
	/// </summary>
	private bool _coverExisted = false;
	/// <summary>
	/// Chooses which Util path overload is used and whether ParsePath splits strings.
	/// </summary>
	private bool _useNamePath = false;
	public bool CoverExisted {
		get{
			return _coverExisted;
		}
		set {
			_coverExisted = value;
		}
	}
	public bool UseNamePath {
		get{
			return _useNamePath;
		}
		set {
			_useNamePath = value;
		}
	}

	public bool IsEmpty() {
		return _configLib.Count == 0;
	}

	/// <summary>
	/// Classifies by runtime type. A string maps to OBJECT, an int to CLASSID (as its string),
	/// Func&lt;object, bool&gt; to FUNCTION and List&lt;object&gt; to AND. A KeyValuePair whose key
	/// is a RegType name is returned as is; any other pair becomes ATTRIBUTE. A BaseObject maps to
	/// OBJECT via UserID, else ID, and a GameObject to OBJECT via its name. JsonData is converted
	/// and classified again, and anything else stays OBJECT unchanged. OR and NOT are reached only
	/// through an explicit pair such as ("OR", list).
	/// </summary>
	static public KeyValuePair<string, object> ParseRegCondition(object regCondition) {
			
		string regType = RegType.OBJECT;
		if (regCondition.GetType () == Util.GetTypeBuffer("string")) {
			string regConditionStr = (string)regCondition;
			if (regConditionStr == "_default_") {
				
			}
		} else if (regCondition.GetType () == Util.GetTypeBuffer("int")) {
			// e.g. 5 becomes "5", so CLASSID keys are always strings.
			regCondition = "" + regCondition;
			regType = RegType.CLASSID;
		} else if (regCondition.GetType () == Util.GetTypeBuffer("Func<object, bool>")) {
			regType = RegType.FUNCTION;
		} else if (regCondition.GetType () == Util.GetTypeBuffer("List<object>")) {
			regType = RegType.AND;
		} else if (regCondition.GetType () == Util.GetTypeBuffer("KeyValuePair<string, object>")) {
			KeyValuePair<string, object> regConditionPair = (KeyValuePair<string, object>)regCondition;
			if (RegType.isRegType (regConditionPair.Key)) {
				return regConditionPair;
			} else {
				regType = RegType.ATTRIBUTE;
			}
		} else if (Util.IsSubclassOfByTypeBuffer (regCondition, "BaseObject")) {
			BaseObject regConditionBO = (BaseObject)regCondition;
			string boObjId = regConditionBO.UserID;
			if (string.IsNullOrEmpty (boObjId))
				boObjId = regConditionBO.ID;
			regCondition = boObjId;
		}else if (Util.IsSubclassOfByTypeBuffer(regCondition, "GameObject")) {
			GameObject regConditionGO = (GameObject)regCondition;
			string boObjName = regConditionGO.name;
			if (string.IsNullOrEmpty (boObjName))
				boObjName = regConditionGO.name;
			regCondition = boObjName;
		} else if (regCondition.GetType () == Util.GetTypeBuffer("JsonData")) {
			JsonData jd = (JsonData)regCondition;
			return ParseRegCondition(Util.GetValueByJsonData(jd, true, true));
		}
		return new KeyValuePair<string, object> (regType, regCondition);
	}

	/// <summary>
	/// With UseNamePath on, a string splits on '/' if it has one, else on '\\', else stays whole;
	/// e.g. "a/b" gives ["a","b"]. Every other argument must already be a string[], or the cast
	/// throws.
	/// </summary>
	public string[] ParsePath (object name) {
		if (_useNamePath && name.GetType () == Util.GetTypeBuffer("string")) {
			string nameStr = (string)name;
			if (nameStr.IndexOf ("/") != -1) {
				return nameStr.Split ('/');
			} else if (nameStr.IndexOf ('\\') != -1) {
				return nameStr.Split ('\\');
			} else {
				return new string[]{ nameStr };
			}
		} else {
			return (string[])name;
		}
	}

	/// <summary>
	/// A null container reads as null; otherwise Util.GetPropertyByPath is used, with false passed
	/// when UseNamePath is off.
	/// </summary>
	private object _getValueByPath(object obj, string path) {
		if (obj == null)
			return null;
		if (_useNamePath)
			return Util.GetPropertyByPath (obj, path);
		else
			return Util.GetPropertyByPath (obj, path, false);
	}

	private void _setValueByPath(object obj, string path, object value) {
		if (obj == null)
			return;
		if (_useNamePath)
			Util.SetPropertyByPath (obj, path, value);
		else
			Util.SetPropertyByPath (obj, path, value, false);
	}

	private void _delValueByPath(object obj, string path) {
		if (obj == null)
			return;
		if (_useNamePath)
			Util.DelPropertyByPath (obj, path);
		else
			Util.DelPropertyByPath (obj, path, false);
	}

	/// <summary>
	/// A null name is stored as "_NONAME_" and a null condition as "_default_", an OBJECT key.
	/// List-backed kinds match conditions by a space-stripped string: the JSON of the condition, or
	/// the hash code for a FUNCTION, so two delegates with equal hash codes share one slot. A new
	/// condition appends one entry to each of the three lists, which keeps their indexes aligned.
	/// </summary>
	public object RegConfig(object regCondition, string name, object param, bool forceCoverExisted) {
		if (name == null)
			name = "_NONAME_";
		if (regCondition == null)
			regCondition = "_default_";

		KeyValuePair<string, object> kv = ParseRegCondition (regCondition);
		string regType = kv.Key;
		regCondition = kv.Value;

		if (!_configLib.ContainsKey (regType)) {
			_configLib [regType] = new Dictionary<string, object>() {};
		}
		Dictionary<string, object> libByType = (Dictionary<string, object>)_configLib [regType];

		object configsInst;
		if (regType == RegType.ATTRIBUTE ||
			regType == RegType.FUNCTION ||
			regType == RegType.AND || 
			regType == RegType.OR ||
			regType == RegType.NOT) {
			if (!libByType.ContainsKey ("conditions")) {
				libByType ["conditionsStr"] = new List<string>();
				libByType ["conditions"] = new List<object>();
				libByType ["params"] = new List<Dictionary<string, object>>();
			}
			List<string> conditionsStr = (List<string>)libByType ["conditionsStr"];
			List<object> conditions = (List<object>)libByType ["conditions"];
			List<Dictionary<string, object>> paramsByCondition = (List<Dictionary<string, object>>)libByType ["params"];
			string conditionStr;
			if (regType == RegType.FUNCTION) {
				Func<object, bool> regConditionFunc = (Func<object, bool>) regCondition;
				conditionStr = regConditionFunc.GetHashCode().ToString();
			} else {
				conditionStr = Util.ToJson (regCondition);
			}
			// Removing spaces maps JSON that differs only in spacing to one slot; spaces inside
			// string values are removed as well.
			conditionStr = conditionStr.Replace (" ", "");
			int index = conditionsStr.IndexOf (conditionStr);
			if (index == -1) {
				conditionsStr.Add (conditionStr);
				conditions.Add (regCondition);
				paramsByCondition.Add (new Dictionary<string, object>());
				index = conditionsStr.Count - 1;
			}
			configsInst = paramsByCondition[index];
		} else {
			// OBJECT and CLASSID use the condition's string form as a plain key, and its
			// dictionary is created on first use.
			string condition = regCondition.ToString();
			if(!libByType.ContainsKey(condition)) {
				libByType [condition] = new Dictionary<string, object>();
			}
			configsInst = libByType [condition];
		}
		// e.g. registering "color" twice under one condition throws unless CoverExisted or
		// forceCoverExisted is true; a stored null counts as absent.
		if (CoverExisted == false && forceCoverExisted == false && _getValueByPath (configsInst, name) != null) {
			throw new System.Exception (name + " has aleady existed in " + this.name + " when RegConfig");
		}
		_setValueByPath (configsInst, name, param);
		return param;
	}

	public virtual object RegConfig(object regCondition, string name, object param) {
		return this.RegConfig (regCondition, name, param, false);
	}

	/// <summary>
	/// Exact lookup of one registered condition, normalized as in RegConfig; it never evaluates
	/// conditions against an object. Returns null when the kind, condition or name is missing.
	/// </summary>
	public object GetConfigByRegCondition(object regCondition, string name) {
		KeyValuePair<string, object> kv = ParseRegCondition (regCondition);
		string regType = kv.Key;
		regCondition = kv.Value;

		if (!_configLib.ContainsKey (regType))
			return null;
		
		Dictionary<string, object> libByType = (Dictionary<string, object>)_configLib [regType];
		
		List<string> conditionsStr = libByType.GetValueOrDefault ("conditionsStr") as List<string>;
		List<Dictionary<string, object>> paramsByCondition = libByType.GetValueOrDefault ("params") as List<Dictionary<string, object>>;

		if (regType == RegType.ATTRIBUTE ||
			regType == RegType.FUNCTION ||
			regType == RegType.AND || 
			regType == RegType.OR ||
			regType == RegType.NOT) {
			string conditionStr;
			if (regType == RegType.FUNCTION) {
				Func<object, bool> regConditionFunc = (Func<object, bool>) regCondition;
				conditionStr = regConditionFunc.GetHashCode ().ToString ();
			} else {
				conditionStr = Util.ToJson (regCondition);
			}
			conditionStr = conditionStr.Replace (" ", "");
			int index = conditionsStr.IndexOf (conditionStr);
			if (index == -1) {
				return null;
			}
			return _getValueByPath (paramsByCondition[index], name);
		} else {
			string condition = regCondition.ToString();
			if(libByType.ContainsKey(condition) == true) {
				return _getValueByPath(libByType [condition], name);
			}
		}
		return null;
	}

	public object GetConfigByRegCondition(object regCondition) {
		return this.GetConfigByRegCondition (regCondition, "_NONAME_");
	}

	/// <summary>
	/// Same lookup as GetConfigByRegCondition, true only for a non-null stored value.
	/// </summary>
	public bool HasConfigByRegCondition(object regCondition, string name) {
		KeyValuePair<string, object> kv = ParseRegCondition (regCondition);
		string regType = kv.Key;
		regCondition = kv.Value;

		if (!_configLib.ContainsKey (regType))
			return false;

		Dictionary<string, object> libByType = (Dictionary<string, object>)_configLib [regType];

		List<string> conditionsStr = libByType.GetValueOrDefault ("conditionsStr") as List<string>;
		List<Dictionary<string, object>> paramsByCondition = libByType.GetValueOrDefault ("params") as List<Dictionary<string, object>>;

		if (regType == RegType.ATTRIBUTE ||
			regType == RegType.FUNCTION ||
			regType == RegType.AND || 
			regType == RegType.OR ||
			regType == RegType.NOT) {
			string conditionStr;
			if (regType == RegType.FUNCTION) {
				Func<object, bool> regConditionFunc = (Func<object, bool>) regCondition;
				conditionStr = regConditionFunc.GetHashCode().ToString();
			} else {
				conditionStr = Util.ToJson (regCondition);
			}
			conditionStr = conditionStr.Replace (" ", "");
			int index = conditionsStr.IndexOf (conditionStr);
			if (index == -1) {
				return false;
			}
			return _getValueByPath (paramsByCondition[index], name) != null;
		} else {
			string condition = regCondition.ToString();
			if(libByType.ContainsKey(condition) == true) {
				return _getValueByPath(libByType [condition], name) != null;
			}
		}
		return false;
	}

	public object HasConfigByRegCondition(object regCondition) {
		return this.HasConfigByRegCondition (regCondition, "_NONAME_");
	}

	/// <summary>
	/// Merges param into the stored value via Util.CombineDictionary and returns true, or returns
	/// false when nothing is stored. Both values must be Dictionary&lt;string, object&gt;, or the
	/// casts throw. An empty name also maps to "_NONAME_" here.
	/// </summary>
	public object ModifyConfig(object regCondition, string name, object param) {
		if (name == null || name == string.Empty)
			name = "_NONAME_";

		object theParams = this.GetConfigByRegCondition (regCondition, name);
		if (theParams != null) {
			Dictionary<string, object> dicParam = (Dictionary<string, object>)theParams;
			Util.CombineDictionary (dicParam, (Dictionary<string, object>)param);
			return true;
		}
		return false;
	}

	/// <summary>
	/// A null or "_NONAME_" name removes the whole condition; otherwise only that name is deleted,
	/// and the condition is dropped once it holds nothing. A kind that loses its last condition is
	/// removed from _configLib, so later lookups treat it as never registered.
	/// </summary>
	public void UnregConfig(object regCondition, string name) {
		if (name == null)
			name = "_NONAME_";
		if (regCondition == null)
			regCondition = "_default_";

		KeyValuePair<string, object> kv = ParseRegCondition (regCondition);
		string regType = kv.Key;
		regCondition = kv.Value;

		if (!_configLib.ContainsKey (regType))
			return;
		Dictionary<string, object> libByType = (Dictionary<string, object>)_configLib [regType];

		if (regType == RegType.ATTRIBUTE ||
		    regType == RegType.FUNCTION ||
		    regType == RegType.AND || 
		    regType == RegType.OR ||
		    regType == RegType.NOT) {
			if (!libByType.ContainsKey ("conditions")) {
				libByType ["conditionsStr"] = new List<string>();
				libByType ["conditions"] = new List<object>();
				libByType ["params"] = new List<Dictionary<string, object>>();
			}
			List<string> conditionsStr = (List<string>)libByType ["conditionsStr"];
			List<object> conditions = (List<object>)libByType ["conditions"];
			List<Dictionary<string, object>> paramsByCondition = (List<Dictionary<string, object>>)libByType ["params"];
			string conditionStr;
			if (regType == RegType.FUNCTION) {
				Func<object, bool> regConditionFunc = (Func<object, bool>) regCondition;
				conditionStr = regConditionFunc.GetHashCode().ToString();
			} else {
				conditionStr = Util.ToJson (regCondition);
			}
			conditionStr = conditionStr.Replace (" ", "");
			int index = conditionsStr.IndexOf (conditionStr);
			if ( index == -1)
				return;
			if (name == "_NONAME_") {
				conditionsStr.RemoveAt (index);
				conditions.RemoveAt (index);
				paramsByCondition.RemoveAt (index);
			} else {
				if (_getValueByPath (paramsByCondition [index], name) == null)
					return;
				_delValueByPath (paramsByCondition [index], name);
				if (paramsByCondition [index].Count == 0) {
					conditionsStr.RemoveAt (index);
					conditions.RemoveAt (index);
					paramsByCondition.RemoveAt (index);
				}
			}
			if (conditions.Count == 0) {
				_configLib.Remove (regType);
			}
		} else {
			string condition = regCondition.ToString();
			if (name == "_NONAME_") {
				libByType.Remove (condition);
			} else if(libByType.ContainsKey(condition) == true) {
				Dictionary<string, object> configsInst = (Dictionary<string, object>)libByType [condition];
				_delValueByPath (configsInst, name);
				if (configsInst.Count == 0) {
					libByType.Remove (condition);
				}
			}
			if (libByType.Count == 0) {
				_configLib.Remove (regType);
			}
		}
	}

	/// <summary>
	/// Evaluates one parsed condition. OBJECT matches on UserID or ID, CLASSID compares the ClsID
	/// property as text, ATTRIBUTE compares the value at the pair's key path through Util.IsSame,
	/// and FUNCTION calls the delegate. AND needs every nested condition, OR needs any, and NOT
	/// needs none; nested entries are parsed again, so lists can mix kinds. An empty AND or NOT
	/// list is true, and an empty OR list is false. Unknown kinds give false.
	/// </summary>
	static private bool _CheckConditions(object obj, string type, object condition) {
		if (type == RegType.OBJECT) {
			// obj must be a BaseObject here, or the cast throws.
			BaseObject boObj = (BaseObject)obj;
			string boObjId = (string)condition;
			if (boObj.UserID == boObjId)
				return true;
			if (boObj.ID == boObjId)
				return true;
			return false;
		} else if (type == RegType.CLASSID) {
			int clsID = (int)Util.GetPropertyByPath (obj, "ClsID");
			return clsID.ToString () == condition.ToString ();
		} else if (type == RegType.ATTRIBUTE) {
			KeyValuePair<string, object> attr = (KeyValuePair<string, object>)condition;
			string path = attr.Key;
			object val = attr.Value;
			object objVal = Util.GetPropertyByPath (obj, path);
			return Util.IsSame (objVal, val);
		} else if (type == RegType.FUNCTION) {
			Func<object, bool> conditionFunc = (Func<object, bool>) condition;
			return conditionFunc(obj);
		} else if (type == RegType.AND) {
			List<object> conditionInCondition = (List<object>)condition;
			for (int i = 0, ic = conditionInCondition.Count; i < ic; i++) {
				KeyValuePair<string, object> kv = ParseRegCondition (conditionInCondition [i]);
				if (_CheckConditions (obj, kv.Key, kv.Value) == false)
					return false;
			}
			return true;
		} else if (type == RegType.OR) {
			List<object> conditionInCondition = (List<object>)condition;
			for (int i = 0, ic = conditionInCondition.Count; i < ic; i++) {
				KeyValuePair<string, object> kv = ParseRegCondition (conditionInCondition [i]);
				if (_CheckConditions (obj, kv.Key, kv.Value) == true)
					return true;
			}
			return false;
		} else if (type == RegType.NOT) {
			List<object> conditionInCondition = null;
			// NOT also accepts a single condition, which is wrapped in a one-item list.
			if (condition.GetType () == Util.GetTypeBuffer("List<object>")) {
				conditionInCondition = (List<object>)condition;
			} else {
				conditionInCondition = new List<object>(){ condition };
			}
			for (int i = 0, ic = conditionInCondition.Count; i < ic; i++) {
				KeyValuePair<string, object> kv = ParseRegCondition (conditionInCondition [i]);
				if (_CheckConditions (obj, kv.Key, kv.Value) == true)
					return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Parses a raw condition, then evaluates it; e.g. CheckCondition(bo, 12) turns 12 into CLASSID
	/// "12" and is true when bo's ClsID prints as "12".
	/// </summary>
	static public bool CheckCondition(object obj, object condition) {
		KeyValuePair<string, object> kv = ParseRegCondition (condition);
		return _CheckConditions (obj, kv.Key, kv.Value);		
	}

	/// <summary>
	/// Resolves input to an object id, a BaseObject and a class id, then tries in order: the OBJECT
	/// entry for the id, stored conditions (only when a BaseObject was found), and the CLASSID
	/// entry. The first non-null value wins.
	/// </summary>
	public object _hasConfig(object input, string name) {
		int classId = -1;

		string boObjId = string.Empty;
		BaseObject boObj = null;

		// A null input resolves to the "_default_" id.
		if (input == null) {
			boObjId = "_default_";
		} else if (input.GetType () == Util.GetTypeBuffer("int")) {
			classId = (int)input;
		}else if (Util.IsSubclassOfByTypeBuffer(input, "BaseObject")) {
			boObj = (BaseObject)input;
			if (string.IsNullOrEmpty (boObj.UserID) == false) {
				boObjId = boObj.UserID;
				classId = boObj.ClsID;
			} else if (string.IsNullOrEmpty (boObj.ID) == false) {
				boObjId = boObj.ID;
				classId = boObj.ClsID;
			}
		} else if (Util.IsSubclassOfByTypeBuffer(input, "Placemark")) {
			Placemark pm = (Placemark)input;
			if (string.IsNullOrEmpty (pm.PlacemarkId) == false) {
				boObjId = pm.PlacemarkId;
			}
		} else if (input.GetType () == Util.GetTypeBuffer("Placemark")) {
			Placemark pm = (Placemark)input;
			if (string.IsNullOrEmpty (pm.PlacemarkId) == false) {
				boObjId = pm.PlacemarkId;
			}
		} else {
			// A string is looked up first in UserObjectManager, then in ObjectManager. If neither
			// finds it and it parses as an int, it becomes a class id; e.g. "7" gives classId 7
			// and an empty id.
			boObjId = (string)input;
			boObj = UserObjectManager.Instance.FindObject(boObjId);
			if(boObj == null)
			boObj = ObjectManager.Instance.FindObject(boObjId);
			if (boObj != null) {
				classId = boObj.ClsID;
			} else {
				if (boObjId == "_default_") {
				} else {
					if (int.TryParse (boObjId, out classId))
						boObjId = string.Empty;
					else
						classId = -1;
				}
			}
		}
			
		if (!string.IsNullOrEmpty (boObjId) && _configLib.ContainsKey (RegType.OBJECT)) {
			// Id and name are joined with '/' as a path into the OBJECT store.
			object last = _getValueByPath (_configLib [RegType.OBJECT], boObjId + "/" + name);
			if (last != null)
				return last;
		}
		if (boObj != null) {
			// This order sets precedence between condition kinds; within a kind, conditions are
			// tried in registration order.
			List<string> regTypes = new List<string>() { RegType.FUNCTION, RegType.AND, RegType.OR, RegType.NOT, RegType.ATTRIBUTE };
			for (int i = 0; i < regTypes.Count; i++) {
				string regType = regTypes [i];
				if (_configLib.ContainsKey (regType)) {
					Dictionary<string, object> libByType = (Dictionary<string, object>)_configLib [regType];
					List<object> conditions = (List<object>)libByType ["conditions"];
					List<Dictionary<string, object>> paramsByCondition = (List<Dictionary<string, object>>)libByType ["params"];
					for (int j = 0, jc = conditions.Count; j < jc; j++) {
						if (_CheckConditions (input, regType, conditions [j]) == true) {
							object paramsTmp = _getValueByPath (paramsByCondition [j], name);
							if (paramsTmp != null) {
								return paramsTmp;
							}
						}
					}
				}
			}
		}

		// Class id is the last resort, so an id-specific value or a condition match overrides a
		// class-wide value.
		if (classId != -1 && _configLib.ContainsKey (RegType.CLASSID)) {
			object first = _getValueByPath (_configLib [RegType.CLASSID], classId.ToString () + "/" + name);
			if (first != null)
				return first;
		}

		return null;
	}

	public bool HasConfig(object input, string name) {
		object config = this._hasConfig (input, name);
		return config != null;
	}

	public bool HasConfig(object input) {
		object config = this._hasConfig (input, "_NONAME_");
		return config != null;
	}

	/// <summary>
	/// Unless ignoreDefault is set, falls back to the "_default_" OBJECT entry: its value for name
	/// first, then its "_default_" value. e.g. after RegConfig(null, "size", 3), asking "size" for
	/// an id with no match of its own returns 3.
	/// </summary>
	public object GetConfig(object input, string name, bool ignoreDefault) {
		if (input == null)
			input = "_default_";		
		
		object config = _hasConfig (input, name);
		if (config != null)
			return config;

		if (ignoreDefault == false) {
			if (_configLib.ContainsKey (RegType.OBJECT)) {
				Dictionary<string, object> objLib = (Dictionary<string, object>)_configLib [RegType.OBJECT];
				object defaultConfig = _getValueByPath (objLib, "_default_/" + name);
				if (defaultConfig != null)
					return defaultConfig;
				defaultConfig = _getValueByPath (objLib, "_default_/_default_");
				if (defaultConfig != null)
					return defaultConfig;
			}
			return null;
		} else {
			return null;
		}
	}

	public object GetConfig(object input, string name) {
		return GetConfig (input, name, false);
	}

	public object GetConfig(object input) {
		return GetConfig (input, "_NONAME_", false);
	}

	/// <summary>
	/// Dumps the whole _configLib through Util.ToJson, passing oneLine through.
	/// </summary>
	public object getLibJson(bool oneLine) {
		return Util.ToJson (this._configLib, oneLine);
	}
}
}
