/*
 * Holds one state change of a rule, with its from-state, to-state and the Tactic that drives it,
 * raises PropertyChanged when either state name is set, and writes itself as a single
 * StateTransition line. The tactic is fixed at construction; TransitionTacticName is a separate
 * label for the UI, and ParentRuleName is stored while writeData takes the rule name as an
 * argument instead.
 */
namespace SimileWorkbench
{
    using System.ComponentModel;
    using System.IO;
    using System;

    public class StateTransition : INotifyPropertyChanged
    {
        private string fromState = "";
        private string toState = "";
        /// <summary>
        /// Set only by the constructor; writeData reads its TacticName, so it must not be null when
        /// writing.
        /// </summary>
        private readonly Tactic transitionTactic;
        private PropertyChangedEventHandler propertyChangedHandler;
        private string tacticRef;

        private string parentRuleName;

        // this member is not displayed it is used by the UI
        private string transitionTacticName = "";

        public StateTransition(string fromState, string toState, Tactic tacticRef)
        {
            this.fromState = fromState;
            this.toState = toState;
            this.transitionTactic = tacticRef;
        }

        public string FromState
        {
            get { return this.fromState; }
            set
            {
                this.fromState = value;
                this.OnPropertyChanged("FromState");
            }
        }

        public string ToState
        {
            get { return this.toState; }
            set
            {
                this.toState = value;
                this.OnPropertyChanged("ToState");
            }
        }

        public Tactic TransitionTactic
        {
            get
            {
                return this.transitionTactic;
            }
        }

        /// <summary>
        /// This property is used by the UI, it is not serialized.  It is a friendly name for the
        /// the tactic it references.
        /// </summary>
        public string TransitionTacticName
        {
            get
            {
                return transitionTacticName;
            }
            set
            {
                transitionTacticName = value;
            }
        }

        public string ParentRuleName
        {
            get { return parentRuleName; }
            set { parentRuleName = value; }
        }

        /// <summary>
        /// Custom accessors update the handler field without a lock: each attempt combines or
        /// removes the delegate on a snapshot, and CompareExchange installs the result only if no
        /// other thread changed the field meanwhile; otherwise the loop retries with the fresh
        /// value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, newHandler, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                PropertyChangedEventHandler handler = this.propertyChangedHandler;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, newHandler, comparand);
                }
                while (handler != comparand);
            }
        }

        /// <summary>
        /// Raised here only from the FromState and ToState setters; the TransitionTacticName and
        /// ParentRuleName setters do not notify.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.propertyChangedHandler != null)
            {
                this.propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Formats into a string through the other overload, then writes it to the stream in one
        /// call.
        /// </summary>
        public void writeData(ref StreamWriter writer, string ruleName)
        {
            string output = "";
            writeData(ref output, ruleName);
            writer.Write(output);
        }

        /// <summary>
        /// Appends one line in which only the rule name has spaces replaced, e.g. rule "Go Home",
        /// states Idle and Moving and tactic Seek give StateTransition( Parent = "Go_Home"
        /// FromState = "Idle" ToState = "Moving" TransTac = "Seek" ).
        /// </summary>
        public void writeData(ref String outputString, string ruleName)
        {
            outputString += "StateTransition(" + " " + "Parent" + " = \"" + ruleName.Replace(' ', '_') + "\" " +
                "FromState" + " = \"" + this.fromState + "\" " + "ToState" + " = \"" + this.ToState + "\" " + "TransTac" + " = \"" + this.transitionTactic.TacticName + "\" " + ")\n";
        }
    }
}
