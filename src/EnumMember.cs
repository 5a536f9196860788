/*
 * Holds a member name linked to its parent Enum and writes it as a tab-indented line, either
 * appended to a string or through a StreamWriter.
 */
using System;

namespace SimileWorkbench {
	public class EnumMember {
		private string _memberName;
		private readonly Enum _parent;

		public EnumMember(string memberName, Enum parent) {
			this._memberName = memberName;
			this._parent = parent;
		}

		public string MemberName {
			get { return _memberName; }
			set { _memberName = value; }
		}

		public Enum Parent {
			get { return _parent; }
		}

		public void writeData(ref System.IO.StreamWriter writer) {
			string stringToWrite = "";
			writeData(ref stringToWrite);
			writer.Write(stringToWrite);
		}

		public void writeData (ref string outputString) {
			string memberName = _memberName;
			// Spaces become underscores only in the output, so "Low Risk" writes "\tLow_Risk\n"
			// while MemberName keeps "Low Risk".
			memberName = memberName.Replace (' ', '_' );
			outputString += "\t" + memberName + "\n";
		}
	}
}
