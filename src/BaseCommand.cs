/*
 * Base for undoable commands: Execute and UnExecute are required, JSON round-trip is optional, and
 * non-one-shot commands report completion through Update.
 */
using LitJson;
using UnityEngine;

namespace Dranonor {
	public abstract class BaseCommand {
		protected bool oneShot = true;

		public virtual void FromJson(JsonData jsonData) {
		}

		public virtual string ToJson() {
			return null;
		}

		public bool OneShot { get { return oneShot; } }
		public abstract void Execute();
		public abstract void UnExecute();
		public virtual bool Update() {
			return true;
		}
	}

}
