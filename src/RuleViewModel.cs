/*
 * Wraps a Rule for display in a tree and adds the selection and expansion state that a tree item
 * binds to.
 */
using System.ComponentModel;

namespace SimileWorkbench
{
    public class RuleViewModel : INotifyPropertyChanged
    {
        bool _isSelected;
        bool _isExpanded;
        private readonly Rule _rule;

        public RuleViewModel(Rule rule)
        {
            _rule = rule;
        }

        public string RuleName
        {
            // Read from the rule on each get; this class raises no change event for it.
            get { return _rule.RuleName; }
        }

        public Rule Rule
        {
            get {  return _rule;}
        }

        public bool IsSelected
        {   
            get { return _isSelected; }
            set
            {
                // The event fires only on a real change, so setting the same value again does not
                // notify bindings again.
                if(value != _isSelected)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");

                }
            }
        }

        /// <summary>
        /// The event is raised under this same lowercase name, so bindings must use isExpanded
        /// exactly.
        /// </summary>
        public bool isExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if(value != _isExpanded)
                {
                    _isExpanded = value;
                    this.OnPropertyChanged("isExpanded");
                }
            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a handler removed between the check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
