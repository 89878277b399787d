/*
 * Holds a command string and an id; [Serializable] lets the runtime serialize instances.
 */
using System;

namespace SegPlan.Document {
	[Serializable]
	public class clsDragCmd {
		public string Command;
		public string Id;

		public clsDragCmd() {
		}
	}
}
