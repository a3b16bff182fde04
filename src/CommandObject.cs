/*
 * CommandTask builds commands from JSON by turning the "cmd" value into a Dranonor.Cmd-prefixed
 * type name and runs them in queue order; CommandGroup holds a list of commands executed forward
 * and undone in reverse.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Dranonor {
	class CommandTask {
		private Queue<BaseCommand> cmdQueue = new Queue<BaseCommand>();
		private CommandTaskState state;
		
		public CommandTask() {
		}

		public CommandTaskState State { get { return state;} }
		
		/// <summary>
		/// Example: "cmd" value "Move" looks up type Dranonor.CmdMove. Without an assembly name,
		/// Type.GetType only searches the calling assembly and mscorlib; an unknown name is logged
		/// and skipped.
		/// </summary>
		public void Add(JsonData jsonData) {
			if(!jsonData.Inst_Object.ContainsKey("cmd")) {
				return;
			}
			
			string str = jsonData.Inst_Object["cmd"].ToString();
			string nameSpace = "Dranonor.Cmd" + str;
			Type type = Type.GetType(nameSpace);
			if (type != null) {
				object instance = Activator.CreateInstance(type);
				BaseCommand cmd = instance as BaseCommand;
				cmd.FromJson(jsonData);
				cmdQueue.Enqueue(cmd);
			} else {
				Debug.LogError("RunJson Error: " + nameSpace + " not found");
			}
		}
		
		/// <summary>
		/// Meant to be called repeatedly. One-shot commands run back to back; a non-one-shot
		/// command has Update polled once per call and blocks later commands until it returns true.
		/// If Execute throws, that command is dropped and the call stops, leaving the rest for the
		/// next call.
		/// </summary>
		public void Run() {
			state = CommandTaskState.Running;
			while (cmdQueue.Count > 0) {
				BaseCommand cmd = cmdQueue.Peek();
				if(cmd.OneShot) {
					try {
						cmd.Execute();
					} catch (Exception e) {
						Debug.LogError(e);
						cmdQueue.Dequeue();
						break;
					}
					cmdQueue.Dequeue();
				} else {
					if(cmd.Update()) {
						cmdQueue.Dequeue();
					}
					break;
				}
			}
			if(cmdQueue.Count == 0) {
				state = CommandTaskState.Completed;
			}
		}
		
		/// <summary>
		/// Runs every remaining command through Execute, non-one-shot ones included, without
		/// polling Update.
		/// </summary>
		public void RunImmediate() {
			while (cmdQueue.Count > 0) {
				BaseCommand cmd = cmdQueue.Dequeue();
				cmd.Execute();
			}
			state = CommandTaskState.Completed;

		}
	}
	
	public class CommandGroup {
		private List<BaseCommand> commands = new List<BaseCommand> ();
		public string caption;

		public CommandGroup(string cc) {
			caption = cc;
		}

		public List<BaseCommand> Commands { get {return commands; } }
		public int CommandCount { get { return commands.Count; } }

		public void AddCommand(BaseCommand cmd) {

			commands.Add (cmd);
		}

		public void Execute() {
			for(int i=0; i<commands.Count; i++) {
				commands[i].Execute();
			}
		}

		/// <summary>
		/// Undoes in reverse so each command sees the state it left behind.
		/// </summary>
		public void UnExecute() {
			for(int i=commands.Count-1; i>=0; i--) {
				commands[i].UnExecute();
			}
		}

		/// <summary>
		/// With the default ToString this yields the type name without the prefix, e.g.
		/// Dranonor.CmdMove becomes Move.
		/// </summary>
		public List<string> ToStringList() {
			List<string> list = new List<string> ();
			for(int i=0; i<commands.Count; i++) {
				BaseCommand cmd = commands[i];
				list.Add(cmd.ToString().Replace("Dranonor.Cmd", string.Empty));
			}
			return list;
		}

		/// <summary>
		/// Writes each command's ToJson result; the base implementation returns null.
		/// </summary>
		public void GetSerializeJsonStr(JsonWriter jsonWriter) {
			for(int i=0; i<commands.Count; i++) {
				jsonWriter.Write(commands[i].ToJson());
			}
		}

	}

}
