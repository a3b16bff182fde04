// Event registry of the scripting layer: handlers ({priority, func}) registered per object, class or condition, run by FireEvent.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dranonor {
/// <summary>
/// Stores handler dictionaries in the inherited config libraries, keyed by registration type, and
/// finds the ones matching a sender when an event fires.
/// </summary>
public class EventManager : ConfigManager {
	private static EventManager _instance;
	public static EventManager Instance {
		get {
			if (_instance == null)
				_instance = new EventManager("EventManager");
			return _instance;
		}
	}

	// event paths ("selected" or "selected/变色") ignored per object/condition
	private ConfigManager _ignoreConfig;

	public EventManager(string name) : base(name) {
		UseNamePath = true;
		CoverExisted = true;
		_ignoreConfig = new ConfigManager(name + "_ignore");
		_ignoreConfig.CoverExisted = true;
	}

	public void RegIgnoreConfig(object regCondition, string eventPath) {
		_ignoreConfig.RegConfig(regCondition, eventPath, true);
	}

	public void UnregIgnoreConfig(object regCondition, string eventPath) {
		_ignoreConfig.UnregConfig(regCondition, eventPath);
	}

	// Runs every handler registered under eventType for the sender (by id/uid, class id, condition, or default),
	// highest priority first; a handler returning false stops the rest.
	public void FireEvent(object sender, string eventType, EventParams eventParams) {
		if (string.IsNullOrEmpty(eventType) || _IsIgnored(sender, eventType))
			return;
		List<KeyValuePair<string, IDictionary>> handlers = new List<KeyValuePair<string, IDictionary>>();
		// Each matched config is walked down the slash-separated event path; a missing step leaves
		// node null, which _CollectHandlers then ignores.
		foreach (object inst in _MatchedConfigs(sender)) {
			object node = inst;
			foreach (string part in eventType.Split('/')) {
				IDictionary dic = node as IDictionary;
				node = (dic != null && dic.Contains(part)) ? dic[part] : null;
			}
			_CollectHandlers(node, eventType, handlers);
		}
		// Sorted by descending priority; List.Sort is not stable, so handlers of equal priority
		// have no guaranteed order.
		handlers.Sort((a, b) => _Priority(b.Value).CompareTo(_Priority(a.Value)));
		for (int i = 0; i < handlers.Count; i++) {
			// Handlers found below the fired path carry their own full path, e.g. firing
			// "selected" reaches one at "selected/x", which is skipped when that deeper path is
			// ignored; the fired path itself was checked on entry.
			if (handlers[i].Key != eventType && _IsIgnored(sender, handlers[i].Key))
				continue;
			Func<object, EventParams, bool> func = handlers[i].Value["func"] as Func<object, EventParams, bool>;
			if (func != null && func(sender, eventParams) == false)
				break;
		}
	}

	// an ignore entry is the value true stored at the event path (deeper paths hold dictionaries)
	private bool _IsIgnored(object sender, string path) {
		// Only a bool at the path counts, so asking about a parent path that holds a dictionary of
		// deeper ignores returns false.
		return _ignoreConfig.GetConfig(sender, path) is bool;
	}

	private List<object> _MatchedConfigs(object sender) {
		List<object> result = new List<object>();
		// Ids are tried in order: user ID, object ID, then the shared _default_ entry, which every
		// sender matches.
		List<string> ids = new List<string>();
		BaseObject bo = sender as BaseObject;
		if (bo != null) {
			if (!string.IsNullOrEmpty(bo.UserID))
				ids.Add(bo.UserID);
			ids.Add(bo.ID);
		} else if (sender is Placemark) {
			ids.Add(((Placemark)sender).PlacemarkId);
		} else if (sender is string) {
			ids.Add((string)sender);
		}
		ids.Add("_default_");
		if (_configLib.ContainsKey(RegType.OBJECT)) {
			Dictionary<string, object> lib = (Dictionary<string, object>)_configLib[RegType.OBJECT];
			foreach (string id in ids) {
				if (id != null && lib.ContainsKey(id) && !result.Contains(lib[id]))
					result.Add(lib[id]);
			}
		}
		if (bo != null && _configLib.ContainsKey(RegType.CLASSID)) {
			Dictionary<string, object> lib = (Dictionary<string, object>)_configLib[RegType.CLASSID];
			string clsId = bo.ClsID.ToString();
			if (lib.ContainsKey(clsId))
				result.Add(lib[clsId]);
		}
		// A null sender gets only the _default_ entry and nothing from the condition libraries.
		if (sender == null)
			return result;
		string[] condTypes = { RegType.FUNCTION, RegType.AND, RegType.OR, RegType.NOT, RegType.ATTRIBUTE };
		foreach (string regType in condTypes) {
			if (!_configLib.ContainsKey(regType))
				continue;
			Dictionary<string, object> lib = (Dictionary<string, object>)_configLib[regType];
			if (!lib.ContainsKey("conditions"))
				continue;
			List<object> conditions = (List<object>)lib["conditions"];
			// conditions and params are parallel lists: the params at index j are the handlers for
			// condition j.
			List<Dictionary<string, object>> paramsByCondition = (List<Dictionary<string, object>>)lib["params"];
			for (int j = 0; j < conditions.Count; j++) {
				if (CheckCondition(sender, new KeyValuePair<string, object>(regType, conditions[j])))
					result.Add(paramsByCondition[j]);
			}
		}
		return result;
	}

	private static void _CollectHandlers(object node, string path, List<KeyValuePair<string, IDictionary>> handlers) {
		IDictionary dic = node as IDictionary;
		if (dic == null)
			return;
		// A dictionary with a func key is a handler and is not searched further; otherwise each
		// child is searched with its key appended to the path.
		if (dic.Contains("func")) {
			for (int i = 0; i < handlers.Count; i++) {
				// Compared by reference, so the same handler reached through two matched configs
				// runs once.
				if (handlers[i].Value == dic)
					return;
			}
			handlers.Add(new KeyValuePair<string, IDictionary>(path, dic));
			return;
		}
		foreach (DictionaryEntry entry in dic)
			_CollectHandlers(entry.Value, path + "/" + entry.Key, handlers);
	}

	private static int _Priority(IDictionary handler) {
		int priority = 0;
		if (handler.Contains("priority") && handler["priority"] != null)
			int.TryParse(handler["priority"].ToString(), out priority);
		return priority;
	}
}
}
