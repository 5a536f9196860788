/*
 * Groups a Rule's nested Rule objects under the fixed label "Nested Concepts", in an observable
 * collection so bound views update when rules are added or removed.
 */
using System.Collections.ObjectModel;

namespace SimileWorkbench {
	public class NestedConceptContainer {
		private readonly Rule _parent;
		private string _displayName = "Nested Concepts";
		private ObservableCollection<Rule> _nestedConcepts = new ObservableCollection<Rule> ();

		public NestedConceptContainer (Rule parent) {
			this._parent = parent;
		}

		public Rule Parent {
			get { return _parent; }
		}

		public string DisplayName {
			get { return _displayName; }
		}

		public ObservableCollection<Rule> NestedConcepts {
			get { return _nestedConcepts; }
		}
	}
}
