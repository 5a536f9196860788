using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SimileWorkbench
{
    /// <summary>
    /// Groups a rule's condition sets for the tree view. The display name is always "Conditions".
    /// </summary>
    public class ConditionsContainer
    {
        private ObservableCollection<RuleCondition> _ruleConditions;
        private readonly Rule _parent;
        private string _displayName = "Conditions";

        public ConditionsContainer( Rule parent )
        {
            _ruleConditions = new ObservableCollection<RuleCondition>();

            this._parent = parent;
        }

        /// <summary>
        /// This property returns the string to display on the tree view
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
        }

        /// <summary>
        /// This property returns the conditions in this container
        /// </summary>
        public ObservableCollection<RuleCondition> RuleConditions
        {
            get { return this._ruleConditions; }
        }

        /// <summary>
        /// The parameter is passed by ref, but the reference is only read. Adding the same instance
        /// twice stores it twice.
        /// </summary>
        public void addCondition( ref RuleCondition condition )
        {
            this._ruleConditions.Add( condition );
        }

        /// <summary>
        /// This property returns the rule ths container belongs to
        /// </summary>
        public Rule Parent
        {
            get
            {
                return this._parent;
            }
        }
    }
}
